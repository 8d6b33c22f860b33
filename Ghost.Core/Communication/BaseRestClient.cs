using System;
using Ghost.Core.Caching;
using Ghost.Core.Logging;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Deserializers;

namespace Ghost.Core.Communication
{
    /// <summary>
    /// Base of the REST API clients. Get and GetContent send the request with its own verb and
    /// return null when there is no reply, the status is not 2xx or the body cannot be read;
    /// the error is logged.
    /// The cache manager is taken for the clients' constructors and not used here.
    /// </summary>
    public abstract class BaseRestClient : RestClient
    {
        private readonly IDeserializer _deserializer;
        private readonly ILogManager _logManager;

        protected BaseRestClient(ICacheManager cacheManager, IDeserializer serializer, ILogManager logManager, string baseUrl) : base(baseUrl)
        {
            _deserializer = serializer;
            _logManager = logManager;
        }

        /// <summary>
        /// Sends the request and reads the body with the deserializer given to the constructor.
        /// </summary>
        protected T Get<T>(IRestRequest request) where T : class, new()
        {
            return Send(request, response => _deserializer.Deserialize<T>(response));
        }

        /// <summary>
        /// Sends the request and reads a raw (non-Result) body with Newtonsoft.Json, so the
        /// Newtonsoft attributes of the model apply.
        /// </summary>
        protected T GetContent<T>(IRestRequest request) where T : class, new()
        {
            return Send(request, response => JsonConvert.DeserializeObject<T>(response.Content));
        }

        private T Send<T>(IRestRequest request, Func<IRestResponse, T> read) where T : class
        {
            try
            {
                var response = Execute(request);

                if (!response.IsSuccessful || string.IsNullOrEmpty(response.Content))
                {
                    _logManager.Error("Api'den cevap alınamadı: " + request.Method + " " + request.Resource + " (" + BaseUrl + ") " + (int)response.StatusCode, response.ErrorException, "api, rest");
                    return null;
                }

                return read(response);
            }
            catch (Exception exp)
            {
                _logManager.Error("Api cevabı okunamadı: " + request.Method + " " + request.Resource + " (" + BaseUrl + ")", exp, "api, rest");
                return null;
            }
        }

        /// <summary>
        /// The site root of an API address: "/api" is removed from its path, not its host, so
        /// "http://api.example/api/" gives "http://api.example/".
        /// </summary>
        protected static string SiteRoot(string apiUrl)
        {
            var apiUri = new Uri(apiUrl);
            return apiUri.GetLeftPart(UriPartial.Authority) + apiUri.AbsolutePath.Replace("/api", "");
        }
    }
}
