/*
 * Declares operations on queue data items: listing, reading, updating and deleting single items,
 * and bulk creation and bulk deletion. It also declares a transaction-style pair that fetches an
 * item by queue name and then sets a status with an error message and a processing robot id. Every
 * member returns Result or Result<T>, and none carries AuditLog.
 */
using Ghost.Core.Types;
using Ghost.Model.Work;
using System.Collections.Generic;

namespace Ghost.Service.Work
{
    public interface IQueueDataItemService
    {
        Result<List<QueueDataItemListModel>> GetList(int id);
        Result<QueueDataItemUpdateModel> Get(int queueItemId);
        Result Update(QueueDataItemUpdateModel model);
        Result Delete(int queueItemId);
        Result CreateQueueDataItem(List<QueueDataItemCreateModel> itemList);
        Result<QueueDataItemUpdateModel> GetItemAndQueue(int queueItemId, int queueId);
        Result AddDataItem(QueueDataItemCreateModel model);
        Result DeleteItems(QueueDataItemDeleteModel model);
        Result<List<QueueDataItemListModel>> GetQueueItems(string queueName, string status, string priority);
        Result<QueueDataItemListModel> GetTransactionItem(string queueName);
        Result CollectionAddQueueItem(List<QueueDataItemListModel> model);
        /// <summary>
        /// All five parameters are strings, including the row number and the robot id.
        /// </summary>
        Result SetTransactionStatus(string queueName, string queueNameRowNumber, string status, string errorMessage, string processingRobotId);
        /// <summary>
        /// Soft-deletes every item of the queue that is not Deleted or Fail.
        /// </summary>
        Result DeleteAllQueueItem(int queueId);
    }
}
