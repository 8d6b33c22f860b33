/*
 * Tests IBipMessagingService on the WorkFixture database. Callback fixes type, nickname and send
 * time, so tests vary only sender, message id, content and content type. The first test checks
 * that stored MessageContent differs from the text sent, while GetAll returns it decrypted with
 * application name "Bip". The second checks that the per-number query keeps one service's
 * messages, drops Buzz messages and sorts by the given column.
 */
using Autofac;
using Ghost.Model.Common.Message.Bip;
using Ghost.Repository.Infrastructure;
using Ghost.Service.Messaging;
using System.Linq;
using Xunit;

namespace Ghost.Tests.Work
{
    public class BipMessagingServiceTests : IClassFixture<WorkFixture>
    {
        private readonly WorkFixture _fixture;

        public BipMessagingServiceTests(WorkFixture fixture)
        {
            _fixture = fixture;
        }

        private static BipMessageCallbackModel Callback(string sender, long id, string content, string ctype = "Text")
        {
            return new BipMessageCallbackModel { Sender = sender, Msgid = id, Content = content, Ctype = ctype, Type = "2", Nickname = "Ali", Sendtime = "2024-01-02 10:00:00" };
        }

        [Fact]
        public void Callback_IsStoredEncrypted_AndListedDecrypted()
        {
            using (var scope = _fixture.BeginScope())
            {
                var service = scope.Resolve<IBipMessagingService>();
                Assert.True(service.Create(Callback("905550000001", 1, "Merhaba"), "S1").Success);

                Assert.NotEqual("Merhaba", scope.Resolve<IMessageRepository>().First(m => m.MessageID == 1).MessageContent);
                var message = service.GetAll().Data.Single(m => m.MessageID == 1);
                Assert.Equal(("Bip", "Merhaba", "905550000001", "S1", "Ali"), (message.ApplicationName, message.MessageContent, message.PhoneNumber, message.ServiceID, message.Username));
            }
        }

        [Fact]
        public void MessagesOfANumber_AreThoseOfItsService_WithoutBuzz_InTheGivenOrder()
        {
            using (var scope = _fixture.BeginScope())
            {
                var service = scope.Resolve<IBipMessagingService>();
                // Ids 12 and 11 are inserted out of order, so the result "a", "b" shows ascending
                // MessageID order when the flag is true.
                service.Create(Callback("905550000002", 12, "b"), "S2");
                service.Create(Callback("905550000002", 11, "a"), "S2");
                // A Buzz message of the same number and service, which the query must leave out.
                service.Create(Callback("905550000002", 13, "bzz", "Buzz"), "S2");
                // These share only the number or only the service, so neither is returned.
                service.Create(Callback("905550000002", 14, "other service"), "S3");
                service.Create(Callback("905550000003", 15, "other number"), "S2");

                var messages = service.GetMessagessByPhoneNumber("905550000002", "S2", "MessageID", true).Data;
                Assert.Equal(new[] { "a", "b" }, messages.Select(m => m.MessageContent));
            }
        }
    }
}
