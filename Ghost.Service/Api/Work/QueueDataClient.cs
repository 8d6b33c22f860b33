/*
 * Calls the queue_data endpoints to add, delete and bulk-add queue items, read an integer for a
 * queue and column name, list items by queue, status and priority, fetch a transaction item and
 * set a transaction's status. Every request carries the api-version query value and, when a user
 * is signed in, a bearer token. Items come back with their values joined by semicolons in Row and
 * the matching headers in Column. GetQueueItems and GetTransactionItem split these into a
 * DataTable with the server's columns first, followed by ID, RowNumber, Priority and Status. When
 * the server returns no item, both methods ask queue_data/get_queue_info for the column list, so
 * the caller still gets an empty table with headers.
 */
using Ghost.Core;
using Ghost.Core.Assets;
using Ghost.Core.Caching;
using Ghost.Core.Communication;
using Ghost.Core.Data;
using Ghost.Core.Logging;
using Ghost.Core.Types;
using Ghost.Model.Common;
using Ghost.Model.Work;
using RestSharp;
using RestSharp.Deserializers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Ghost.Service.Api.Work
{
    /// <summary>
    /// BaseUrl is fixed once in the constructor and shared by all calls. Each method builds its own
    /// request, and the two DataTable methods may make two round trips.
    /// </summary>
    public class QueueDataClient : BaseRestClient, IQueueDataClient
    {
        private readonly ILocalStorage<ClientConfigurationModel> _clientConfigurations;
        private readonly IWorkContext _workContext;
        /// <summary>
        /// Picks the first stored configuration whose ApiAddress is not the empty string and points
        /// BaseUrl at it; with none found, BaseUrl stays as the base constructor left it. An
        /// address that is not an absolute URI makes the Uri constructor throw, so construction
        /// fails.
        /// </summary>
        public QueueDataClient(ICacheManager cacheManager, IDeserializer serializer, ILogManager logManager, ILocalStorage<ClientConfigurationModel> clientConfigurations, IWorkContext workContext) : base(cacheManager, serializer, logManager, Assets.DefaultApiUrl)
        {
            _clientConfigurations = clientConfigurations;
            _workContext = workContext;
            var clientConfiguration = _clientConfigurations.FindOne(p => p.ApiAddress != "");
            if (clientConfiguration != null)
                BaseUrl = new Uri(clientConfiguration.ApiAddress);
        }
        /// <summary>
        /// Posts the create model as JSON and returns the server's Result unchanged, or an empty
        /// Result when Get yields null.
        /// </summary>
        public Result AddDataItem(QueueDataItemCreateModel model)
        {
            var result = new Result();

            var restRequest = new RestRequest("queue_data/create_queue_data_item", Method.POST);
            restRequest.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            if (_workContext.CurrentUser != null)
                restRequest.AddHeader("Authorization", "bearer " + _workContext.CurrentUser.Token);

            restRequest.AddJsonBody(model);

            var restResult = Get<Result>(restRequest);
            if (restResult != null)
            {
                result = restResult;
            }

            return result;
        }

        /// <summary>
        /// The queue name goes out as name and the column as columnName in the query string. Unlike
        /// the other methods, only Data and Success are copied from a non-null reply, so a server
        /// Message is not passed on.
        /// </summary>
        public Result<int> GetQueueInfo(string queueName, string columnName)
        {
            var result = new Result<int>();
            var restRequest = new RestRequest("queue_data/get_queue_data_info", Method.GET);
            restRequest.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            restRequest.AddParameter("name", queueName, ParameterType.QueryString);
            restRequest.AddParameter("columnName", columnName, ParameterType.QueryString);
            if (_workContext.CurrentUser != null)
                restRequest.AddHeader("Authorization", "bearer " + _workContext.CurrentUser.Token);


            var restResult = Get<Result<int>>(restRequest);
            // When the call returns nothing, the new Result keeps Data at 0 and Success false, so
            // callers should check Success rather than read a zero id.
            if (restResult != null)
            {
                result.Data = restResult.Data;
                result.Success = restResult.Success;
            }
            else
            {
                result.Message = restResult?.Message;
                result.Success = restResult?.Success ?? false;
            }

            return result;
        }

        /// <summary>
        /// Mirrors AddDataItem, posting the delete model to delete_queue_data_item.
        /// </summary>
        public Result DeleteDataItem(QueueDataItemDeleteModel model)
        {
            var result = new Result();


            var restRequest = new RestRequest("queue_data/delete_queue_data_item", Method.POST);
            restRequest.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            if (_workContext.CurrentUser != null)
                restRequest.AddHeader("Authorization", "bearer " + _workContext.CurrentUser.Token);

            restRequest.AddJsonBody(model);

            var restResult = Get<Result>(restRequest);
            if (restResult != null)
            {
                result = restResult;
            }

            return result;
        }

        /// <summary>
        /// status and priority are sent as given, and any filtering on them happens on the server.
        /// The table's columns are taken from the first returned item's Column string, so every
        /// item's Row is read against that one layout.
        /// </summary>
        public Result<DataTable> GetQueueItems(string queueName, string status, string priority)
        {
            var result = new Result<DataTable>();

            var restRequest = new RestRequest("queue_data/get_queue_data_items", Method.GET);
            restRequest.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            restRequest.AddParameter("queueName", queueName, ParameterType.QueryString);
            restRequest.AddParameter("status", status, ParameterType.QueryString);
            restRequest.AddParameter("priority", priority, ParameterType.QueryString);
            if (_workContext.CurrentUser != null)
                restRequest.AddHeader("Authorization", "bearer " + _workContext.CurrentUser.Token);


            var restResult = Get<Result<List<QueueDataItemListModel>>>(restRequest);
            // A null reply and a reply with null Data both take the else branch, which returns no
            // table. An empty list takes the first branch and still builds one.
            if (restResult != null && restResult.Data != null)
            {
                var matrix = new DataTable();
                if (restResult.Data.Count == 0)
                {
                    // An empty list carries no Column string, so the headers are fetched from the
                    // queue definition in a second request that uses the same token.
                    var restRequestQueue = new RestRequest("queue_data/get_queue_info", Method.GET);
                    restRequestQueue.AddQueryParameter("api-version", Assets.DefaultApiVersion);
                    restRequestQueue.AddParameter("name", queueName, ParameterType.QueryString);
                    if (_workContext.CurrentUser != null)
                        restRequestQueue.AddHeader("Authorization", "bearer " + _workContext.CurrentUser.Token);
                    // Without the queue's columns from the server, the table has the four below only.
                    var resultQueue = Get<Result<QueueDataListModel>>(restRequestQueue);
                    // For example, "Code;Amount" gives the columns Code and Amount ahead of the
                    // fixed four. A name that repeats in the list, or that equals one of the fixed
                    // four, makes DataTable throw DuplicateNameException.
                    string[] columns = resultQueue?.Data?.Column?.Split(';') ?? new string[0];
                    for (int i = 0; i < columns.Length; i++)
                    {
                        matrix.Columns.Add(columns[i]);
                    }
                    matrix.Columns.Add("ID");

                    matrix.Columns.Add("RowNumber");
                    matrix.Columns.Add("Priority");
                    matrix.Columns.Add("Status");

                    result.Data = matrix;
                    result.Success = restResult.Success;
                }
                else
                {
                    // Example: Column "Code;Amount" with Row "A1;10" gives a row where Code is A1
                    // and Amount is 10; ID, RowNumber, Priority and Status are then filled by
                    // name.
                    string[] columns = restResult.Data.FirstOrDefault().Column.Split(';');
                    for (int i = 0; i < columns.Length; i++)
                    {
                        matrix.Columns.Add(columns[i]);
                    }
                    matrix.Columns.Add("ID");
                    matrix.Columns.Add("RowNumber");
                    matrix.Columns.Add("Priority");
                    matrix.Columns.Add("Status");

                    foreach (var item in restResult.Data)
                    {
                        string[] values = item.Row.Split(';');
                        var rowDataTable = matrix.NewRow();
                        // Values are placed by position. A Row with fewer parts than Column leaves
                        // the remaining data cells as DBNull, and one with more parts than the
                        // table has columns throws.
                        for (int i = 0; i < values.Length; i++)
                        {
                            rowDataTable[i] = values[i];
                        }
                        rowDataTable["ID"] = item.Id;
                        rowDataTable["RowNumber"] = item.RowNumber;
                        rowDataTable["Priority"] = item.Priority;
                        // Every column here was added by name alone and so holds strings, which is
                        // why Status is stored as its ToString text.
                        rowDataTable["Status"] = item.Status.ToString();
                        matrix.Rows.Add(rowDataTable);
                    }
                    result.Data = matrix;
                    result.Success = restResult.Success;
                }
            }
            else
            {
                result.Message = restResult?.Message;
                result.Success = restResult?.Success ?? false;
            }


            return result;
        }

        /// <summary>
        /// Fetches one item for the queue and returns it as a one-row table with the same column
        /// layout as GetQueueItems. Unlike GetQueueItems, a null reply or null Data still yields a
        /// table: its headers come from get_queue_info, it has no rows, and it carries the reply's
        /// Message and Success, or false when there is no reply.
        /// </summary>
        public Result<DataTable> GetTransactionItem(string queueName)
        {
            var result = new Result<DataTable>();
            var matrix = new DataTable();
            var restRequest = new RestRequest("queue_data/get_transaction_item", Method.GET);
            restRequest.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            restRequest.AddParameter("queueName", queueName, ParameterType.QueryString);
            if (_workContext.CurrentUser != null)
                restRequest.AddHeader("Authorization", "bearer " + _workContext.CurrentUser.Token);

            var restResult = Get<Result<QueueDataItemListModel>>(restRequest);
            if (restResult != null && restResult.Data != null)
            {
                string[] columns = restResult.Data.Column.Split(';');
                for (int i = 0; i < columns.Length; i++)
                {
                    matrix.Columns.Add(columns[i]);
                }
                matrix.Columns.Add("ID");
                matrix.Columns.Add("RowNumber");
                matrix.Columns.Add("Priority");
                matrix.Columns.Add("Status");

                // Row is split with the same ';' rule as Column, and both come from the same item,
                // so part i of Row fills header i of Column.
                string[] values = restResult.Data.Row.Split(';');
                DataRow rowDataTable = matrix.NewRow();
                for (int i = 0; i < values.Length; i++)
                {
                    rowDataTable[i] = values[i];
                }
                rowDataTable["ID"] = restResult.Data.Id;
                rowDataTable["RowNumber"] = restResult.Data.RowNumber;
                rowDataTable["Priority"] = restResult.Data.Priority;
                rowDataTable["Status"] = restResult.Data.Status.ToString();
                matrix.Rows.Add(rowDataTable);

                result.Data = matrix;
                result.Success = restResult.Success;
            }
            else
            {

                var restRequestQueue = new RestRequest("queue_data/get_queue_info", Method.GET);
                restRequestQueue.AddQueryParameter("api-version", Assets.DefaultApiVersion);
                restRequestQueue.AddParameter("name", queueName, ParameterType.QueryString);
                if (_workContext.CurrentUser != null)
                    restRequestQueue.AddHeader("Authorization", "bearer " + _workContext.CurrentUser.Token);
                var resultQueue = Get<Result<QueueDataListModel>>(restRequestQueue);
                string[] columns = resultQueue?.Data?.Column?.Split(';') ?? new string[0];
                for (int i = 0; i < columns.Length; i++)
                {
                    matrix.Columns.Add(columns[i]);
                }
                matrix.Columns.Add("ID");
                matrix.Columns.Add("RowNumber");
                matrix.Columns.Add("Priority");
                matrix.Columns.Add("Status");

                result.Data = matrix;
                result.Message = restResult?.Message;
                result.Success = restResult?.Success ?? false;

            }

            return result;
        }

        /// <summary>
        /// Posts the whole list as one JSON array. The reply is read as
        /// Result&lt;List&lt;QueueDataItemListModel&gt;&gt; but returned through the base Result
        /// type, so callers need a cast to reach the list.
        /// </summary>
        public Result CollectionAddQueueItems(List<QueueDataItemListModel> model)
        {
            var result = new Result();
            var restRequest = new RestRequest("queue_data/collection_add_queue_items", Method.POST);

            restRequest.AddQueryParameter("api-version", Assets.DefaultApiVersion);

            restRequest.AddJsonBody(model);

            if (_workContext.CurrentUser != null)
                restRequest.AddHeader("Authorization", "bearer " + _workContext.CurrentUser.Token);

            var restResult = Get<Result<List<QueueDataItemListModel>>>(restRequest);
            if (restResult != null)
            {
                result = restResult;
            }


            return result;
        }

        /// <summary>
        /// Sends every argument as a query parameter on a POST with no body, with processingRobotId
        /// turned into its string form. A Result&lt;int&gt; is built but returned as Result, and
        /// only Success is copied from a non-null reply.
        /// </summary>
        public Result SetTransactionStatus(string queueName, string queueNameRowNumber, string status, string errorMessage, int processingRobotId)
        {
            var result = new Result<int>();


            var restRequest = new RestRequest("queue_data/set_transaction_status", Method.POST);
            restRequest.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            restRequest.AddQueryParameter("queueName", queueName);
            restRequest.AddQueryParameter("queueNameRowNumber", queueNameRowNumber);
            restRequest.AddQueryParameter("status", status);
            restRequest.AddQueryParameter("errorMessage", errorMessage);
            restRequest.AddQueryParameter("processingRobotId", processingRobotId.ToString());
            if (_workContext.CurrentUser != null)
                restRequest.AddHeader("Authorization", "bearer " + _workContext.CurrentUser.Token);


            var restResult = Get<Result>(restRequest);
            if (restResult != null)
            {
                result.Success = restResult.Success;
            }
            else
            {
                result.Message = restResult?.Message;
                result.Success = restResult?.Success ?? false;
            }

            return result;
        }
    }
}
