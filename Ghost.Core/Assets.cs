using System;
using System.Configuration;

namespace Ghost
{
    /// <summary>
    /// Settings of the running program. Each property reads the appSetting of the same name from
    /// the program's config file. The class sits in the namespace Ghost, so every Ghost.* namespace
    /// finds it; Ghost.Core.Assets is a namespace that some files import.
    /// </summary>
    public static class Assets
    {
        public static string DefaultApiUrl
        {
            get { return ConfigurationManager.AppSettings["DefaultApiUrl"]; }
        }

        public static string UtilityApiUrl
        {
            get { return ConfigurationManager.AppSettings["UtilityApiUrl"]; }
        }

        public static string DefaultApiVersion
        {
            get { return ConfigurationManager.AppSettings["DefaultApiVersion"]; }
        }

        public static string BipSendMessageUrl
        {
            get { return ConfigurationManager.AppSettings["BipSendMessageUrl"]; }
        }

        public static string BipFtsUploadFileUrl
        {
            get { return ConfigurationManager.AppSettings["BipFtsUploadFileUrl"]; }
        }

        public static string LocalCapturePath
        {
            get { return ConfigurationManager.AppSettings["LocalCapturePath"]; }
        }

        public static string LocalMethodCapturePath
        {
            get { return ConfigurationManager.AppSettings["LocalMethodCapturePath"]; }
        }

        /// <summary>
        /// A missing setting reads as false.
        /// </summary>
        public static bool ShowError
        {
            get { return Convert.ToBoolean(ConfigurationManager.AppSettings["ShowError"]); }
        }

        public static string MailFrom
        {
            get { return ConfigurationManager.AppSettings["MailFrom"]; }
        }

        public static string MailPassword
        {
            get { return ConfigurationManager.AppSettings["MailPassword"]; }
        }

        public static string SmtpAdress
        {
            get { return ConfigurationManager.AppSettings["SmtpAdress"]; }
        }

        /// <summary>
        /// A missing setting reads as 0.
        /// </summary>
        public static int SmtpPort
        {
            get { return Convert.ToInt32(ConfigurationManager.AppSettings["SmtpPort"]); }
        }

        public static string GhostWindowsServiceUpdateConfigUrl
        {
            get { return ConfigurationManager.AppSettings["GhostWindowsServiceUpdateConfigUrl"]; }
        }

        public static string GhostWindowsServiceInstallerPath
        {
            get { return ConfigurationManager.AppSettings["GhostWindowsServiceInstallerPath"]; }
        }

        public static string ServiceAppName
        {
            get { return ConfigurationManager.AppSettings["ServiceAppName"]; }
        }

        /// <summary>
        /// Set by the program at start (e.g. "Robot").
        /// </summary>
        public static string RunningApp { get; set; }
    }
}
