/*
 * Declares the notification service. It creates a notification and gets an int back, and marks
 * selected notifications or all of them. It reads notifications paged with search text, by user
 * and status, singly, or as header items, and exports them as bytes.
 */
using Ghost.Core.Attributes;
using Ghost.Core.Enums;
using Ghost.Core.Types;
using Ghost.Model.Common;
using Ghost.Model.Common.Notification;
using System.Collections.Generic;

namespace Ghost.Service.Common
{
    public interface INotificationService
    {
        Result<int> Create(NotificationCreateUpdateModel model);
        /// <summary>
        /// This selected-ids update is audit logged; UpdateAllNotificationStatus takes no ids and
        /// has no such attribute.
        /// </summary>
        [AuditLog]
        Result UpdateNotificationStatus(int[] selectedIds);
        Result UpdateAllNotificationStatus();
        Result<PageableModel<NotificationListModel>> GetNotifications(int UserId, int pageNumber, int pageSize, string searchText);
        Result<List<NotificationListModel>> GetUserNotifications(int userID, NotificationStatusType status);
        Result<NotificationListModel> GetUserNotification(int notificationId);
        /// <summary>
        /// The data comes back as a byte array inside the Result.
        /// </summary>
        Result<byte[]> GetNotificationExcelData();
        /// <summary>
        /// Unlike GetUserNotifications, this takes no user id, only a status and a recordCount.
        /// </summary>
        Result<List<NotificationListModel>> GetUserHeaderNotifications(NotificationStatusType status, int recordCount);
    }
}
