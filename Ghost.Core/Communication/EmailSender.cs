/*
 * Sends one email through the Azure Communication Services email client. Send builds the content
 * from the subject and body, and splits the semicolon-separated recipient strings into To and Cc
 * lists. It then adds any attachments, submits the message and waits for the operation to
 * complete. Failures during submission are logged through the injected log manager rather than
 * thrown.
 */
using Azure;
using Azure.Communication.Email;
using Ghost.Core.Enums;
using Ghost.Core.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Ghost.Core.Communication
{
    /// <summary>
    /// Sends through the cloud email client rather than SMTP, from a fixed sender address. The
    /// recipients, subject, body and attachments decide the message; from, password, displayName,
    /// the SMTP settings and priority are not used.
    /// </summary>
    public class EmailSender : IEmailSender
    {
        private static string _azureConnectionString = "endpoint=https://communication-service.example/;accesskey=<ACCESS_KEY>";

        /// <summary>
        /// Static, so each new EmailSender replaces the logger that every instance uses when
        /// logging failures.
        /// </summary>
        private static ILogManager _logManager;
        public EmailSender(ILogManager logManager)
        {
            _logManager = logManager;
        }

        public void Send(string from, string password, string displayName, string smtpAddress, int smtpPort, bool enableSsl, string recipients, string additionalRecipents, string subject, string message,
            Priority priority = Priority.Normal, Dictionary<string, byte[]> attachments = null, bool isBodyHtml = false)
        {
            // A new client is built on every call from the static connection string.
            EmailClient emailClient = new EmailClient(_azureConnectionString);

            // PlainText always gets the message; Html gets it only when isBodyHtml is true,
            // otherwise an empty string.
            EmailContent emailContent = new EmailContent(subject)
            {
                PlainText = message,
                Html = isBodyHtml ? message : ""
            };

            var to = new List<EmailAddress>();
            var cc = new List<EmailAddress>();

            if (!string.IsNullOrEmpty(recipients))
            {
                // Semicolons separate addresses and empty entries are dropped, so "a;;b;" yields
                // To entries a and b.
                foreach (string r in recipients.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries))
                {
                    to.Add(new EmailAddress(r));
                }
            }
            if (!string.IsNullOrEmpty(additionalRecipents))
            {
                // Same splitting as recipients; these addresses go to Cc.
                foreach (string r in additionalRecipents.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries))
                {
                    cc.Add(new EmailAddress(r));
                }
            }

            EmailRecipients emailRecipients = new EmailRecipients(to, cc);
            EmailMessage emailMessage = new EmailMessage("DoNotReply@sender.example", emailRecipients, emailContent);
            if (attachments != null)
            {
                // Each entry is a file name and its content; the MIME type follows the file name's extension.
                foreach (var attachment in attachments)
                {
                    emailMessage.Attachments.Add(new EmailAttachment(attachment.Key, System.Web.MimeMapping.GetMimeMapping(attachment.Key), new BinaryData(attachment.Value)));
                }
            }
            try
            {
                // WaitUntil.Completed blocks until the service reports the send operation
                // finished.
                emailClient.Send(WaitUntil.Completed, emailMessage);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so callers get no sign the send failed.
                _logManager.Error("Email gönderilirken bir hata alındı!", ex, "mail, mail send, email");
            }
        }


    }
}
