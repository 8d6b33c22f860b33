using Ghost.Core.Enums;
using System.Collections.Generic;

namespace Ghost.Core.Communication
{
    /// <summary>
    /// recipients and additionalRecipents are ';'-separated lists. In EmailSender the second list
    /// becomes CC, and delivery errors are logged rather than thrown.
    /// </summary>
    public interface IEmailSender
    {
        /// <summary>
        /// email gönderir.
        /// </summary>
        /// <param name="from">sınıfları içerisine email adresi yazılarak kullanılabilir.</param>
        /// <param name="password">şifre (zorunludur)</param>
        /// <param name="displayName">sınıfları içerisine default vermek isteyebilirsiniz.</param>
        /// <param name="smtpAddress">sınıfları içerisine default vermek isteyebilirsiniz.</param>
        /// <param name="smtpPort">sınıfları içerisine default vermek isteyebilirsiniz.</param>
        /// <param name="enableSsl">sınıfları içerisine default vermek isteyebilirsiniz.</param>
        /// <param name="recipients">alıcılar ";" karakteri ile array şeklinde birden fazla gönderilebilir.</param>
        /// <param name="subject">gönderilecek konu</param>
        /// <param name="message">gönderilecek email içeriği</param>
        /// <param name="priority">mesajın önceliği</param>
        /// <param name="attachments">eklenecek ataçmanlar (dosya adı ve içeriği) birden fazla olabilir.</param>
        /// <param name="isBodyHtml">mesaj html formatında olacaksa true olarak gönderilmeli</param>
        void Send(string from, string password, string displayName, string smtpAddress, int smtpPort, bool enableSsl,
            string recipients, string additionalRecipents, string subject, string message, Priority priority = Priority.Normal,
            Dictionary<string, byte[]> attachments = null, bool isBodyHtml = false);
        
    }
}
