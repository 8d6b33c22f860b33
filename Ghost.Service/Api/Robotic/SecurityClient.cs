/*
 * Obtains and checks API tokens. The constructor uses the first stored client configuration with a
 * non-empty ApiAddress as the base URL, else the default API URL. Neither call sends an
 * Authorization header. GetToken trades a user name and password for a token, and IsTokenValid
 * asks the server to resolve a token into a CustomIdentity.
 */
using Ghost.Core;
using Ghost.Core.Assets;
using Ghost.Core.Caching;
using Ghost.Core.Communication;
using Ghost.Core.Data;
using Ghost.Core.Logging;
using Ghost.Core.Security;
using Ghost.Core.Types;
using Ghost.Model.Common;
using Ghost.Model.Security;
using RestSharp;
using RestSharp.Deserializers;
using System;

namespace Ghost.Service.Api.Robotic
{
    public class SecurityClient : BaseRestClient, ISecurityClient
    {
        private readonly ILocalStorage<ClientConfigurationModel> _clientConfigurations;
        private readonly ITenantManager _tenantManager;

        public SecurityClient(ICacheManager cacheManager, IDeserializer serializer, ILogManager logManager, ILocalStorage<ClientConfigurationModel> clientConfigurations, ITenantManager tenantManager) : base(cacheManager, serializer, logManager, Assets.DefaultApiUrl)
        {
            _clientConfigurations = clientConfigurations;
            _tenantManager = tenantManager;
            var clientConfiguration = _clientConfigurations.FindOne(p => p.ApiAddress != "");
            if (clientConfiguration != null)
                BaseUrl = new Uri(clientConfiguration.ApiAddress);
        }

        public Result<string> GetToken(string username, string password)
        {
            var result = new Result<string>();
            var request = new RestRequest("security/get_token", Method.POST);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            // The tenant name is read from the tenant manager on each call and sent in the query
            // string, while the credentials go in the JSON body below.
            request.AddQueryParameter("tenantName", _tenantManager.GetTenantName());

            var model = new ApiLoginModel
            {
                UserName = username,
                Password = password
            };
            request.AddJsonBody(model);
            var responseResultDto = Get<Result<string>>(request);

            if (responseResultDto != null) result = responseResultDto;
            return result;
        }

        public Result<CustomIdentity> IsTokenValid(string token)
        {
            var result = new Result<CustomIdentity>();
            var request = new RestRequest("security/is_token_valid", Method.POST);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            // The token travels as a query parameter named Token on this POST, not as a header or
            // body.
            request.AddQueryParameter("Token", token);
            var responseResultDto = Get<Result<CustomIdentity>>(request);

            // A null response leaves the empty Result<CustomIdentity> created above.
            if (responseResultDto != null) result = responseResultDto;
            return result;
        }
    }
}
