/*
 * Uploads image files to the utility API's object-detection endpoint as one multipart request and
 * returns the server's detections as a list of YoloItemListModel. The request carries the
 * api-version query value and, when a user is signed in, a bearer token. It is passed to Get<T>,
 * and an empty Result is returned when Get<T> yields null.
 */
using Ghost.Core;
using Ghost.Core.Assets;
using Ghost.Core.Caching;
using Ghost.Core.Communication;
using Ghost.Core.Data;
using Ghost.Core.Logging;
using Ghost.Core.Types;
using Ghost.Model.Cognitive;
using Ghost.Model.Common;
using RestSharp;
using RestSharp.Deserializers;
using System;
using System.Collections.Generic;

namespace Ghost.Service.Api.Common
{
    public class CognitiveClient : BaseRestClient, ICognitiveClient
    {
        private readonly IWorkContext _workContext;
        /// <summary>
        /// The base receives DefaultApiUrl, but BaseUrl is then set to UtilityApiUrl, so requests
        /// go to the utility API.
        /// </summary>
        public CognitiveClient(ICacheManager cacheManager, IDeserializer serializer, ILogManager logManager, IWorkContext workContext, ILocalStorage<ClientConfigurationModel> clientConfigurations) : base(cacheManager, serializer, logManager, Assets.DefaultApiUrl)
        {
            _workContext = workContext;
            BaseUrl = new Uri(Assets.UtilityApiUrl);
        }
        public Result<List<YoloItemListModel>> ObjectDetection(List<string> fileNames)
        {
            var result = new Result<List<YoloItemListModel>>();

            var restRequest = new RestRequest("cognitive/object_detection", Method.POST);
            restRequest.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            restRequest.AddHeader("Content-Type", "multipart/form-data");
            // Forces multipart encoding even when the file list is empty.
            restRequest.AlwaysMultipartFormData = true;
            if (_workContext.CurrentUser != null)
                restRequest.AddHeader("Authorization", "bearer " + _workContext.CurrentUser.Token);

            // Each path is used both as the form field name and as the file to read, so two
            // identical paths add two parts with the same name.
            foreach (var fileName in fileNames)
            {
                restRequest.AddFile(fileName, fileName);
            }



            var restResult = Get<Result<List<YoloItemListModel>>>(restRequest);
            if (restResult != null)
            {
                result = restResult;
            }

            return result;
        }
    }

    public interface ICognitiveClient
    {
        Result<List<YoloItemListModel>> ObjectDetection(List<string> fileNames);
    }
}
