/*
 * Declares the trigger service. It inserts, updates, deletes and toggles triggers, and reads them
 * filtered or paged. It also gets one trigger or the next one for a robot, and checks a name.
 */
using Ghost.Core.Attributes;
using Ghost.Core.Types;
using Ghost.Model.Common;
using Ghost.Model.Job;
using System.Collections.Generic;

#pragma warning disable CS1591
namespace Ghost.Service.Job
{
    public interface ITriggerService
    {
        /// <summary>
        /// Insert returns an int in the Result.
        /// </summary>
        [AuditLog]
        Result<int> Insert(TriggerCreateModel model);

        [AuditLog]
        Result Update(TriggerUpdateModel model);

        /// <summary>
        /// Robots send a TriggerRobotUpdateModel here, the same type ITriggerClient.Update takes.
        /// </summary>
        [AuditLog]
        Result UpdateByRobot(TriggerRobotUpdateModel model);

        [AuditLog]
        Result Delete(int id);

        /// <summary>
        /// Unlike the other write members, ChangeIsActive takes only an id and has no AuditLog
        /// attribute.
        /// </summary>
        Result ChangeIsActive(int id);

        Result<IEnumerable<TriggerListModel>> GetTriggers(TriggerListFilterModel model);

        /// <summary>
        /// Besides the filter model it defaults to page 1, page size 10 and empty search text.
        /// </summary>
        Result<PageableModel<TriggerListModel>> GetTriggersWithPagination(TriggerListWithPaginationFilterModel model, int pageNumber = 1, int pageSize = 10, string searchText = "");

        Result<TriggerUpdateModel> GetTrigger(int id);

        Result<TriggerUpdateModel> GetNextTriggerForRobot(int robotId);

        /// <summary>
        /// Takes both an id and a name, returning a bool in the Result.
        /// </summary>
        Result<bool> IsTriggerExistByName(int id, string name);
    }
}
