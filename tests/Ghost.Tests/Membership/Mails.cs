using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;

namespace Ghost.Tests.Membership
{
    /// <summary>
    /// Reads what the e-mail stand-in wrote into MailFolder: the decoded bodies (base64) of the messages to an address.
    /// </summary>
    internal static class Mails
    {
        public static string[] To(string address)
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["MailFolder"]);
            return Directory.GetFiles(folder, "*.eml").Select(File.ReadAllText).Where(eml => eml.Contains("\r\nTo: " + address + "\r\n"))
                .Select(eml => Encoding.UTF8.GetString(Convert.FromBase64String(eml.Substring(eml.IndexOf("\r\n\r\n") + 4)))).ToArray();
        }
    }
}
