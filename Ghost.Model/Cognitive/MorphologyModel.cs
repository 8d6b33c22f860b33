/*
 * Carries a sentence together with its morphology result, held as one string.
 */
namespace Ghost.Model.Cognitive
{
    public class MorphologyModel
    {
        public string Sentence { get; set; }
        public string Morphology { get; set; }
    }
}
