// Stand-in for Azure.Communication.Email's EmailClient (package not served): writes each message as an .eml file into the MailFolder setting.
using System;
using System.Configuration;
using System.IO;
using System.Net.Mail;
using System.Text;
using Azure;

namespace Azure.Communication.Email
{
    public class EmailClient
    {
        /// <summary>
        /// The connection string is not used: nothing leaves the machine.
        /// </summary>
        public EmailClient(string connectionString)
        {
        }

        /// <summary>
        /// Writes the message as an .eml file (random file name) into the folder of the
        /// MailFolder setting (relative to the program folder);
        /// an address that is not valid throws FormatException.
        /// </summary>
        public void Send(WaitUntil wait, EmailMessage message)
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["MailFolder"] ?? "Mail");
            Directory.CreateDirectory(folder);

            using (var mail = new MailMessage())
            {
                mail.From = new MailAddress(message.SenderAddress);
                foreach (EmailAddress to in message.Recipients.To)
                    mail.To.Add(to.Address);
                foreach (EmailAddress cc in message.Recipients.CC)
                    mail.CC.Add(cc.Address);
                mail.SubjectEncoding = Encoding.UTF8;
                mail.BodyEncoding = Encoding.UTF8;
                mail.Subject = message.Content.Subject;
                mail.Body = message.Content.PlainText;
                if (!string.IsNullOrEmpty(message.Content.Html))
                    mail.AlternateViews.Add(AlternateView.CreateAlternateViewFromString(message.Content.Html, null, "text/html"));
                foreach (EmailAttachment attachment in message.Attachments)
                    mail.Attachments.Add(new Attachment(attachment.Content.ToStream(), attachment.Name, attachment.ContentType));

                using (var smtp = new SmtpClient())
                {
                    smtp.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                    smtp.PickupDirectoryLocation = folder;
                    smtp.Send(mail);
                }
            }
        }
    }
}
