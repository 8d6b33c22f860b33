/*
 * One model serves both creating and updating a notification. It links the notification to a user
 * and a robot by id and to a category by name, and it carries no validation attributes.
 */
using Ghost.Core.Enums;

namespace Ghost.Model.Common.Notification
{
    public class NotificationCreateUpdateModel
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public NotifyType Type { get; set; }
        public NotificationStatusType Status { get; set; }
        public int UserId { get; set; }
        public int RobotId { get; set; }
        public string NotificationCategoryName { get; set; }
    }
}
