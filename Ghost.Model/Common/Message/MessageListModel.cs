/*
 * Flat row describing one message for list display, with an activity flag.
 */
using System.ComponentModel;

namespace Ghost.Model.Common.Message
{
    public class MessageListModel
    {
        public int Id { get; set; }
        public string ApplicationName { get; set; }
        public string ServiceID { get; set; }
        public string Username { get; set; }
        public string PhoneNumber { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// MessageID and SendTime share the long and string types of Msgid and Sendtime in
        /// BipMessageCallbackModel, so those values copy over without conversion.
        /// </summary>
        public long MessageID { get; set; }
        public string SendTime { get; set; }
        public string MessageContent { get; set; }
        public string MessageContentType { get; set; }
        /// <summary>
        /// DisplayName labels this property "Aktif mi?" wherever System.ComponentModel display
        /// names are read.
        /// </summary>
        [DisplayName("Aktif mi?")]
        public bool IsActive { get; set; }
    }
}
