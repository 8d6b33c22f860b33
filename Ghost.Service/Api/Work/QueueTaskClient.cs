/*
 * Manages queue tasks at the stored API address: it creates a task for a robot, updates a task's
 * status, deletes a task by id and reads the task for a robot. Each request carries the
 * api-version query value, and none of these methods adds an Authorization header. Get reshapes
 * the one returned task into a two-column Key/Value table, holding Id, RobotId and Status first
 * and then one row for each pair packed into the task's Message.
 */
using Ghost.Core;
using Ghost.Core.Assets;
using Ghost.Core.Caching;
using Ghost.Core.Communication;
using Ghost.Core.Data;
using Ghost.Core.Enums;
using Ghost.Core.Logging;
using Ghost.Core.Types;
using Ghost.Model.Common;
using Ghost.Model.Work;
using RestSharp;
using RestSharp.Deserializers;
using System;
using System.Data;
namespace Ghost.Service.Api.Work
{
    public class QueueTaskClient : BaseRestClient, IQueueTaskClient
    {
        private readonly ILocalStorage<ClientConfigurationModel> _clientConfigurations;
        /// <summary>
        /// Resolves BaseUrl the same way as QueueDataClient: the first stored configuration with a
        /// non-empty ApiAddress is used, otherwise whatever the base constructor set is kept.
        /// </summary>
        public QueueTaskClient(ICacheManager cacheManager, IDeserializer serializer, ILogManager logManager, ILocalStorage<ClientConfigurationModel> clientConfigurations) : base(cacheManager, serializer, logManager, Assets.DefaultApiUrl)
        {

            _clientConfigurations = clientConfigurations;
            var clientConfiguration = _clientConfigurations.FindOne(p => p.ApiAddress != "");
            if (clientConfiguration != null)
                BaseUrl = new Uri(clientConfiguration.ApiAddress);
        }
        /// <summary>
        /// name, message and robotId are added as GetOrPost parameters, which RestSharp places in a
        /// form-encoded body for a POST that has no JSON body.
        /// </summary>
        public Result Create(string name, string message, int robotId)
        {
            var result = new Result();

            var restRequest = new RestRequest("queue_task/create_queue_task", Method.POST);
            restRequest.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            restRequest.AddParameter("name", name, ParameterType.GetOrPost);
            restRequest.AddParameter("message", message, ParameterType.GetOrPost);
            restRequest.AddParameter("robotId", robotId, ParameterType.GetOrPost);

            BuildUri(restRequest);

            var restResult = Get<Result>(restRequest);
            if (restResult != null)
            {
                result = restResult;
            }

            return result;
        }

        /// <summary>
        /// The int is cast to QueueTaskStatus without a range check. C# accepts any int in that
        /// cast, so a value with no matching member still reaches the JSON body.
        /// </summary>
        public Result Update(int taskId, int status)
        {
            var result = new Result();
            var model = new QueueTaskUpdateModel
            {
                Id = taskId,
                Status = (QueueTaskStatus)status
            };
            var restRequest = new RestRequest("queue_task/update_queue_task", Method.POST);
            restRequest.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            restRequest.AddJsonBody(model);
            var restResult = Get<Result>(restRequest);
            if (restResult != null)
            {
                result = restResult;
            }

            return result;
        }

        public Result Delete(int id)
        {
            var result = new Result();

            var restRequest = new RestRequest("queue_task/delete_queue_task", Method.POST);
            restRequest.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            // The id alone forms the JSON body; for example, 42 is posted as the number 42, not as
            // an object.
            restRequest.AddJsonBody(id);


            var restResult = Get<Result>(restRequest);
            if (restResult != null)
            {
                result = restResult;
            }

            return result;
        }

        /// <summary>
        /// Returns a table whose rows are key/value pairs, not one row per task. A null reply or
        /// null Data returns no table, only Message and Success, which is false when there is no
        /// reply.
        /// </summary>
        public Result<DataTable> Get(int robotId)
        {
            var result = new Result<DataTable>();

            var restRequest = new RestRequest("queue_task/get_queue_task", Method.GET);
            restRequest.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            restRequest.AddParameter("robotId", robotId, ParameterType.QueryString);



            var restResult = Get<Result<QueueTaskModel>>(restRequest);
            if (restResult != null && restResult.Data != null)
            {

                var matrix = new DataTable();
                matrix.Columns.Add("Key");
                matrix.Columns.Add("Value");
                // These fixed rows come first, so Id, RobotId and Status always fill rows 0 to 2,
                // and the Message pairs follow in their original order.
                matrix.Rows.Add("Id", restResult.Data.Id);
                matrix.Rows.Add("RobotId", restResult.Data.RobotId);
                matrix.Rows.Add("Status", restResult.Data.Status);
                // Message is expected as "key:value;key:value"; "a:1;b:2" adds rows (a,1) and
                // (b,2). An empty or missing Message and empty parts add no row; a part without
                // ':' raises an exception, and any text after a second ':' is dropped.
                var keyvalues = (restResult.Data.Message ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var item in keyvalues)
                {
                    matrix.Rows.Add(item.Split(':')[0], item.Split(':')[1]);
                }
                result.Data = matrix;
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
