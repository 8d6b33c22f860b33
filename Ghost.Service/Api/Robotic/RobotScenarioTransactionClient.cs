/*
 * Records and updates a robot's scenario transactions on the API. Each method posts a JSON body
 * with the api-version parameter and, for a logged-in user, a bearer token, then returns the
 * Result from the inherited Get helper. When that helper yields null, each method returns the
 * empty Result it made first. Create returns an int inside its Result. The counter methods build a
 * RobotScenarioTransactionManipulationModel from three ids, the same model type UpdateErrorStatus
 * receives ready-made.
 */
using Ghost.Core;
using Ghost.Core.Caching;
using Ghost.Core.Communication;
using Ghost.Core.Data;
using Ghost.Core.Logging;
using Ghost.Core.Types;
using Ghost.Model.Common;
using Ghost.Model.Robotic.RobotScenarioTransaction;
using RestSharp;
using RestSharp.Deserializers;
using System;

namespace Ghost.Service.Api.Robotic
{
    public class RobotScenarioTransactionClient : BaseRestClient, IRobotScenarioTransactionClient
    {
        private readonly IWorkContext _workContext;
        private readonly ILocalStorage<ClientConfigurationModel> _clientConfigurations;

        public RobotScenarioTransactionClient(ICacheManager cacheManager, IDeserializer serializer,
            ILogManager logManager, IWorkContext workContext, ILocalStorage<ClientConfigurationModel> clientConfigurations)
            : base(cacheManager, serializer, logManager, Assets.DefaultApiUrl)
        {
            _workContext = workContext;
            _clientConfigurations = clientConfigurations;

            // The first stored configuration with a non-empty address replaces the default URL;
            // otherwise the base class keeps Assets.DefaultApiUrl.
            var configuration = _clientConfigurations.FindOne(p => p.ApiAddress != "");
            if (configuration != null)
                BaseUrl = new Uri(configuration.ApiAddress);
        }

        /// <summary>
        /// Robotun bir tarihte büyük ihtimalle tekrarlamadan çalıştırdığı scenario'ları veri tabanına kaydeder.
        /// </summary>
        /// <param name="model"></param>
        public Result<int> Create(RobotScenarioTransactionCreateModel model)
        {
            var result = new Result<int>();
            // The reply's Result carries an int from the server alongside the usual success and
            // message fields.
            var request = new RestRequest("robotScenarioTransaction/create_robot_scenario_transaction", Method.POST);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);

            if (_workContext.CurrentUser != null)
                request.AddHeader("Authorization", string.Format("bearer {0}", _workContext.CurrentUser.Token));

            request.AddJsonBody(model);

            // A null reply leaves the empty Result<int> in place.
            var getResult = Get<Result<int>>(request);
            if (getResult != null)
                result = getResult;

            return result;
        }

        /// <summary>
        /// Robotun bir tarihte büyük ihtimalle tekrarlamadan çalıştırdığı scenario'ları günceller.
        /// </summary>
        /// <param name="model"></param>
        public Result Update(RobotScenarioTransactionUpdateModel model)
        {
            var result = new Result();
            // Posts the caller's update model as JSON to the update route.
            var request = new RestRequest("robotScenarioTransaction/update_robot_scenario_transaction", Method.POST);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);

            if (_workContext.CurrentUser != null)
                request.AddHeader("Authorization", string.Format("bearer {0}", _workContext.CurrentUser.Token));

            request.AddJsonBody(model);

            var getResult = Get<Result>(request);
            if (getResult != null)
                result = getResult;

            return result;
        }

        public Result UpdateErrorStatus(RobotScenarioTransactionManipulationModel model)
        {
            var result = new Result();
            // The caller's manipulation model is posted unchanged as the body.
            var request = new RestRequest("robotScenarioTransaction/update_error_status", Method.POST);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);

            if (_workContext.CurrentUser != null)
                request.AddHeader("Authorization", string.Format("bearer {0}", _workContext.CurrentUser.Token));

            request.AddJsonBody(model);

            var getResult = Get<Result>(request);
            if (getResult != null)
                result = getResult;

            return result;
        }

        public Result UpdateSuccessProcessCount(int robotId, int scenarioId, int transactionId)
        {
            var result = new Result();
            var request = new RestRequest("robotScenarioTransaction/update_success_process_count", Method.POST);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);

            if (_workContext.CurrentUser != null)
                request.AddHeader("Authorization", string.Format("bearer {0}", _workContext.CurrentUser.Token));

            // The three ids are packed into the body model; no other field of it is set.
            request.AddJsonBody(new RobotScenarioTransactionManipulationModel
            {
                RobotId = robotId,
                ScenarioId = scenarioId,
                TransactionId = transactionId
            });

            var getResult = Get<Result>(request);
            if (getResult != null)
                result = getResult;

            return result;
        }

        public Result<int> GetSuccessProcessCount(int robotId, int scenarioId, int transactionId)
        {
            var result = new Result<int>();
            // Although it reads a count, this is a POST carrying the same three-id body as
            // UpdateSuccessProcessCount.
            var request = new RestRequest("robotScenarioTransaction/get_success_process_count", Method.POST);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);

            if (_workContext.CurrentUser != null)
                request.AddHeader("Authorization", string.Format("bearer {0}", _workContext.CurrentUser.Token));

            request.AddJsonBody(new RobotScenarioTransactionManipulationModel
            {
                RobotId = robotId,
                ScenarioId = scenarioId,
                TransactionId = transactionId
            });

            // With a null reply the caller gets the empty Result<int> made at the start.
            var getResult = Get<Result<int>>(request);
            if (getResult != null)
                result = getResult;

            return result;
        }
    }
}
