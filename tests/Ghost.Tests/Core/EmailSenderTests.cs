/*
 * Sends email through EmailSender and reads the written .eml files back through Mails.All to check
 * headers, recipients and attachments. Each subject carries a new Guid, so Single finds this
 * test's message among any others in the mail folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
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
            // The sender in the written mail is a fixed address, not the one passed to Send.
            Assert.Contains("DoNotReply@sender.example", eml);
            Assert.Contains("a@ghost.test, b@ghost.test", eml);
            Assert.Contains("c@ghost.test", eml);
            // The body is sent as HTML because of the markup it holds.
            Assert.Contains("text/html", eml);
        }

        [Fact]
        public void Send_CarriesAttachments()
        {
            string subject = "Ek " + Guid.NewGuid().ToString("N");
            var attachments = new Dictionary<string, byte[]> { { "rapor.txt", Encoding.UTF8.GetBytes("merhaba") } };

            new EmailSender(new LogManager()).Send("robot@ghost.test", "", "RPA", "127.0.0.1", 25, true,
                "a@ghost.test", "", subject, "Rapor ekte.", Priority.Normal, attachments);

            string eml = Mails.All().Single(t => t.Contains(subject));
            // The attachment keeps its dictionary key as its file name.
            Assert.Contains("name=rapor.txt", eml);
            // The attachment bytes appear Base64-encoded in the message.
            Assert.Contains(Convert.ToBase64String(Encoding.UTF8.GetBytes("merhaba")), eml);
        }
    }
}
