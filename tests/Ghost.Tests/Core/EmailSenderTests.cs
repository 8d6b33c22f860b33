using System;
using System.Linq;
using Ghost.Core.Communication;
using Ghost.Core.Enums;
using Ghost.Core.Logging;
using Ghost.Tests.Membership;
using Xunit;

namespace Ghost.Tests.Core
{
    public class EmailSenderTests
    {
        [Fact]
        public void Send_WritesEmlIntoMailFolder()
        {
            string subject = "Test " + Guid.NewGuid().ToString("N");

            new EmailSender(new LogManager()).Send("robot@ghost.test", "", "RPA", "127.0.0.1", 25, true,
                "a@ghost.test;;b@ghost.test;", "c@ghost.test", subject, "<b>Merhaba</b>", Priority.Normal, null, true);

            string eml = Mails.All().Single(t => t.Contains(subject));
            Assert.Contains("DoNotReply@sender.example", eml);
            Assert.Contains("a@ghost.test, b@ghost.test", eml);
            Assert.Contains("c@ghost.test", eml);
            Assert.Contains("text/html", eml);
        }
    }
}
