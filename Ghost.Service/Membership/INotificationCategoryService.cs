/*
 * Declares the notification category service. It has audit-logged insert, update and delete, and
 * reads categories as a list, a paged list with search text, a single category or a string
 * dictionary. It also has an existence check.
 */
using Ghost.Core.Attributes;
using Ghost.Core.Types;
using Ghost.Model.Common;
using Ghost.Model.Common.Notification;
using System.Collections.Generic;

namespace Ghost.Service.Membership
{
    public interface INotificationCategoryService
    {
        [AuditLog]
        Result Insert(NotificationCategoryCreateModel model);
        [AuditLog]
        Result Update(NotificationCategoryUpdateModel model);
        [AuditLog]
        Result Delete(int id);

        Result<IEnumerable<NotificationCategoryListModel>> GetNotificationCategories(int pageNumber);
        /// <summary>
        /// pageNumber, pageSize and searchText have no defaults here.
        /// </summary>
        Result<PageableModel<NotificationCategoryListModel>> GetNotificationCategoriesWithPagination(int pageNumber, int pageSize, string searchText);

        Result<NotificationCategoryUpdateModel> GetNotificationCategory(int id);
        Result<Dictionary<string, string>> GetNotificationCategoiesDictionary();
        /// <summary>
        /// Returns a bare bool rather than a Result, unlike the other members.
        /// </summary>
        bool IsNotificationCategoryExist(NotificationCategoryCreateModel model);
    }
}
