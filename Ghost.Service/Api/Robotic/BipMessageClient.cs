/*
 * Talks to two kinds of endpoint: the Bip messaging endpoints, which take HTTP Basic credentials
 * on each call to send a message or upload a file, and the application's own API, which lists
 * messages for a phone number with the user's bearer token. BaseUrl is one shared, mutable field
 * on the instance, and each method points it at its own service before sending. The address a call
 * uses can therefore depend on the previous call when no override applies.
 */
using Ghost.Core;
using Ghost.Core.Caching;
using Ghost.Core.Communication;
using Ghost.Core.Data;
using Ghost.Core.Logging;
using Ghost.Core.Types;
using Ghost.Model.Common;
using Ghost.Model.Common.Message;
using Ghost.Model.Common.Message.Bip;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Deserializers;
using System;
using System.Collections.Generic;
using System.Text;

namespace Ghost.Service.Api.Robotic
{
    public class BipMessageClient : BaseRestClient, IBipMessageClient
    {
        private readonly IWorkContext _workContext;
        private readonly ILocalStorage<ClientConfigurationModel> _clientConfigurations;
        public BipMessageClient(ICacheManager cacheManager, IDeserializer serializer, ILogManager logManager, IWorkContext workContext,
            ILocalStorage<ClientConfigurationModel> clientConfigurations) : base(cacheManager, serializer, logManager, Assets.BipSendMessageUrl)
        {
            _workContext = workContext;
            _clientConfigurations = clientConfigurations;

            var clientConfiguration = _clientConfigurations.FindOne(p => p.ApiAddress != "");
            if (clientConfiguration != null)
                BaseUrl = new Uri(clientConfiguration.ApiAddress);
        }

        public Result SendMessage(BipSendMessageModel model, string username, string password)
        {
            Result<BipSendMessageResponseModel> result = new Result<BipSendMessageResponseModel>();

            // Reset on every call because UploadFile and the message listing move BaseUrl
            // elsewhere; the request has no resource, so it posts to this address itself.
            BaseUrl = new Uri(Assets.BipSendMessageUrl);
            var request = new RestRequest(Method.POST);
            request.AddHeader("Content-Type", "application/json");

            // Basic credentials are the Latin-1 bytes of username:password in Base64, so ab and cd
            // give YWI6Y2Q=; characters outside Latin-1 are encoded as question marks.
            var plainTextBytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(username + ":" + password);
            var authorizationValue = Convert.ToBase64String(plainTextBytes);
            request.AddHeader("Authorization", "Basic " + authorizationValue);

            var jsonString = JsonConvert.SerializeObject(model);
            // For a RequestBody parameter RestSharp uses the name as the body's content type, so
            // the JSON string goes out as the raw body.
            request.AddParameter("application/json", jsonString, ParameterType.RequestBody);
            var response = GetContent<BipSendMessageResponseModel>(request);

            // Any non-null parsed reply counts as success, whatever the service reports inside it;
            // both messages are user-facing Turkish text.
            if (response != null)
            {
                result.Data = response;
                result.Success = true;
                result.Message = "Mesaj Başarıyla Gönderildi.";
            }
            else
            {
                result.Success = false;
                result.Message = "Mesaj Gönderilirken Hata Alındı";
            }

            return result;
        }

        public Result<BipUploadFileResponseModel> UploadFile(BipUploadFileRequestModel model, string username, string password)
        {
            Result<BipUploadFileResponseModel> result = new Result<BipUploadFileResponseModel>();

            BaseUrl = new Uri(Assets.BipFtsUploadFileUrl);
            var request = new RestRequest(Method.POST);

            var plainTextBytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(username + ":" + password);
            var authorizationValue = Convert.ToBase64String(plainTextBytes);
            request.AddHeader("Authorization", "Basic " + authorizationValue);

            var jsonString = JsonConvert.SerializeObject(model.Data);
            // The POST is multipart: the metadata travels as JSON in the form field data, and the
            // file is read from the local FilePath into the part named file.
            request.AddParameter("data", jsonString);
            request.AddFile("file", model.FilePath);

            var response = GetContent<BipUploadFileResponseModel>(request);

            // With no reply, Success and Message keep whatever a new Result sets, and no failure
            // text is added, unlike SendMessage.
            if (response != null)
            {
                result.Data = response;
                result.Success = true;
            }

            return result;
        }

        public Result<List<MessageListModel>> GetGetMessagesByPhoneNumber(string phoneNumber, string serviceID, string orderColumn, bool orderBy)
        {
            Result<List<MessageListModel>> result = new Result<List<MessageListModel>>();

            // Unlike the other routes, the API version is part of the path, prefixed with v,
            // rather than an api-version query value.
            var request = new RestSharp.RestRequest("v" + Assets.DefaultApiVersion + "/message/get_messages_by_phonenumber", RestSharp.Method.GET);

            // Points BaseUrl back at the stored API address, undoing the URLs set by the two calls
            // above; with no stored address, the URL left by the previous call stays.
            var clientConfiguration = _clientConfigurations.FindOne(p => p.ApiAddress != "");
            if (clientConfiguration != null)
                BaseUrl = new Uri(clientConfiguration.ApiAddress);

            request.AddParameter("phoneNumber", phoneNumber);
            request.AddParameter("serviceID", serviceID);
            request.AddParameter("orderColumn", orderColumn);
            request.AddParameter("orderBy", orderBy);

            if (_workContext.CurrentUser != null)
                request.AddHeader("Authorization", "bearer " + _workContext.CurrentUser.Token);

            var response = Get<Result<List<MessageListModel>>>(request);
            if (response != null)
                result = response;
            else
                result.Message = "Api'ye bağlantıda bir problem yaşandı.Lütfen api bağlantı bilgilerini kontrol ediniz!";

            return result;
        }
    }
}
