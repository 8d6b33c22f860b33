/*
 * Client for scenario listing, creation and lookup, plus the upload and download of scenario
 * capture files. The constructor picks the first stored configuration with a non-empty ApiAddress
 * as the base URL, else it keeps the default API URL. Most calls attach a bearer token when a user
 * is signed in. Uploads temporarily switch the shared BaseUrl to the utility API and switch it
 * back afterwards, so calls made through the same instance in the meantime also go to the utility
 * API. Downloads use a WebClient instead of RestSharp and save files into the local capture
 * folder.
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
using Ghost.Model.Robotic;
using Ghost.Model.Robotic.Scenario;
using RestSharp;
using RestSharp.Deserializers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace Ghost.Service.Api.Robotic
{
    public class ScenarioClient : BaseRestClient, IScenarioClient
    {
        private readonly IWorkContext _workContext;
        private readonly ILocalStorage<ClientConfigurationModel> _clientConfigurations;

        public ScenarioClient(ICacheManager cacheManager, IDeserializer serializer, ILogManager logManager, IWorkContext workContext, ILocalStorage<ClientConfigurationModel> clientConfigurations) : base(cacheManager, serializer, logManager, Assets.DefaultApiUrl)
        {
            _workContext = workContext;
            _clientConfigurations = clientConfigurations;

            var clientConfiguration = _clientConfigurations.FindOne(p => p.ApiAddress != "");
            if (clientConfiguration != null)
            BaseUrl = new Uri(clientConfiguration.ApiAddress);
        }

        /// <summary>
        /// Lists all scenarios; without a current user the request goes out with no Authorization
        /// header.
        /// </summary>
        public Result<List<ScenarioListModel>> GetAll()
        {
            var result = new Result<List<ScenarioListModel>>();
            var request = new RestRequest("scenario", Method.GET);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            if (_workContext.CurrentUser != null) request.AddHeader("Authorization", "bearer " + _workContext.CurrentUser.Token);
            var responseResultDto = Get<Result<List<ScenarioListModel>>>(request);

            if (responseResultDto != null) result = responseResultDto;
            return result;
        }

        public Result<List<ScenarioNameListModel>> GetAllNames()
        {
            var result = new Result<List<ScenarioNameListModel>>();
            var request = new RestRequest("scenario/get_all_names", Method.GET);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            if (_workContext.CurrentUser != null) request.AddHeader("Authorization", "bearer " + _workContext.CurrentUser.Token);
            var responseResultDto = Get<Result<List<ScenarioNameListModel>>>(request);

            if (responseResultDto != null) result = responseResultDto;
            return result;
        }

        /// <summary>
        /// The name is added explicitly as a query parameter, and the scenario itself comes back as
        /// a string payload, not a model.
        /// </summary>
        public Result<string> GetScenarioByName(string name)
        {
            var result = new Result<string>();
            var request = new RestRequest("scenario/get_scenario_by_name", Method.GET);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            request.AddQueryParameter("name", name);
            if (_workContext.CurrentUser != null) request.AddHeader("Authorization", "bearer " + _workContext.CurrentUser.Token);
            var responseResultDto = Get<Result<string>>(request);

            if (responseResultDto != null) result = responseResultDto;
            return result;
        }

        /// <summary>
        /// On this GET request, AddParameter puts robotId in the query string of the
        /// get_all_names_by_robot endpoint.
        /// </summary>
        public Result<List<ScenarioNameListModel>> GetScenariosForRobot(int robotId)
        {
            var result = new Result<List<ScenarioNameListModel>>();
            var request = new RestRequest("scenario/get_all_names_by_robot", Method.GET);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            request.AddParameter("robotId", robotId);
            if (_workContext.CurrentUser != null) request.AddHeader("Authorization", "bearer " + _workContext.CurrentUser.Token);
            var responseResultDto = Get<Result<List<ScenarioNameListModel>>>(request);

            if (responseResultDto != null) result = responseResultDto;
            return result;
        }

        /// <summary>
        /// The model is sent as the JSON body of a POST, with the bearer token when a user is
        /// signed in.
        /// </summary>
        public Result Create(ScenarioCreateModel model)
        {
            var result = new Result();
            var request = new RestRequest("scenario/create", Method.POST);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            if (_workContext.CurrentUser != null) request.AddHeader("Authorization", "bearer " + _workContext.CurrentUser.Token);
            request.AddJsonBody(model);
            var responseResultDto = Get<Result>(request);

            if (responseResultDto != null) result = responseResultDto;
            return result;
        }

        /// <summary>
        /// Each capture becomes a file part of a multipart form, and its part name, file name and
        /// content type are taken from the capture model.
        /// </summary>
        public Result UploadScenarioCaptures(List<ScenarioCaptureModel> model)
        {
            var result = new Result();
            var request = new RestRequest("capture/upload_scenario_captures", Method.POST);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            request.AddHeader("Content-Type", "multipart/form-data");
            request.AlwaysMultipartFormData = true;

            // BaseUrl belongs to this client instance, so from here until it is restored below,
            // any other request through the same instance also goes to the utility API.
            BaseUrl = new Uri(Assets.UtilityApiUrl);
            if (_workContext.CurrentUser != null) request.AddHeader("Authorization", "bearer " + _workContext.CurrentUser.Token);

            foreach (var capture in model)
            {
                // The capture bytes are wrapped in a stream so that its Length can be given as
                // ContentLength and the Writer can copy it into the request when the multipart
                // content is written.
                var stream = new MemoryStream(capture.Capture);

                request.Files.Add(new FileParameter
                {
                    Name = capture.Name,
                    Writer = (s) =>
                    {
                        stream.CopyTo(s);
                    },
                    FileName = capture.Fullname,
                    ContentType = capture.MimeType,
                    ContentLength = stream.Length
                });
            }
            // Besides the file parts, the full list is also added as a serialized captures form
            // value and again as a JSON body.
            request.AddParameter("captures", JsonSerializer.SerializeCustomObject(model));
            request.AddJsonBody(model);

            var responseResultDto = Get<Result>(request);

            if (responseResultDto != null) result = responseResultDto;

            // Restores the API address the constructor chose: the stored one, else the default
            // URL. It is skipped entirely if the upload throws.
            var clientConfiguration = _clientConfigurations.FindOne(p => p.ApiAddress != "");
            BaseUrl = new Uri(clientConfiguration != null ? clientConfiguration.ApiAddress : Assets.DefaultApiUrl);

            return result;
        }

        /// <summary>
        /// Downloads each named capture into the local capture folder. Any exception is turned into
        /// a failed result carrying the exception message.
        /// </summary>
        public Result DownloadScenarioCaptures(List<string> fileNames)
        {
            var result = new Result();

            try
            {
                // The stored API address, or the default URL as in the constructor; "/api" is
                // removed from its path, not its host.
                var clientConfiguration = _clientConfigurations.FindOne(p => p.ApiAddress != "");
                var apiAddress = SiteRoot(clientConfiguration != null ? clientConfiguration.ApiAddress : Assets.DefaultApiUrl);
                var remotePath = Path.Combine(apiAddress, "Captures/");
                // The trailing slash makes localFolder below end with a separator, so the prefix
                // check in IsInsideFolder matches whole folder names: with a folder of C:\caps\, a
                // sibling path C:\capsold\a is rejected.
                var localPath = Assets.LocalCapturePath + "/";

                using (WebClient wc = new WebClient())
                {
                    wc.Headers.Add("Content-Type", "text");
                    if (_workContext.CurrentUser != null) wc.Headers[HttpRequestHeader.Authorization] = "bearer " + _workContext.CurrentUser.Token;
                    var localFolder = Path.GetFullPath(localPath);
                    foreach (var fileName in fileNames)
                    {
                        // A name such as ..\x.txt resolves outside the capture folder and is
                        // skipped without an error, so the result can still report success when
                        // some files were not downloaded.
                        var localFile = Path.GetFullPath(localPath + fileName);
                        if (!IsInsideFolder(localFolder, localFile)) continue;
                        // Downloads run one by one; an exception stops the loop, and files already
                        // saved stay on disk.
                        wc.DownloadFile(Path.Combine(remotePath, fileName), localFile);
                    }
                }
                // Success is set only after every listed file has been processed, skipped ones
                // included.
                result.Success = true;
                result.Message = "Capture(s) downloaded successfully!";
            }
            catch (Exception e)
            {
                result.Success = false;
                result.Message = e.Message;
            }

            return result;
        }

        private static bool IsInsideFolder(string folder, string path)
        {
            // The strict length check rejects the folder itself, as happens when a file name is
            // empty, and the prefix comparison ignores case.
            return path.Length > folder.Length && path.StartsWith(folder, StringComparison.OrdinalIgnoreCase);
        }

        public Result<ScenarioOwnerModel> GetOwnerList(int scenarioId)
        {
            var result = new Result<ScenarioOwnerModel>();
            // The scenario id is part of the URL path rather than a query parameter.
            var request = new RestRequest($"scenario/get_owner_list/{scenarioId}", Method.GET);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            if (_workContext.CurrentUser != null) request.AddHeader("Authorization", "bearer " + _workContext.CurrentUser.Token);
            var responseResultDto = Get<Result<ScenarioOwnerModel>>(request);

            if (responseResultDto != null) result = responseResultDto;
            return result;
        }
    }
}
