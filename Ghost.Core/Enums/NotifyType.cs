/*
 * Names the kinds of notification message, each pinned to an explicit number from 0 to 7.
 */
namespace Ghost.Core.Enums
{
    /// <summary>
    /// default(NotifyType) is Information.
    /// </summary>
    public enum NotifyType
    {
        Information = 0,
        Success = 1,
        Warning = 2,
        Error = 3,
        Danger = 4,
        Email = 5,
        Delete = 6,
        Update = 7
    }
}
