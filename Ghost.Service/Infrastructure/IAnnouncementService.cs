/*
 * Declares announcement calls: create, update and delete, a paged list, a single announcement, the
 * active announcements, and a list with pagination and search text.
 */
using Ghost.Core.Attributes;
using Ghost.Core.Types;
using Ghost.Model.Common;
using System.Collections.Generic;

#pragma warning disable CS1591
namespace Ghost.Service.Infrastructure
{
    public interface IAnnouncementService
    {
        Result Create(AnnouncementCreateModel model);
        Result Update(AnnouncementUpdateModel model);
        /// <summary>
        /// Of the three write members only Delete carries AuditLog.
        /// </summary>
        [AuditLog]
        Result Delete(int id);
        Result<IEnumerable<AnnouncementListModel>> GetAnnouncements(int pageNumber);
        Result<AnnouncementUpdateModel> GetAnnouncement(int id);
        Result<IEnumerable<AnnouncementListModel>> GetActiveAnnouncements();
        /// <summary>
        /// Defaults are page 1, page size 10 and empty search text, so it can be called with no
        /// arguments.
        /// </summary>
        Result<PageableModel<AnnouncementListModel>> GetAnnouncementsWithPagination(int pageNumber = 1, int pageSize = 10, string searchText = "");
    }
}
