/*
 * Carries a sentence together with its lemmas, held as one string.
 */
namespace Ghost.Model.Cognitive
{
    public class LemmaModel
    {
        public string Sentence { get; set; }
        public string Lemmas { get; set; }
    }
}
