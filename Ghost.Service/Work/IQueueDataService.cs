/*
 * Declares the queue contract: full and paged listing, create, update and delete, robot and owner
 * relations set from id arrays, lookups by name, and attached files keyed by Guid. Create, Update,
 * Delete, UpdateRelatedRobots and UpdateOwners carry AuditLog, while the file and lookup members
 * do not.
 */
using Ghost.Core.Attributes;
using Ghost.Core.Types;
using Ghost.Model.Common;
using Ghost.Model.Work;
using System.Collections.Generic;

namespace Ghost.Service.Work
{
    public interface IQueueDataService
    {
        Result<List<QueueDataListModel>> GetAll();


        Result<PageableModel<QueueDataListModel>> GetAllWithPagination(int pageNumber, int pageSize, string searchText);

        [AuditLog]
        Result Create(QueueDataCreateModel model);

        [AuditLog]
        Result Update(QueueDataUpdateModel model);

        [AuditLog]
        Result Delete(int queueId);

        

        Result<QueueDataUpdateModel> Get(int queueId);
        Result<QueueDataRobotModel> GetRobotList(int queueId);
        [AuditLog]
        Result UpdateRelatedRobots(int id, int[] selectedIds);

        Result<QueueDataOwnerModel> GetOwnerList(int id);
        [AuditLog]
        Result UpdateOwners(int id, int[] selectedIds);

        /// <summary>
        /// Returns the id of the named queue if its columns are columnName.
        /// </summary>
        Result<int> GetQueueInfo(string name, string columnName);
        Result<List<QueueDataFileListModel>> GetQueueDataFiles(int id);
        Result CreateQueueDataFile(int queueId, List<QueueDataFileListModel> fileDetails);
        Result<QueueDataFileListModel> GetFileDetails(System.Guid fileId);
        /// <summary>
        /// GetQueue looks a queue up by name and returns the list model, whereas Get takes an id
        /// and returns the update model.
        /// </summary>
        Result<QueueDataListModel> GetQueue(string name);
    }
}
