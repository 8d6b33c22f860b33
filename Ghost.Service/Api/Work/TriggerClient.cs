/*
 * Reads and updates job triggers through the API. The constructor takes the first stored client
 * configuration with a non-empty ApiAddress as the base URL, else it keeps the default API URL.
 * Each call adds a bearer Authorization header when the work context has a current user. Update
 * posts a model as JSON, while Get and GetNext fetch a single trigger by trigger id or by robot
 * id.
 */
using Ghost.Core;
using Ghost.Core.Assets;
using Ghost.Core.Caching;
using Ghost.Core.Communication;
using Ghost.Core.Data;
using Ghost.Core.Logging;
using Ghost.Core.Serializers;
using Ghost.Core.Types;
using Ghost.Model.Common;
using Ghost.Model.Job;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Deserializers;
using System;

namespace Ghost.Service.Api.Work
{
    public class TriggerClient : BaseRestClient, ITriggerClient
    {
        private readonly IWorkContext _workContext;
        private readonly ILocalStorage<ClientConfigurationModel> _clientConfigurations;

        public TriggerClient(ICacheManager cacheManager, IDeserializer serializer, ILogManager logManager, IWorkContext workContext, ILocalStorage<ClientConfigurationModel> clientConfigurations) : base(cacheManager, serializer, logManager, Assets.DefaultApiUrl)
        {
            _workContext = workContext;
            _clientConfigurations = clientConfigurations;

            var clientConfiguration = _clientConfigurations.FindOne(p => p.ApiAddress != "");
            if (clientConfiguration != null)
                BaseUrl = new Uri(clientConfiguration.ApiAddress);
        }

        public Result Update(TriggerRobotUpdateModel model)
        {
            var result = new Result();

            var request = new RestRequest("trigger/update_trigger", Method.POST);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            // This serializer drops properties whose value is null, so unset fields of the model
            // are left out of the JSON instead of being sent as null. It is assigned before
            // AddJsonBody so that the body is written with it.
            request.JsonSerializer = new Ghost.Core.Serializers.JsonSerializer(NullValueHandling.Ignore);
            request.AddJsonBody(model);
            if (_workContext.CurrentUser != null) request.AddHeader("Authorization", "bearer " + _workContext.CurrentUser.Token);
            var responseResultDto = Get<Result>(request);

            if (responseResultDto != null) result = responseResultDto;
            return result;
        }

        /// <summary>
        /// Unlike the other methods in these clients, the response of Get&lt;T&gt; is returned as
        /// is, so a null response reaches the caller as null.
        /// </summary>
        public Result<TriggerUpdateModel> Get(int triggerId)
        {
            var request = new RestRequest("trigger/get_trigger", Method.GET);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            request.AddParameter("triggerId", triggerId, ParameterType.QueryString);
            if (_workContext.CurrentUser != null) request.AddHeader("Authorization", "bearer " + _workContext.CurrentUser.Token);
            return Get<Result<TriggerUpdateModel>>(request);
        }

        /// <summary>
        /// Same request shape as Get, keyed by robotId and aimed at get_next_trigger; it too can
        /// return null.
        /// </summary>
        public Result<TriggerUpdateModel> GetNext(int robotId)
        {
            var request = new RestRequest("trigger/get_next_trigger", Method.GET);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            request.AddParameter("robotId", robotId, ParameterType.QueryString);
            if (_workContext.CurrentUser != null) request.AddHeader("Authorization", "bearer " + _workContext.CurrentUser.Token);
            return Get<Result<TriggerUpdateModel>>(request);
        }
    }
}
