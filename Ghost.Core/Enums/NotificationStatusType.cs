/*
 * Names the states of a notification, each with an explicit number from 0 to 4.
 */
namespace Ghost.Core.Enums
{
    /// <summary>
    /// default(NotificationStatusType) is NewNotification.
    /// </summary>
    public enum NotificationStatusType
    {
        NewNotification = 0,
        Unopened = 1,
        Unread = 2,
        Sent = 3,
        Active = 4
    }
}
