/*
 * Holds a sentence and its list of tokens, each a TokenizationWordModel with a word, a type label
 * and an integer Start.
 */
using System.Collections.Generic;

namespace Ghost.Model.Cognitive
{
    public class TokenizationModel
    {
        public string Sentence { get; set; }
        /// <summary>
        /// Null until assigned, because no list is created by default.
        /// </summary>
        public List<TokenizationWordModel> Tokens { get; set; }
    }
    public class TokenizationWordModel
    {
        public string Word { get; set; }
        public string Type { get; set; }
        public int Start { get; set; }
    }
}
