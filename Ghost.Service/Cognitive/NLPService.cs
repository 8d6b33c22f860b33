/*
 * Runs Turkish text through a Zemberek gRPC server expected on localhost port 6789, covering
 * normalization, tokenization, lemmas, morphological analysis and language detection. Each list
 * method opens a new channel, sends one request per input string in order, and builds one output
 * item per input, paired with the original sentence. Errors are caught, logged through the log
 * manager and put into Message, and Success is not set to true. Any Data items built before the
 * failure stay in the Result.
 */
using Ghost.Core.Logging;
using Ghost.Core.Types;
using Ghost.Model.Cognitive;
using System;
using System.Collections.Generic;
using Zemberek.Morphology;
using Zemberek.Preprocessor;

namespace Ghost.Service.Cognitive
{
    public class NLPService : INLPService
    {
        private readonly ILogManager _logManager;
        public NLPService(ILogManager logManager)
        {
            _logManager = logManager;
        }
        public Result<List<NormalizationModel>> Normalize(List<string> model)
        {
            Result<List<NormalizationModel>> result = new Result<List<NormalizationModel>>();

            try
            {
                result.Data = new List<NormalizationModel>();

                // ChannelCredentials.Insecure means the connection runs without TLS; a new channel
                // is made on every call rather than shared.
                Zemberek.Normalization.NormalizationService.NormalizationServiceClient service = new Zemberek.Normalization.NormalizationService.NormalizationServiceClient(new Grpc.Core.Channel("localhost", 6789, Grpc.Core.ChannelCredentials.Insecure));
                // An empty list makes no calls and succeeds with empty Data; a null list throws
                // here and is reported through the catch.
                foreach (string item in model)
                {
                    var response = service.Normalize(new Zemberek.Normalization.NormalizationRequest { Input = item });

                    // The normalized text comes back as one string per input and is kept beside
                    // the original.
                    result.Data.Add(new NormalizationModel
                    {
                        Sentence = item,
                        NormalizedSentence = response.NormalizedInput
                    });
                }

                result.Success = true;
                result.Message = "Success.";
            }
            catch (Exception ex)
            {
                result.Message = ex.Message;
                _logManager.Error("Normalize hata alındı.", ex);
            }

            return result;
        }
        public Result<List<TokenizationModel>> Tokenize(List<string> model)
        {
            Result<List<TokenizationModel>> result = new Result<List<TokenizationModel>>();

            try
            {
                result.Data = new List<TokenizationModel>();

                Zemberek.Preprocessor.PreprocessingService.PreprocessingServiceClient service = new Zemberek.Preprocessor.PreprocessingService.PreprocessingServiceClient(new Grpc.Core.Channel("localhost", 6789, Grpc.Core.ChannelCredentials.Insecure));
                foreach (string item in model)
                {
                    // One call per sentence; the server does the splitting, and its token order is
                    // kept.
                    var response = service.Tokenize(new Zemberek.Preprocessor.TokenizationRequest() { Input = item, });

                    var tokenModel = new TokenizationModel
                    {
                        Sentence = item,
                        Tokens = new List<TokenizationWordModel>()
                    };
                    foreach (var token in response.Tokens)
                    {
                        // Token text, type and start position are copied as the service returns
                        // them, with no mapping of the type value.
                        tokenModel.Tokens.Add(new TokenizationWordModel
                        {
                            Word = token.Token,
                            Type = token.Type,
                            Start = token.Start
                        });
                    }

                    result.Data.Add(tokenModel);
                }

                result.Success = true;
                result.Message = "Success.";
            }
            catch (Exception ex)
            {
                result.Message = ex.Message;
                _logManager.Error("Tokenize hata alındı.", ex);
            }

            return result;
        }
        public Result<List<LemmaModel>> Lemma(List<string> model)
        {
            Result<List<LemmaModel>> result = new Result<List<LemmaModel>>();

            try
            {
                result.Data = new List<LemmaModel>();

                Zemberek.Morphology.MorphologyService.MorphologyServiceClient service = new Zemberek.Morphology.MorphologyService.MorphologyServiceClient(new Grpc.Core.Channel("localhost", 6789, Grpc.Core.ChannelCredentials.Insecure));
                foreach (string item in model)
                {
                    var response = service.AnalyzeSentence(new Zemberek.Morphology.SentenceAnalysisRequest() { Input = item });

                    var lemma = new LemmaModel { Sentence = item, Lemmas = "" };

                    // Each token adds its best lemma and a space, then Trim drops the last space,
                    // so lemmas a and b give a b; a sentence with no tokens gives an empty string.
                    foreach (var token in response.Results)
                    {
                        // Get the most probable analysis.
                        lemma.Lemmas += token.Best.DictionaryItem.Lemma + " ";
                    }

                    lemma.Lemmas = lemma.Lemmas.Trim();
                    result.Data.Add(lemma);
                }

                result.Success = true;
                result.Message = "Success.";
            }
            catch (Exception ex)
            {
                result.Message = ex.Message;
                _logManager.Error("Tokenize hata alındı.", ex);
            }

            return result;
        }
        /// <summary>
        /// Appends the best analysis of each token in order; a sentence with no tokens leaves it
        /// empty.
        /// </summary>
        public Result<List<MorphologyModel>> Morphology(List<string> model)
        {
            Result<List<MorphologyModel>> result = new Result<List<MorphologyModel>>();

            try
            {
                result.Data = new List<MorphologyModel>();

                Zemberek.Morphology.MorphologyService.MorphologyServiceClient service = new Zemberek.Morphology.MorphologyService.MorphologyServiceClient(new Grpc.Core.Channel("localhost", 6789, Grpc.Core.ChannelCredentials.Insecure));
                foreach (string item in model)
                {
                    var response = service.AnalyzeSentence(new Zemberek.Morphology.SentenceAnalysisRequest() { Input = item });
                    
                    var morphology = new MorphologyModel { Sentence = item, Morphology = "" };
                    
                    // Analyses are joined with no separator, unlike Lemma, so token boundaries are
                    // not marked in the result and no Trim is needed.
                    foreach (var token in response.Results)
                    {
                        // Get the most probable analysis.
                        morphology.Morphology += token.Best.Analysis;
                    }
                    
                    result.Data.Add(morphology);
                }

                result.Success = true;
                result.Message = "Success.";
            }
            catch (Exception ex)
            {
                result.Message = ex.Message;
                _logManager.Error("Tokenize hata alındı.", ex);
            }

            return result;
        }
        public Result<string> LangId(string model)
        {
            Result<string> result = new Result<string>();

            try
            {
                // Data starts as an empty string, so a failed detection still returns a non-null
                // value.
                result.Data = "";

                Zemberek.Langid.LanguageIdService.LanguageIdServiceClient service = new Zemberek.Langid.LanguageIdService.LanguageIdServiceClient(new Grpc.Core.Channel("localhost", 6789, Grpc.Core.ChannelCredentials.Insecure));
                // Takes a single string, not a list, and makes one Detect call.
                var response = service.Detect(new Zemberek.Langid.LanguageIdRequest { Input = model });
                // The identifier is stored exactly as the service reports it.
                result.Data = response.LangId;

                result.Success = true;
                result.Message = "Success.";
            }
            catch (Exception ex)
            {
                result.Message = ex.Message;
                _logManager.Error("Tokenize hata alındı.", ex);
            }

            return result;
        }
    }
}
