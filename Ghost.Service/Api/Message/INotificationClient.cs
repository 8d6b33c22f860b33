/*
 * Declares the calls for creating a notification and for reading one user's notifications filtered
 * by a NotificationStatusType, returned as a list inside a Result.
 */
using System.Collections.Generic;
using Ghost.Core.Attributes;
using Ghost.Core.Enums;
using Ghost.Core.Types;
using Ghost.Model.Common.Notification;

#pragma warning disable CS1591
namespace Ghost.Service.Api.Message
{
    public interface INotificationClient
    {
        Result CreateNotification(NotificationCreateUpdateModel model);
        Result<List<NotificationListModel>> GetUserNotifications(int userID, NotificationStatusType status);
    }
}
