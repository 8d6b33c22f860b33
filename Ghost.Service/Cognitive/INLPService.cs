/*
 * Declares text processing calls that each take a list of strings and return a list of result
 * models. LangId is the exception: it takes one string and returns a string.
 */
using Ghost.Core.Attributes;
using Ghost.Core.Types;
using Ghost.Model.Cognitive;
using System.Collections.Generic;

namespace Ghost.Service.Cognitive
{
    public interface INLPService
    {
        Result<List<NormalizationModel>> Normalize(List<string> model);
        Result<List<TokenizationModel>> Tokenize(List<string> model);
        Result<List<LemmaModel>> Lemma(List<string> model);
        Result<List<MorphologyModel>> Morphology(List<string> model);
        Result<string> LangId(string model);
    }
}
