/*
 * Carries domain credentials, a mail and a machine name for a Windows service robot, together with
 * active and deletion flags.
 */
namespace Ghost.Model.Robotic
{
    public class WindowsServiceRobotModel
    {
        public string Domain { get; set; }

        public string NtUser { get; set; }

        public string NtPassword { get; set; }

        public string NtMail { get; set; }

        public string MachineName { get; set; }

        public bool IsActive { get; set; }

        public bool IsDelete { get; set; }
    }
}
