/*
 * Calls the server's definition endpoints over REST. The constructor picks the base URL. Each call
 * builds a request with the api-version and robotId query parameters, adds a bearer token when a
 * user is signed in, and sends it through the base client's Get. GetDefinitionByName decrypts
 * flagged values with the injected cryptography service before returning them. UpdateDefinition
 * posts a JSON body and reports back the server's outcome.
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
using RestSharp;
using RestSharp.Deserializers;
using System;

namespace Ghost.Service.Api.Common
{
    /// <summary>
    /// Client for stored settings (definitions); values flagged IsEncrypted are decrypted before
    /// being returned.
    /// </summary>
    public class DefinitionClient : BaseRestClient, IDefinitionClient
    {
        private readonly IWorkContext _workContext;
        private readonly ILocalStorage<ClientConfigurationModel> _clientConfigurations;
        private readonly ICryptography _cryptography;
        public DefinitionClient(ICacheManager cacheManager, IDeserializer serializer, ILogManager logManager, IWorkContext workContext, ILocalStorage<ClientConfigurationModel> clientConfigurations, ICryptography cryptography) : base(cacheManager, serializer, logManager, Assets.DefaultApiUrl)
        {
            _workContext = workContext;
            _clientConfigurations = clientConfigurations;
            _cryptography = cryptography;
            // If no stored configuration has a non-empty ApiAddress, the default URL passed to the
            // base constructor stays in use; a malformed stored address makes the Uri constructor
            // throw here.
            var clientConfiguration = _clientConfigurations.FindOne(p => p.ApiAddress != "");
            if (clientConfiguration != null)
                BaseUrl = new Uri(clientConfiguration.ApiAddress);
        }

        public Result<DefinitionClientModel> GetDefinitionByName(string name, int robotId = 0)
        {
            var result = new Result<DefinitionClientModel>();
            // Only definitionResult is returned, and result just holds the server reply, so the
            // server's own Message is never passed on.
            var definitionResult = new Result<DefinitionClientModel>();
            var restRequest = new RestRequest("definition/get_definition_by_name", Method.GET);
            restRequest.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            restRequest.AddQueryParameter("name", name);
            // robotId defaults to 0 and is always sent.
            restRequest.AddQueryParameter("robotId", robotId.ToString());
            if (_workContext.CurrentUser != null)
                restRequest.AddHeader("Authorization", "bearer " + _workContext.CurrentUser.Token);


            // A null reply leaves definitionResult's Success unset and its Data null.
            var restResult = Get<Result<DefinitionClientModel>>(restRequest);
            if (restResult != null)
            {
                result = restResult;
                // Success is the server's own, so a definition it did not find is a failure.
                definitionResult.Success = restResult.Success;
            }

            if (result.Data != null && result.Data.IsEncrypted)
            {
                // Decrypt's output is written back into the same Data object, so the returned Data
                // carries the plain text rather than the stored cipher text.
                result.Data.Value = _cryptography.Decrypt(result.Data.Value);
                // Message reads "Encrypted" when the value was decrypted here, and "Decrypted" for
                // values that were plain or missing.
                definitionResult.Message = "Encrypted";
            }
            else
                definitionResult.Message = "Decrypted";
            definitionResult.Data = result.Data;
            return definitionResult;
        }

        public Result UpdateDefinition(DefinitionUpdateModel model, int robotId = 0)
        {
            var result = new Result();
            var restRequest = new RestRequest("definition/update_definition", Method.POST);
            restRequest.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            restRequest.AddQueryParameter("robotId", robotId.ToString());
            if (_workContext.CurrentUser != null)
                restRequest.AddHeader("Authorization", "bearer " + _workContext.CurrentUser.Token);

            restRequest.AddJsonBody(model);


            // The POST goes through the base client's Get, which sends it with the verb set on
            // restRequest.
            var restResult = Get<Result>(restRequest);
            if (restResult != null)
            {
                // Only Message and Success are copied; with a null reply a new Result comes back
                // with neither set.
                result.Message = restResult.Message;
                result.Success = restResult.Success;
            }

            return result;
        }
    }

    public interface IDefinitionClient
    {
        Result<DefinitionClientModel> GetDefinitionByName(string name, int robotId = 0);
        Result UpdateDefinition(DefinitionUpdateModel model, int robotId = 0);
    }
}
