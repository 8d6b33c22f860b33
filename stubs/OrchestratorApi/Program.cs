// Stands in for the orchestrator's web API (and the Bip messaging API) that the Ghost.Service.Api clients call.
using Autofac;
using Ghost.Core.Security;
using Ghost.Core.Types;
using Ghost.IoC;
using Ghost.Service.Security;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using System;
using System.Configuration;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Claims;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace Ghost.OrchestratorApi
{
    /// <summary>
    /// An HttpListener on 127.0.0.1 that answers the routes of <see cref="Routes"/>. Each request
    /// runs in its own lifetime scope: a bearer token sets the tenant and the current user
    /// (IWorkContext) of the scope, as the real API would; a request without one runs on the
    /// stand-in's tenant and may only reach the anonymous routes. A failure of the service is its
    /// Result with Success=false (HTTP 200). Usage: OrchestratorApi.exe port [tenant].
    /// </summary>
    public static class Program
    {
        private static string _tenantName;

        public static void Main(string[] args)
        {
            AutofacBootstrapper.Build();
            int port = int.Parse(args[0]);
            Start(port, args.Length > 1 ? args[1] : null);
            Console.WriteLine("Orchestrator API stand-in listening on http://127.0.0.1:" + port + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Starts listening in this process on the built container (AutofacBootstrapper.Build);
        /// requests without a token run on tenantName, else on the appSetting TenantName. The
        /// caller stops it with Close.
        /// </summary>
        public static HttpListener Start(int port, string tenantName = null)
        {
            _tenantName = tenantName ?? ConfigurationManager.AppSettings["TenantName"];
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    ThreadPool.QueueUserWorkItem(_ => Answer(context));
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        private static void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            try
            {
                string path = request.Url.AbsolutePath.Trim('/');
                if (path.StartsWith("api/", StringComparison.OrdinalIgnoreCase))
                    path = path.Substring(4);

                var route = Routes.Find(request.HttpMethod, path, out string[] args);
                if (route == null)
                {
                    response.StatusCode = 404;
                    return;
                }

                byte[] body;
                using (var stream = new MemoryStream())
                {
                    request.InputStream.CopyTo(stream);
                    body = stream.ToArray();
                }

                string tenantName = route.TenantFromQuery ? request.QueryString["tenantName"] : _tenantName;
                CustomIdentity user = null;
                string authorization = request.Headers["Authorization"] ?? "";
                if (authorization.StartsWith("bearer ", StringComparison.OrdinalIgnoreCase))
                {
                    user = ReadToken(authorization.Substring(7));
                    if (user == null)
                    {
                        Reply(response, new Result { Message = "Token geçersiz veya süresi dolmuş." });
                        return;
                    }
                    tenantName = user.TenantName;
                }
                else if (!route.Anonymous)
                {
                    Reply(response, new Result { Message = "Bu işlem için oturum açılmalıdır (bearer token)." });
                    return;
                }

                using (var scope = AutofacBootstrapper.BeginScope(tenantName, user))
                {
                    Reply(response, route.Handler(new ApiRequest(request, body, args, scope)));
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(request.HttpMethod + " " + request.Url + ": " + ex);
                response.StatusCode = 500;
            }
            finally
            {
                response.Close();
            }
        }

        /// <summary>
        /// Raw bytes (a served file) go out as they are, anything else as JSON; nothing is a 404.
        /// </summary>
        private static void Reply(HttpListenerResponse response, object answer)
        {
            if (answer == null)
            {
                response.StatusCode = 404;
                return;
            }
            byte[] bytes = answer as byte[];
            if (bytes == null)
            {
                bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
                response.ContentType = "application/json; charset=utf-8";
            }
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// The identity in a token issued by security/get_token (JwtManager), or null when the
        /// token is not valid or has expired.
        /// </summary>
        public static CustomIdentity ReadToken(string token)
        {
            ClaimsPrincipal principal;
            try
            {
                principal = new JwtSecurityTokenHandler().ValidateToken(token, new TokenValidationParameters
                {
                    ValidateIssuer = false,
                    ValidateAudience = false,
                    IssuerSigningKey = new SymmetricSecurityKey(JwtManager.SigningKey)
                }, out _);
            }
            catch (Exception)
            {
                return null;
            }

            return new CustomIdentity
            {
                UserId = int.Parse(principal.FindFirst(ClaimTypes.NameIdentifier).Value),
                Name = principal.FindFirst(ClaimTypes.Name).Value,
                EmailAddress = principal.FindFirst(ClaimTypes.Email)?.Value,
                TenantName = principal.FindFirst("tenant").Value,
                Roles = principal.FindAll(ClaimTypes.Role).Select(c => c.Value).ToArray(),
                Token = token,
                IsAuthenticated = true
            };
        }

        /// <summary>
        /// The sign-in manager of the request's scope. It takes HttpContext.Current when it is built,
        /// so that is set to a context of this request for that moment only; under Mono no app
        /// setting can be read while an HttpContext is current, so its dependencies are built first.
        /// </summary>
        public static IAuthenticationService AuthenticationService(ApiRequest request)
        {
            foreach (var parameter in typeof(JwtAuthenticationManager).GetConstructors()[0].GetParameters())
                request.Scope.Resolve(parameter.ParameterType);
            HttpContext.Current = new HttpContext(new ListenerWorkerRequest(request.Request));
            try
            {
                return request.Scope.Resolve<IAuthenticationService>();
            }
            finally
            {
                HttpContext.Current = null;
            }
        }

        /// <summary>
        /// Gives HttpContext the path, query, headers and caller address of the listener's request.
        /// </summary>
        private class ListenerWorkerRequest : SimpleWorkerRequest
        {
            private readonly HttpListenerRequest _request;

            public ListenerWorkerRequest(HttpListenerRequest request) : base(request.Url.AbsolutePath.TrimStart('/'), request.Url.Query.TrimStart('?'), TextWriter.Null)
            {
                _request = request;
            }

            public override string GetHttpVerbName() => _request.HttpMethod;

            public override string GetKnownRequestHeader(int index) => _request.Headers[GetKnownRequestHeaderName(index)];

            public override string GetUnknownRequestHeader(string name) => _request.Headers[name];

            public override string GetRemoteAddress() => _request.RemoteEndPoint.Address.ToString();
        }
    }
}
