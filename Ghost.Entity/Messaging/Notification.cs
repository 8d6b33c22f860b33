using Ghost.Core.Enums;
using Ghost.Entity.Base;
using Ghost.Entity.Membership;
using Ghost.Entity.Robotic;

namespace Ghost.Entity.Messaging
{
    /// <summary>
    /// A notification for a user (column User_Id), optionally about a robot.
    /// </summary>
    public class Notification : BaseEntity
    {
        public string Title { get; set; }

        public string Description { get; set; }

        public NotifyType Type { get; set; }

        public NotificationStatusType Status { get; set; }

        public virtual User User { get; set; }

        public virtual Robot Robot { get; set; }
    }
}
