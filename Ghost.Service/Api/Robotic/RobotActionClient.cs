/*
 * Sends robot action records to the API. The constructor takes the server address from the first
 * stored configuration with a non-empty ApiAddress, falling back to the default URL given to the
 * base class. Create posts the model as JSON with the api-version parameter and, for a logged-in
 * user, a bearer token.
 */
using Ghost.Core;
using Ghost.Core.Caching;
using Ghost.Core.Communication;
using Ghost.Core.Data;
using Ghost.Core.Logging;
using Ghost.Core.Types;
using Ghost.Model.Common;
using Ghost.Model.Robotic.Robot;
using RestSharp;
using RestSharp.Deserializers;
using System;

namespace Ghost.Service.Api.Robotic
{
    public class RobotActionClient : BaseRestClient, IRobotActionClient
    {
        private readonly IWorkContext _workContext;
        private readonly ILocalStorage<ClientConfigurationModel> _clientConfigurations;

        public RobotActionClient(ICacheManager cacheManager, IDeserializer serializer,
            ILogManager logManager, IWorkContext workContext, ILocalStorage<ClientConfigurationModel> clientConfigurations)
            : base(cacheManager, serializer, logManager, Assets.DefaultApiUrl)
        {
            _workContext = workContext;
            _clientConfigurations = clientConfigurations;

            var configuration = _clientConfigurations.FindOne(p => p.ApiAddress != "");
            if (configuration != null)
                BaseUrl = new Uri(configuration.ApiAddress);
        }

        /// <summary>
        /// Create action for given action model. That model created as a {RobotActionCreateModel}
        /// </summary>
        /// <param name="model"></param>
        public Result Create(RobotActionCreateModel model)
        {
            var result = new Result();
            // RobotClient.AddAction posts to this same route with the same model type.
            var request = new RestRequest("robot/create_robot_action", Method.POST);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);

            if (_workContext.CurrentUser != null)
                request.AddHeader("Authorization", string.Format("bearer {0}", _workContext.CurrentUser.Token));

            request.AddJsonBody(model);

            // A null reply from Get leaves the empty Result, so callers always get an object back.
            var getResult = Get<Result>(request);
            if (getResult != null)
                result = getResult;

            return result;
        }
    }
}
