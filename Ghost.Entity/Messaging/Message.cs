using Ghost.Entity.Base;

namespace Ghost.Entity.Messaging
{
    /// <summary>
    /// A Bip message that was sent; MessageID is the id the Bip API answered with.
    /// </summary>
    public class Message : BaseEntity
    {
        public string ApplicationName { get; set; }

        public string MessageContent { get; set; }

        public string MessageContentType { get; set; }

        public string PhoneNumber { get; set; }

        public string SendTime { get; set; }

        public string Type { get; set; }

        public string Username { get; set; }

        public string ServiceID { get; set; }

        public long MessageID { get; set; }
    }
}
