using Ghost.Entity.Base;

namespace Ghost.Entity.Messaging
{
    /// <summary>
    /// A message received through the Bip callback; MessageID is the callback's msgid.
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
