/*
 * Rewrites old activity and namespace names inside a content string to their current names, using
 * a fixed old-to-new table applied as plain substring replacements. Keys that begin with a double
 * quote match a name only directly after a quote, so bare words elsewhere stay unchanged.
 */
using System;
using System.Collections.Generic;

namespace Ghost.Core.Helpers
{
    public static class ScenarioHelper
    {
        /// <summary>
        /// Each key is a plain substring, so it also rewrites longer names that start with it; e.g.
        /// Ghost.Activities.TextX becomes Ghost.Activities.Core.TextX. No replacement value
        /// contains any key, so running the rewrite twice gives the same text as running it once.
        /// </summary>
        private static Dictionary<string, string> _newNames = new Dictionary<string, string>
        {
            {"RaplaceValue","ReplaceValues"},
            {"RefreshPivotSort","PivotSort"},
            {"Ghost.Activities.Text","Ghost.Activities.Core.Text"},
            {"Ghost.Activities.Number","Ghost.Activities.Core.Number"},
            {"Ghost.Activities.TrueFalse","Ghost.Activities.Core.TrueFalse"},
            {"Ghost.Activities.DateTime","Ghost.Activities.Core.DateTime"},
            {"Ghost.Activities.Collection","Ghost.Activities.Core.Collection"},
            {"Ghost.Activities.Cognitive.Lemma","Ghost.Activities.Ralrovan.RalrovanLemma"},
            {"Ghost.Activities.Cognitive.Morphology","Ghost.Activities.Ralrovan.RalrovanMorphology"},
            {"Ghost.Activities.Cognitive.Normalization","Ghost.Activities.Ralrovan.RalrovanNormalization"},
            {"Ghost.Activities.Cognitive.NumberToText","Ghost.Activities.Ralrovan.RalrovanNumberToText"},
            {"Ghost.Activities.Cognitive.SentenceBound","Ghost.Activities.Ralrovan.RalrovanSentenceBound"},
            {"Ghost.Activities.Cognitive.SpellChecker","Ghost.Activities.Ralrovan.RalrovanSpellChecker"},
            {"Ghost.Activities.Cognitive.TextToNumber","Ghost.Activities.Ralrovan.RalrovanTextToNumber"},
            {"Ghost.Activities.Cognitive.Tokenization","Ghost.Activities.Ralrovan.RalrovanTokenization"},
            {"Ghost.Activities.Cognitive.WordSegmenter","Ghost.Activities.Ralrovan.RalrovanWordSegmenter"},            
            {"\"Lemma","\"RalrovanLemma"},
            {"\"Morphology","\"RalrovanMorphology"},
            {"\"Normalization","\"RalrovanNormalization"},
            {"\"NumberToText","\"RalrovanNumberToText"},
            {"\"SentenceBound","\"RalrovanSentenceBound"},
            {"\"SpellChecker","\"RalrovanSpellChecker"},
            {"\"TextToNumber","\"RalrovanTextToNumber"},
            {"\"Tokenization","\"RalrovanTokenization"},
            {"\"WordSegmenter","\"RalrovanWordSegmenter"}
        };
               
        /// <summary>
        /// Extension on string. Each table entry is applied in turn with ordinal, case-sensitive
        /// String.Replace over the whole text, and null content makes the first Replace throw.
        /// </summary>
        public static string RenameActivityAndNamespaceNames(this string content)
        {
            foreach (var item in _newNames)
            {
                content = content.Replace(item.Key, item.Value);
            }
            return content;
        }
    }
}
