/*
 * Wraps the robotic API's method and capture routes as REST calls that each return a Result. Each
 * call builds a RestSharp request with the api-version query parameter. When a user is logged in,
 * the request also gets a bearer token header. It then goes to the inherited Get helper, and a
 * null reply leaves the freshly built Result in place. BaseUrl is shared instance state: the
 * constructor points it at a stored API address, UploadMethodCaptures briefly redirects it to the
 * utility API, and DownloadMethodCaptures bypasses it with its own WebClient that writes files
 * into the local capture folder.
 */
using Ghost.Core;
using Ghost.Core.Caching;
using Ghost.Core.Communication;
using Ghost.Core.Data;
using Ghost.Core.Logging;
using Ghost.Core.Serializers;
using Ghost.Core.Types;
using Ghost.Model.Common;
using Ghost.Model.Robotic;
using Ghost.Model.Robotic.Method;
using RestSharp;
using RestSharp.Deserializers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

namespace Ghost.Service.Api.Robotic
{
    public class MethodClient : BaseRestClient, IMethodClient
    {
        private readonly IWorkContext _workContext;
        /// <summary>
        /// Local store of client configurations; the first entry with a non-empty ApiAddress
        /// decides which server the calls go to.
        /// </summary>
        private readonly ILocalStorage<ClientConfigurationModel> _clientConfigurations;

        public MethodClient(ICacheManager cacheManager, IDeserializer serializer,
            ILogManager logManager, IWorkContext workContext, ILocalStorage<ClientConfigurationModel> clientConfigurations)
            : base(cacheManager, serializer, logManager, Assets.DefaultApiUrl)
        {
            _workContext = workContext;
            _clientConfigurations = clientConfigurations;

            // When a stored configuration has an address, it replaces the default URL handed to
            // the base constructor; without one, BaseUrl stays as the base class set it from
            // Assets.DefaultApiUrl.
            var configuration = _clientConfigurations.FindOne(p => p.ApiAddress != "");
            if (configuration != null)
                BaseUrl = new Uri(configuration.ApiAddress);
        }

        /// <summary>
        /// Get all method list with given {MethodListModel}.
        /// </summary>
        public Result<List<MethodListModel>> GetAll()
        {
            var result = new Result<List<MethodListModel>>();
            var request = new RestRequest("method", Method.GET);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);

            // Without a logged-in user the request carries no Authorization header.
            if (_workContext.CurrentUser != null)
                request.AddHeader("Authorization", string.Format("bearer {0}", _workContext.CurrentUser.Token));

            // Get's reply replaces the empty result only when it is non-null, so callers receive
            // an empty Result rather than null.
            var getResult = Get<Result<List <MethodListModel>>>(request);
            if (getResult != null)
                result = getResult;

            return result;
        }

        /// <summary>
        /// Get method with given method name. Return data is a string.
        /// </summary>
        /// <param name="name"></param>
        public Result<string> GetMethodByName(string name)
        {
            var result = new Result<string>();
            var request = new RestRequest("method/get_method_by_name", Method.GET);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            // The name travels as a query parameter next to api-version.
            request.AddQueryParameter("name", name);

            if (_workContext.CurrentUser != null)
                request.AddHeader("Authorization", string.Format("bearer {0}", _workContext.CurrentUser.Token));

            var getResult = Get<Result<string>>(request);
            if (getResult != null)
                result = getResult;

            return result;
        }

        /// <summary>
        /// Create method with given {MethodCreateModel}.
        /// </summary>
        public Result Create(MethodCreateModel model)
        {
            var result = new Result();
            var request = new RestRequest("method/create", Method.POST);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);

            if (_workContext.CurrentUser != null)
                request.AddHeader("Authorization", string.Format("bearer {0}", _workContext.CurrentUser.Token));

            // The model is sent as the JSON body of the POST.
            request.AddJsonBody(model);

            var getResult = Get<Result>(request);
            if (getResult != null)
                result = getResult;

            return result;
        }

        /// <summary>
        /// Upload method captures with given {MethodCaptureModel} list.
        /// </summary>
        public Result UploadMethodCaptures(List<MethodCaptureModel> model)
        {
            var result = new Result();
            var request = new RestRequest("capture/upload_method_captures", Method.POST);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            // Multipart is forced so the capture bytes added below travel as file parts.
            request.AddHeader("Content-Type", "multipart/form-data");
            request.AlwaysMultipartFormData = true;

            // Captures go to the utility API rather than the configured one; because BaseUrl
            // belongs to the instance, it stays switched until it is reset after the call.
            BaseUrl = new Uri(Assets.UtilityApiUrl);

            if (_workContext.CurrentUser != null)
                request.AddHeader("Authorization", string.Format("bearer {0}", _workContext.CurrentUser.Token));

            // Each capture becomes one file part named after item.Name. Its byte array is wrapped
            // in a MemoryStream so ContentLength is known up front, and the Writer copies the
            // bytes when RestSharp writes the body. An empty list adds no file parts.
            foreach (var item in model)
            {
                Stream fileStream = new MemoryStream(item.Capture);
                request.Files.Add(new FileParameter
                {
                    Name = item.Name,
                    Writer = s =>
                    {
                        fileStream.CopyTo(s);
                    },
                    FileName = item.Fullname,
                    ContentType = item.MimeType,
                    ContentLength = fileStream.Length
                });
            }

            // Besides the files, the whole list is sent as a "captures" form value serialized by
            // the project's JsonSerializer, and also through AddJsonBody.
            request.AddParameter("captures", JsonSerializer.SerializeCustomObject(model));
            request.AddJsonBody(model);

            var getResult = Get<Result>(request);
            if (getResult != null)
                result = getResult;

            // Restores BaseUrl by repeating the constructor's lookup, falling back to
            // Assets.DefaultApiUrl when no address is stored, so later calls on this client reach
            // the main API again.
            var configuration = _clientConfigurations.FindOne(p => p.ApiAddress != "");
            BaseUrl = new Uri(configuration != null ? configuration.ApiAddress : Assets.DefaultApiUrl);

            return result;
        }

        /// <summary>
        /// Download method captures with given fileNames.
        /// </summary>
        public Result DownloadMethodCaptures(List<string> fileNames)
        {
            var result = new Result();
            
            try
            {
                // The stored API address, or the default URL as in the constructor; "/api" is
                // removed from its path, not its host.
                var configuration = _clientConfigurations.FindOne(p => p.ApiAddress != "");
                var remotePath = System.IO.Path.Combine(SiteRoot(configuration != null ? configuration.ApiAddress : Assets.DefaultApiUrl), "Captures/");
                // The trailing slash matters because GetLocalCapturePath appends the file name
                // directly to this string.
                var localPath = Assets.LocalMethodCapturePath + "/";

                // The WebClient writes each file directly to disk, bypassing BaseUrl and the Get
                // helper; it is disposed once the loop ends or fails.
                using (var client = new WebClient())
                {
                    client.Headers.Add("Content-Type", "text");
                    if (_workContext.CurrentUser != null)
                        client.Headers[HttpRequestHeader.Authorization] = string.Concat("bearer ", _workContext.CurrentUser.Token);

                    // Files are fetched one at a time. The first failure, including a name
                    // rejected by GetLocalCapturePath, jumps to the catch, leaving earlier files
                    // on disk and skipping the rest. An empty list reports success without any
                    // request.
                    foreach (var fileName in fileNames)
                    {
                        client.DownloadFile(Path.Combine(remotePath, fileName), GetLocalCapturePath(localPath, fileName));
                    }
                }

                // Reached only after every file in the list was downloaded.
                result.Success = true;
                result.Message = "Capture(s) downloaded successfully!";
            }
            catch (Exception ex)
            {
                // Any exception becomes a failed Result carrying its message instead of
                // propagating to the caller.
                result.Success = false;
                result.Message = ex.Message;
            }

            return result;
        }

        /// <summary>
        /// Resolves fileName against the capture folder and throws unless the result lies strictly
        /// inside it. With the folder resolving to C:\Caps\, "a.png" gives C:\Caps\a.png.
        /// "..\x.png" resolves to C:\x.png, fails the prefix test and throws. An empty name
        /// resolves to the folder itself and is rejected by the length test.
        /// </summary>
        private static string GetLocalCapturePath(string localPath, string fileName)
        {
            var basePath = Path.GetFullPath(localPath);
            // The separator is appended so a sibling such as C:\CapsOld\ cannot pass the
            // StartsWith test; case is ignored in that comparison.
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                basePath += Path.DirectorySeparatorChar;

            var fullPath = Path.GetFullPath(localPath + fileName);
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase) || fullPath.Length == basePath.Length)
                throw new InvalidOperationException(string.Format("Capture file name '{0}' is not inside the capture folder.", fileName));

            return fullPath;
        }
    }
}
