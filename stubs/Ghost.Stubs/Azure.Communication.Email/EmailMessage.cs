// Stand-in for Azure.Communication.Email's message types (package not served): EmailMessage, EmailRecipients, EmailAddress, EmailContent, EmailAttachment.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Azure.Communication.Email
{
    public class EmailMessage
    {
        public EmailMessage(string senderAddress, EmailRecipients recipients, EmailContent content)
        {
            SenderAddress = senderAddress;
            Recipients = recipients;
            Content = content;
        }

        public string SenderAddress { get; }
        public EmailRecipients Recipients { get; }
        public EmailContent Content { get; }
        public IList<EmailAttachment> Attachments { get; } = new List<EmailAttachment>();
    }

    public class EmailAttachment
    {
        public EmailAttachment(string name, string contentType, BinaryData content)
        {
            Name = name;
            ContentType = contentType;
            Content = content;
        }

        public string Name { get; }
        public string ContentType { get; }
        public BinaryData Content { get; }
    }

    public class EmailRecipients
    {
        /// <summary>
        /// This stub takes no bcc list and has no BCC property, unlike Azure.Communication.Email,
        /// whose EmailRecipients also accepts and exposes blind-copy recipients.
        /// </summary>
        public EmailRecipients(IEnumerable<EmailAddress> to = null, IEnumerable<EmailAddress> cc = null)
        {
            To = (to ?? Enumerable.Empty<EmailAddress>()).ToList();
            CC = (cc ?? Enumerable.Empty<EmailAddress>()).ToList();
        }

        public IList<EmailAddress> To { get; }
        public IList<EmailAddress> CC { get; }
    }

    public class EmailAddress
    {
        public EmailAddress(string address)
        {
            Address = address;
        }

        public string Address { get; }
    }

    public class EmailContent
    {
        public EmailContent(string subject)
        {
            Subject = subject;
        }

        public string Subject { get; }
        public string PlainText { get; set; }
        public string Html { get; set; }
    }
}
