/*
 * Carries a sentence together with its normalized form, both as plain strings.
 */
namespace Ghost.Model.Cognitive
{
    public class NormalizationModel
    {
        public string Sentence { get; set; }
        public string NormalizedSentence { get; set; }
    }
}
