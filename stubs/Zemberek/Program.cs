// Stands in for the Zemberek NLP gRPC server (localhost:6789) that Ghost.Service's NLPService calls.
using Grpc.Core;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Zemberek.Langid;
using Zemberek.Morphology;
using Zemberek.Normalization;
using Zemberek.Preprocessor;

namespace Zemberek.StandIn
{
    /// <summary>
    /// Starts the four services on 127.0.0.1 and answers each request from its input with plain
    /// token-level answers. Usage: Zemberek.exe [port], the port defaults to 6789.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 6789;
            Server server = Start(port);
            Console.WriteLine("Zemberek stand-in listening on 127.0.0.1:" + port);
            server.ShutdownTask.Wait();
        }

        /// <summary>
        /// Starts the server in this process; the caller stops it with ShutdownAsync.
        /// </summary>
        public static Server Start(int port)
        {
            Server server = new Server
            {
                Services =
                {
                    NormalizationService.BindService(new Normalization()),
                    PreprocessingService.BindService(new Preprocessing()),
                    MorphologyService.BindService(new Morphology()),
                    LanguageIdService.BindService(new LanguageId())
                },
                Ports = { new ServerPort("127.0.0.1", port, ServerCredentials.Insecure) }
            };
            server.Start();
            return server;
        }

        private static readonly Regex TokenPattern = new Regex(@"(?<Number>\d+(?:[.,]\d+)*(?!\w))|(?<Word>\w+)|(?<Punctuation>\S)");
        private static readonly HashSet<string> TurkishWords = new HashSet<string> { "ve", "bir", "bu", "şu", "da", "de", "ile", "için", "çok", "ne", "mi", "değil", "var", "yok", "ama", "gibi", "daha", "ben", "sen", "biz" };

        /// <summary>
        /// Splits on whitespace and punctuation; each token keeps its type and its start in the input.
        /// </summary>
        private static IEnumerable<TokenResult> Tokens(string input)
        {
            foreach (Match match in TokenPattern.Matches(input ?? ""))
            {
                string type = match.Groups["Number"].Success ? "Number" : match.Groups["Word"].Success ? "Word" : "Punctuation";
                yield return new TokenResult { Token = match.Value, Type = type, Start = match.Index };
            }
        }

        /// <summary>
        /// "tr" when a Turkish letter or a common Turkish word occurs, else "en".
        /// </summary>
        private static string Language(string input)
        {
            bool turkish = (input ?? "").IndexOfAny("çğıöşüÇĞİÖŞÜ".ToCharArray()) >= 0
                || Tokens(input).Any(t => TurkishWords.Contains(t.Token.ToLowerInvariant()));
            return turkish ? "tr" : "en";
        }

        private class Normalization : NormalizationService.NormalizationServiceBase
        {
            /// <summary>
            /// Trims, collapses whitespace and lower-cases (Turkish rules for Turkish input).
            /// </summary>
            public override Task<NormalizationResponse> Normalize(NormalizationRequest request, ServerCallContext context)
            {
                CultureInfo culture = Language(request.Input) == "tr" ? new CultureInfo("tr-TR") : CultureInfo.InvariantCulture;
                string normalized = Regex.Replace(request.Input.Trim(), @"\s+", " ").ToLower(culture);
                return Task.FromResult(new NormalizationResponse { NormalizedInput = normalized });
            }
        }

        private class Preprocessing : PreprocessingService.PreprocessingServiceBase
        {
            public override Task<TokenizationResponse> Tokenize(TokenizationRequest request, ServerCallContext context)
            {
                TokenizationResponse response = new TokenizationResponse();
                response.Tokens.AddRange(Tokens(request.Input));
                return Task.FromResult(response);
            }
        }

        private class Morphology : MorphologyService.MorphologyServiceBase
        {
            /// <summary>
            /// One analysis per token: the lemma is the token itself, the analysis "[token:Type]".
            /// </summary>
            public override Task<SentenceAnalysisResponse> AnalyzeSentence(SentenceAnalysisRequest request, ServerCallContext context)
            {
                SentenceAnalysisResponse response = new SentenceAnalysisResponse();
                foreach (TokenResult token in Tokens(request.Input))
                {
                    response.Results.Add(new WordAnalysis
                    {
                        Best = new SingleAnalysis
                        {
                            DictionaryItem = new DictionaryItem { Lemma = token.Token },
                            Analysis = "[" + token.Token + ":" + token.Type + "]"
                        }
                    });
                }
                return Task.FromResult(response);
            }
        }

        private class LanguageId : LanguageIdService.LanguageIdServiceBase
        {
            public override Task<LanguageIdResponse> Detect(LanguageIdRequest request, ServerCallContext context)
            {
                return Task.FromResult(new LanguageIdResponse { LangId = Language(request.Input) });
            }
        }
    }
}
