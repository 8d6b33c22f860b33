using System;

namespace Ghost.Model.Robotic
{
    /// <summary>
    /// Same credential fields, stamped with the time they were sent.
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
