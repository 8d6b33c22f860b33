/*
 * ZemberekServer starts a gRPC server on port 6789 and shuts it down on Dispose. NLPServiceTests
 * asks for it in its constructor but never uses it; the request is what makes xUnit supply the
 * shared fixture. Run opens a scope, calls INLPService, fails the test with the result's message
 * unless Success is true, and returns Data.
 */
using Autofac;
using Ghost.Service.Cognitive;
using Ghost.Tests.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Ghost.Tests.Work
{
    /// <summary>
    /// The Zemberek stand-in on 127.0.0.1:6789, the fixed address NLPService calls, shared by the "Api" collection.
    /// </summary>
    public class ZemberekServer : IDisposable
    {
        private readonly Grpc.Core.Server _server = Zemberek.StandIn.Program.Start(6789);

        public void Dispose()
        {
            // Blocks until shutdown completes so the port is released before the process goes on.
            _server.ShutdownAsync().Wait();
        }
    }

    [Collection("Api")] // shares the collection's one Zemberek stand-in
    public class NLPServiceTests : IClassFixture<ServiceFixture>
    {
        private readonly ServiceFixture _fixture;

        public NLPServiceTests(ServiceFixture fixture, ZemberekServer server)
        {
            _fixture = fixture;
        }

        private T Run<T>(Func<INLPService, Ghost.Core.Types.Result<T>> call)
        {
            using (var scope = _fixture.BeginScope())
            {
                var result = call(scope.Resolve<INLPService>());
                Assert.True(result.Success, result.Message);
                return result.Data;
            }
        }

        [Fact]
        public void Lemma_JoinsTheLemmasOfTheSentence()
        {
            Assert.Equal("Ali eve geldi", Run(s => s.Lemma(new List<string> { "Ali eve geldi" })).Single().Lemmas);
        }

        [Fact]
        public void Morphology_KeepsTheAnalysisOfEveryToken()
        {
            Assert.Equal("[Ali:Word][geldi:Word][.:Punctuation]", Run(s => s.Morphology(new List<string> { "Ali geldi." })).Single().Morphology);
        }
    }
}
