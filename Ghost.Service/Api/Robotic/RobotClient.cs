/*
 * Wraps the robot routes of the API: the handshake, runtime and product key updates, action
 * logging, owner lookups and permission checks. Each method builds a RestSharp request with the
 * api-version query parameter, sends it through the inherited Get helper and returns a Result. A
 * null reply leaves a new, empty Result in place. Most calls authenticate as the logged-in user
 * from the work context. GetWindowsServiceRobotList instead obtains its token from the security
 * client using robot credentials. The server address comes from the first stored configuration
 * with a non-empty ApiAddress, read once in the constructor.
 */
using Ghost.Core;
using Ghost.Core.Caching;
using Ghost.Core.Communication;
using Ghost.Core.Data;
using Ghost.Core.Logging;
using Ghost.Core.Types;
using Ghost.Model.Common;
using Ghost.Model.Robotic;
using Ghost.Model.Robotic.Robot;
using RestSharp;
using RestSharp.Deserializers;
using System;
using System.Collections.Generic;

namespace Ghost.Service.Api.Robotic
{
    public class RobotClient : BaseRestClient, IRobotClient
    {
        private readonly IWorkContext _workContext;
        /// <summary>
        /// Used only by GetWindowsServiceRobotList, which authenticates with a robot's own
        /// credentials rather than the current user.
        /// </summary>
        private readonly ISecurityClient _securityClient;
        private readonly ILocalStorage<ClientConfigurationModel> _clientConfigurations;

        public RobotClient(ICacheManager cacheManager, IDeserializer serializer,
            ILogManager logManager, IWorkContext workContext, ILocalStorage<ClientConfigurationModel> clientConfigurations, ISecurityClient securityClient)
            : base(cacheManager, serializer, logManager, Assets.DefaultApiUrl)
        {
            _workContext = workContext;
            _clientConfigurations = clientConfigurations;
            _securityClient = securityClient;

            // A stored non-empty address overrides the default URL for every call this instance
            // makes.
            var configuration = _clientConfigurations.FindOne(p => p.ApiAddress != "");
            if (configuration != null)
                BaseUrl = new Uri(configuration.ApiAddress);
        }

        /// <summary>
        /// Create action for given action model. That model created as a {RobotActionCreateModel}
        /// </summary>
        /// <param name="model"></param>
        public Result AddAction(RobotActionCreateModel model)
        {
            var result = new Result();
            // Same route and model type as RobotActionClient.Create.
            var request = new RestRequest("robot/create_robot_action", Method.POST);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);

            // No Authorization header is added when nobody is logged in.
            if (_workContext.CurrentUser != null)
                request.AddHeader("Authorization", string.Format("bearer {0}", _workContext.CurrentUser.Token));

            request.AddJsonBody(model);

            var getResult = Get<Result>(request);
            if (getResult != null)
                result = getResult;

            return result;
        }

        /// <summary>
        /// Sent some informations to server and collect base informations to use in application. That model generated as a {HandshakeModel}.
        /// </summary>
        /// <param name="model"></param>
        public Result<RobotListModel> Handshake(HandshakeModel model)
        {
            var result = new Result<RobotListModel>();
            // The handshake model is posted as JSON, and the server's reply carries a
            // RobotListModel inside the Result.
            var request = new RestRequest("robot/handshake", Method.POST);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);

            if (_workContext.CurrentUser != null)
                request.AddHeader("Authorization", string.Format("bearer {0}", _workContext.CurrentUser.Token));

            request.AddJsonBody(model);

            // A null reply leaves the empty Result rather than returning null.
            var getResult = Get<Result<RobotListModel>>(request);
            if (getResult != null)
                result = getResult;

            return result;
        }

        public Result UpdateLastRuntime(HandshakeModel model)
        {
            var result = new Result();
            // Reuses HandshakeModel as the body; only the route differs from UpdateProductKey.
            var request = new RestRequest("robot/update_last_runtime", Method.POST);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);

            if (_workContext.CurrentUser != null)
                request.AddHeader("Authorization", string.Format("bearer {0}", _workContext.CurrentUser.Token));

            request.AddJsonBody(model);

            var getResult = Get<Result>(request);
            if (getResult != null)
                result = getResult;

            return result;
        }

        public Result UpdateProductKey(HandshakeModel model)
        {
            var result = new Result();
            // Same body type as Handshake, posted to the product key route.
            var request = new RestRequest("robot/update_product_key", Method.POST);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);

            if (_workContext.CurrentUser != null)
                request.AddHeader("Authorization", string.Format("bearer {0}", _workContext.CurrentUser.Token));

            request.AddJsonBody(model);

            var getResult = Get<Result>(request);
            if (getResult != null)
                result = getResult;

            return result;
        }

        public Result<RobotOwnerModel> GetOwnerList(int robotId)
        {
            var result = new Result<RobotOwnerModel>();
            // The robot id is a path segment, so robotId 7 requests robot/get_owner_list/7.
            var request = new RestRequest(string.Format("robot/get_owner_list/{0}", robotId), Method.GET);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);

            if (_workContext.CurrentUser != null)
                request.AddHeader("Authorization", string.Format("bearer {0}", _workContext.CurrentUser.Token));

            var getResult = Get<Result<RobotOwnerModel>>(request);
            if (getResult != null)
                result = getResult;

            return result;
        }

        public Result<bool> CheckTagsByGivenRobotIds(int robotId, int gonnaComminucateRobotId)
        {
            var result = new Result<bool>();
            // Both ids are path segments in parameter order: robotId 5 and gonnaComminucateRobotId
            // 9 give robot/check_tags_by_given_robot_ids/5/9.
            var request = new RestRequest(string.Format("robot/check_tags_by_given_robot_ids/{0}/{1}", robotId, gonnaComminucateRobotId), Method.GET);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);

            if (_workContext.CurrentUser != null)
                request.AddHeader("Authorization", string.Format("bearer {0}", _workContext.CurrentUser.Token));

            var getResult = Get<Result<bool>>(request);
            if (getResult != null)
                result = getResult;

            return result;
        }

        public Result<bool> CheckOwnersByGivenRobotIds(int robotId, int gonnaComminucateRobotId)
        {
            var result = new Result<bool>();
            // Same two-segment path layout as the tag check, on the owners route.
            var request = new RestRequest(string.Format("robot/check_owners_by_given_robot_ids/{0}/{1}", robotId, gonnaComminucateRobotId), Method.GET);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);

            if (_workContext.CurrentUser != null)
                request.AddHeader("Authorization", string.Format("bearer {0}", _workContext.CurrentUser.Token));

            var getResult = Get<Result<bool>>(request);
            if (getResult != null)
                result = getResult;

            return result;
        }

        public Result<bool> CheckTagsByGivenUserAndRobotId(int userId, int gonnaComminucateRobotId)
        {
            var result = new Result<bool>();
            // Here the first path segment is a user id rather than a robot id.
            var request = new RestRequest(string.Format("robot/check_tags_by_given_user_and_robot_id/{0}/{1}", userId, gonnaComminucateRobotId), Method.GET);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);

            if (_workContext.CurrentUser != null)
                request.AddHeader("Authorization", string.Format("bearer {0}", _workContext.CurrentUser.Token));

            var getResult = Get<Result<bool>>(request);
            if (getResult != null)
                result = getResult;

            return result;
        }

        public Result<bool> CheckOwnersByGivenUserAndRobotId(int userId, int gonnaComminucateRobotId)
        {
            var result = new Result<bool>();
            // User id first, robot id second, as in CheckTagsByGivenUserAndRobotId.
            var request = new RestRequest(string.Format("robot/check_owners_by_given_user_and_robot_id/{0}/{1}", userId, gonnaComminucateRobotId), Method.GET);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);

            if (_workContext.CurrentUser != null)
                request.AddHeader("Authorization", string.Format("bearer {0}", _workContext.CurrentUser.Token));

            var getResult = Get<Result<bool>>(request);
            if (getResult != null)
                result = getResult;

            return result;
        }

        public Result<List<RobotActionListModel>> GetRobotActionListModel(RobotActionsLogModel model)
        {
            var result = new Result<List<RobotActionListModel>>();
            var request = new RestRequest("robot/get_robot_action_list", Method.POST);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);

            // The body is added before the header here; RestSharp sends both regardless of the
            // order they were added.
            request.AddJsonBody(model);

            if (_workContext.CurrentUser != null)
                request.AddHeader("Authorization", string.Format("bearer {0}", _workContext.CurrentUser.Token));

            var getResult = Get<Result<List<RobotActionListModel>>>(request);
            if (getResult != null)
                result = getResult;

            return result;
        }

        public Result<List<WindowsServiceRobotModel>> GetWindowsServiceRobotList(string machineName, string robotName, string robotPass)
        {
            var result = new Result<List<WindowsServiceRobotModel>>();
            // This call ignores the work context's user and uses robot credentials instead.
            var request = new RestRequest("robot/get_windows_service_robot", Method.GET);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            // On a GET request, RestSharp places AddParameter values in the query string, so
            // machineName travels beside api-version.
            request.AddParameter("machineName", machineName);
            
            // A token is requested on every call, one extra round trip before the robot list
            // request; if it is refused, the list request goes out without Authorization.
            var responseToken = _securityClient.GetToken(robotName, robotPass);
            // The robot token is attached whenever it was granted.
            if (responseToken.Success)
                request.AddHeader("Authorization", string.Format("bearer {0}", responseToken.Data));

            // As elsewhere, a null reply leaves the empty Result in place.
            var getResult = Get<Result<List<WindowsServiceRobotModel>>>(request);
            if (getResult != null)
                result = getResult;

            return result;
        }
    }
}
