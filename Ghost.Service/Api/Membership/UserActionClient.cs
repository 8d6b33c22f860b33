/*
 * Sends user action records and run-counter checks to the API on behalf of the signed-in user. The
 * constructor takes the first stored client configuration whose ApiAddress is not empty and uses
 * it as the base URL; otherwise the default API URL passed to the base class stays in place. Each
 * request adds a bearer Authorization header only when the work context has a current user, and
 * goes out without one otherwise.
 */
using Ghost.Core;
using Ghost.Core.Assets;
using Ghost.Core.Caching;
using Ghost.Core.Communication;
using Ghost.Core.Data;
using Ghost.Core.Logging;
using Ghost.Core.Types;
using Ghost.Model.Common;
using Ghost.Model.Membership;
using Ghost.Model.Security;
using RestSharp;
using RestSharp.Deserializers;
using System;
using System.Net;
using System.Threading.Tasks;

namespace Ghost.Service.Api.Membership
{
    public class UserActionClient : BaseRestClient, IUserActionClient
    {
        private readonly IWorkContext _workContext;
        private readonly ILocalStorage<ClientConfigurationModel> _clientConfigurations;

        public UserActionClient(ICacheManager cacheManager, IDeserializer serializer, ILogManager logManager, IWorkContext workContext, ILocalStorage<ClientConfigurationModel> clientConfigurations) : base(cacheManager, serializer, logManager, Assets.DefaultApiUrl)
        {
            _workContext = workContext;
            _clientConfigurations = clientConfigurations;

            var clientConfiguration = _clientConfigurations.FindOne(p => p.ApiAddress != "");
            if (clientConfiguration != null)
            BaseUrl = new Uri(clientConfiguration.ApiAddress);
        }
        /// <summary>
        /// The method is marked async but awaits nothing, so it runs synchronously on the caller's
        /// thread and hands back an already-completed task.
        /// </summary>
        public async Task<Result> Create(UserActionCreateModel model)
        {
            var result = new Result();
            var request = new RestRequest("user_action/create_user_action", Method.POST);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            if (_workContext.CurrentUser != null) request.AddHeader("Authorization", "bearer " + _workContext.CurrentUser.Token);
            request.AddJsonBody(model);
            var responseResultDto = Get<Result>(request);

            if (responseResultDto != null) result = responseResultDto;
            return result;
        }
        /// <summary>
        /// A POST with no body; only the api-version query parameter and the optional Authorization
        /// header accompany the call.
        /// </summary>
        public async Task<Result> ControlRunTresholdCounter()
        {
            var result = new Result();
            var request = new RestRequest("user_action/control_run_counter", Method.POST);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            if (_workContext.CurrentUser != null) request.AddHeader("Authorization", "bearer " + _workContext.CurrentUser.Token);
            var responseResultDto = Get<Result>(request);

            if (responseResultDto != null) result = responseResultDto;
            return result;
        }
    }
}
