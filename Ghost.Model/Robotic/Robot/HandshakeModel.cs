/*
 * Identifies a robot by name, domain, NT user and MAC address, with its license key and version.
 */
namespace Ghost.Model.Robotic.Robot
{
    public class HandshakeModel
    {
        public string Name { get; set; }
        public string Domain { get; set; }
        public string NtUser { get; set; }
        public string MacAddress { get; set; }
        public string LicenseKey { get; set; }
        public string Version { get; set; }
    }
}
