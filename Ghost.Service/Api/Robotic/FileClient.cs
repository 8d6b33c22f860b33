/*
 * Moves files between this machine and the utility API: it downloads them with WebClient and
 * uploads, deletes or converts them through RestSharp requests to the file routes. Every call
 * attaches the signed-in user's bearer token when there is one. Downloads use each local path in
 * fileNames as the target and its file name to pick the server file.
 */
using Ghost.Core;
using Ghost.Core.Caching;
using Ghost.Core.Communication;
using Ghost.Core.Data;
using Ghost.Core.Logging;
using Ghost.Core.Types;
using Ghost.Model.Common;
using RestSharp.Deserializers;
using System.Collections.Generic;
using System;
using System.IO;
using System.Net;

namespace Ghost.Service.Api.Robotic
{
    public class FileClient : BaseRestClient, IFileClient
    {
        private readonly IWorkContext _workContext;
        private readonly ILocalStorage<ClientConfigurationModel> _clientConfigurations;
        public FileClient(ICacheManager cacheManager, IDeserializer serializer, ILogManager logManager, IWorkContext workContext,
            ILocalStorage<ClientConfigurationModel> clientConfigurations) : base(cacheManager, serializer, logManager, Assets.DefaultApiUrl)
        {
            _workContext = workContext;
            _clientConfigurations = clientConfigurations;
            // Replaces the Assets.DefaultApiUrl set by the base constructor with the utility API
            // address; DownloadFiles builds its URLs from Assets.UtilityApiUrl directly, not from
            // BaseUrl.
            BaseUrl = new Uri(Assets.UtilityApiUrl);
        }

        public Result DownloadFiles(List<string> fileNames, string pathApiFolder = "Documents/")
        {
            Result result = new Result();

            try
            {
                // Removes "/api" from the utility URL's path (not its host) so files are fetched from
                // the site root plus pathApiFolder, for example ".../api" becomes ".../Documents/".
                var apiUrl = Path.Combine(SiteRoot(Assets.UtilityApiUrl), pathApiFolder);
                // WebClient.DownloadFile writes each file straight to disk instead of going
                // through the base class's helpers; one client and its headers serve every file in
                // the list.
                using (var client = new WebClient())
                {
                    client.Headers.Add("Content-Type", "text");

                    if (_workContext.CurrentUser != null)
                        client.Headers[HttpRequestHeader.Authorization] = "bearer " + _workContext.CurrentUser.Token;

                    foreach (var fPath in fileNames)
                    {
                        // Each entry is the local target path and only its file name picks the
                        // server file, so C:\out\a.pdf is fetched from the folder URL plus a.pdf
                        // and saved back to C:\out\a.pdf.
                        var fileName = Path.GetFileName(fPath);

                        // Downloads run in list order; an exception stops the loop, files already
                        // saved stay on disk, and the catch below reports only the exception's
                        // message.
                        client.DownloadFile(Path.Combine(apiUrl, fileName), fPath);
                    }
                }

                result.Success = true;
                result.Message = "File(s) downloaded successfully!";
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
            }

            return result;
        }

        public Result UploadFiles(List<string> fileNames)
        {
            Result result = new Result();

            var request = new RestSharp.RestRequest("file/upload_files", RestSharp.Method.POST);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            request.AddHeader("Content-Type", "multipart/form-data");
            request.AlwaysMultipartFormData = true;

            if (_workContext.CurrentUser != null)
                request.AddHeader("Authorization", "bearer " + _workContext.CurrentUser.Token);

            // Each file is read from its local path and sent as a multipart part whose name is
            // that full path.
            foreach (var item in fileNames)
                request.AddFile(item, item);

            var response = Get<Result>(request);
            if (response != null)
                result = response;

            return result;
        }

        public Result DeleteFiles(List<string> fileNames, string pathApiFolder = "Documents/")
        {
            Result result = new Result();

            var request = new RestSharp.RestRequest("file/delete_files", RestSharp.Method.POST);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            request.AddHeader("Content-Type", "multipart/form-data");
            request.AlwaysMultipartFormData = true;

            if (_workContext.CurrentUser != null)
                request.AddHeader("Authorization", "bearer " + _workContext.CurrentUser.Token);

            // Only the names go in the request, as empty file parts, with the server folder they
            // are deleted from; the files need not exist on this machine.
            foreach (var item in fileNames)
                request.AddFile(item, new byte[0], Path.GetFileName(item));
            // Defaults to the same Documents/ folder that DownloadFiles reads from.
            request.AddParameter("pathApiFolder", pathApiFolder);

            var response = Get<Result>(request);
            if (response != null)
                result = response;

            return result;
        }

        public Result ConvertPdfToExcel(string pdfFileName, string excelFileName, int startPage, int endPage)
        {
            Result result = new Result();

            var request = new RestSharp.RestRequest("file/convert_pdf_to_excel", RestSharp.Method.GET);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);

            if (_workContext.CurrentUser != null)
                request.AddHeader("Authorization", "bearer " + _workContext.CurrentUser.Token);

            request.AddParameter("pdfFileName", pdfFileName);
            request.AddParameter("excelFileName", excelFileName);
            // The page numbers are passed through unchecked, so any range rule is left to the
            // server.
            request.AddParameter("startPage", startPage);
            request.AddParameter("endPage", endPage);

            var response = Get<Result>(request);
            if (response != null)
                result = response;

            return result;
        }
    }
}
