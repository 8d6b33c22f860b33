/*
 * Declares the calls on named work queues. They add, delete and bulk add data items, read queue
 * items or the transaction item as a DataTable, and set a transaction status for a row. Queues are
 * named by string throughout.
 */
using Ghost.Core.Attributes;
using Ghost.Core.Types;
using Ghost.Model.Work;
using System.Collections.Generic;
using System.Data;

namespace Ghost.Service.Api.Work
{
    public interface IQueueDataClient
    {
        Result AddDataItem(QueueDataItemCreateModel model);
        /// <summary>
        /// Returns the id of the named queue if its columns are columnName.
        /// </summary>
        Result<int> GetQueueInfo(string queueName, string columnName);
        Result DeleteDataItem(QueueDataItemDeleteModel model);
        /// <summary>
        /// status and priority are plain strings, not enums.
        /// </summary>
        Result<DataTable> GetQueueItems(string queueName, string status, string priority);
        Result<DataTable> GetTransactionItem(string queueName);
        Result CollectionAddQueueItems(List<QueueDataItemListModel> model);
        /// <summary>
        /// queueNameRowNumber, status and errorMessage are strings; processingRobotId is the only
        /// int.
        /// </summary>
        Result SetTransactionStatus(string queueName, string queueNameRowNumber, string status, string errorMessage, int processingRobotId);
    }
}
