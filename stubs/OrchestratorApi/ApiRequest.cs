// Stands in for the orchestrator's web API: the request as its route handlers read it.
using Autofac;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace Ghost.OrchestratorApi
{
    /// <summary>
    /// Query, path arguments, body (JSON, form or multipart) and the lifetime scope of one request.
    /// </summary>
    public class ApiRequest
    {
        private static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");
        private readonly byte[] _body;
        private readonly NameValueCollection _query;

        public ApiRequest(HttpListenerRequest request, byte[] body, string[] args, ILifetimeScope scope)
        {
            Request = request;
            Args = args;
            Scope = scope;
            _body = body;
            _query = HttpUtility.ParseQueryString(request.Url.Query);
        }

        public HttpListenerRequest Request { get; }

        /// <summary>
        /// Values of the {placeholders} of the route, in order.
        /// </summary>
        public string[] Args { get; }

        public ILifetimeScope Scope { get; }

        public string Text => Encoding.UTF8.GetString(_body);

        public T Resolve<T>() => Scope.Resolve<T>();

        public string Query(string name) => _query[name];

        public int Int(string name) => int.Parse(_query[name]);

        public T Json<T>() => JsonConvert.DeserializeObject<T>(Text);

        public NameValueCollection Form() => HttpUtility.ParseQueryString(Text);

        /// <summary>
        /// The parts of a multipart/form-data body: form field name, file name (null for a plain
        /// field) and content.
        /// </summary>
        public List<(string Name, string FileName, byte[] Content)> Parts()
        {
            string boundary = "--" + Request.ContentType.Split(new[] { "boundary=" }, 2, System.StringSplitOptions.None)[1].Trim('"');
            var parts = new List<(string, string, byte[])>();
            foreach (string chunk in Latin1.GetString(_body).Split(new[] { boundary }, System.StringSplitOptions.None).Skip(1))
            {
                int headerEnd = chunk.IndexOf("\r\n\r\n");
                if (headerEnd < 0)
                    continue;
                string headers = Encoding.UTF8.GetString(Latin1.GetBytes(chunk.Substring(0, headerEnd)));
                string content = chunk.Substring(headerEnd + 4, chunk.Length - headerEnd - 6);
                Match fileName = Regex.Match(headers, "filename=\"([^\"]*)\"");
                parts.Add((Regex.Match(headers, "\\bname=\"([^\"]*)\"").Groups[1].Value, fileName.Success ? fileName.Groups[1].Value : null, Latin1.GetBytes(content)));
            }
            return parts;
        }
    }
}
