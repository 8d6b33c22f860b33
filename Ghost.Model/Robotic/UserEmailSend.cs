using System;

namespace Ghost.Model.Robotic
{
    /// <summary>
    /// The credentials of a WindowsServiceRobotModel that was mailed, and when the mail was sent.
    /// </summary>
    public class UserEmailSend
    {
        public string Domain { get; set; }
        public string NtUser { get; set; }
        public string NtPassword { get; set; }
        public string NtMail { get; set; }
        public string MachineName { get; set; }
        public DateTime SendDate { get; set; }
    }
}
