using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;

namespace Ghost.Tests.Membership
{
    /// <summary>
    /// Reads what the e-mail stand-in wrote into MailFolder.
    /// </summary>
    internal static class Mails
    {
        /// <summary>
        /// The text of every .eml file (none before the first mail creates the folder).
        /// </summary>
        public static IEnumerable<string> All()
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["MailFolder"]);
            return Directory.Exists(folder) ? Directory.GetFiles(folder, "*.eml").Select(File.ReadAllText) : new string[0];
        }

        /// <summary>
        /// The decoded bodies (base64) of the messages to an address.
        /// </summary>
        public static string[] To(string address)
        {
            return All().Where(eml => eml.Contains("\r\nTo: " + address + "\r\n"))
                .Select(eml => Encoding.UTF8.GetString(Convert.FromBase64String(eml.Substring(eml.IndexOf("\r\n\r\n") + 4)))).ToArray();
        }
    }
}
