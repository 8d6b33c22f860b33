/*
 * Sends notification requests to the REST API and returns the server's Result objects. Each method
 * builds a RestSharp request with the api-version query parameter, adds a bearer token when a user
 * is signed in, and passes the request to the base class's Get helper. When the helper gives null,
 * the caller gets a newly constructed Result, never null. The base address is chosen once, in the
 * constructor.
 */
using Ghost.Core;
using Ghost.Core.Caching;
using Ghost.Core.Communication;
using Ghost.Core.Data;
using Ghost.Core.Enums;
using Ghost.Core.Logging;
using Ghost.Core.Types;
using Ghost.Model.Common;
using Ghost.Model.Common.Notification;
using RestSharp.Deserializers;
using System;
using System.Collections.Generic;

namespace Ghost.Service.Api.Message
{
    public class NotificationClient : BaseRestClient, INotificationClient
    {
        private readonly IWorkContext _workContext;
        private readonly ILocalStorage<ClientConfigurationModel> _clientConfigurations;
        public NotificationClient(ICacheManager cacheManager, IDeserializer serializer, ILogManager logManager, IWorkContext workContext,
            ILocalStorage<ClientConfigurationModel> clientConfigurations) : base(cacheManager, serializer, logManager, Assets.DefaultApiUrl)
        {
            _workContext = workContext;
            _clientConfigurations = clientConfigurations;

            // A stored configuration whose ApiAddress differs from the empty string overrides the
            // Assets.DefaultApiUrl handed to the base constructor; with no such configuration,
            // that default stays.
            var clientConfiguration = _clientConfigurations.FindOne(p => p.ApiAddress != "");
            if (clientConfiguration != null)
                BaseUrl = new Uri(clientConfiguration.ApiAddress);
        }

        public Result CreateNotification(NotificationCreateUpdateModel model)
        {
            Result result = new Result();

            var request = new RestSharp.RestRequest("notification/create_notification", RestSharp.Method.POST);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);

            // The token is read from the work context on every call, so signing in after
            // construction still takes effect; with no current user the request has no
            // Authorization header.
            if (_workContext.CurrentUser != null)
                request.AddHeader("Authorization", "bearer " + _workContext.CurrentUser.Token);

            // The model is serialized as the JSON body of the POST.
            request.AddJsonBody(model);
            var response = Get<Result>(request);
            if (response != null)
                result = response;

            return result;
        }

        /// <summary>
        /// Asks for the user's notifications in the given status; no reply gives an empty Result.
        /// </summary>
        public Result<List<NotificationListModel>> GetUserNotifications(int userID, NotificationStatusType status)
        {
            var result = new Result<List<NotificationListModel>>();

            var request = new RestSharp.RestRequest("notification/get_user_notifications", RestSharp.Method.GET);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            request.AddQueryParameter("userID", userID.ToString());
            // The enum goes out by its member name through ToString, so renaming a
            // NotificationStatusType member changes what the server receives.
            request.AddQueryParameter("status", status.ToString());

            if (_workContext.CurrentUser != null)
                request.AddHeader("Authorization", "bearer " + _workContext.CurrentUser.Token);

            var response = Get<Result<List<NotificationListModel>>>(request);
            if (response != null)
                result = response;

            return result;
        }
    }
}
