/*
 * Tests for sign-in, token sign-in, sign-out and authorization. Users and settings are written
 * from the test domain through the fixture's scopes. Each web call then goes through the WebHost
 * proxy into the AppDomain that WebDomain creates, where WebHost builds its own container and
 * reads that same data. Every call returns a string array that is checked here, so only strings
 * cross the domain boundary.
 */
using Autofac;
using Ghost.Core.Security;
using Ghost.IoC;
using Ghost.Model.Common;
using Ghost.Model.Membership;
using Ghost.Service.Infrastructure;
using Ghost.Service.Membership;
using Ghost.Service.Security;
using Ghost.Tests.Service;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Security;
using Xunit;

namespace Ghost.Tests.Membership
{
    /// <summary>
    /// Sign-in through both managers on a real HttpContext, which they take from HttpContext.Current.
    /// On Mono the first HttpRequest or FormsAuthentication use switches its AppDomain to web
    /// configuration, so these run in an AppDomain set up the way an ASP.NET host sets one up
    /// (application paths, a Web.config with the test settings) and this domain keeps its settings.
    /// </summary>
    public class SignInTests : IClassFixture<ServiceFixture>, IClassFixture<SignInTests.WebDomain>
    {
        private readonly ServiceFixture _fixture;
        /// <summary>
        /// Proxy to the WebHost object living in the web AppDomain.
        /// </summary>
        private readonly WebHost _web;

        public SignInTests(ServiceFixture fixture, WebDomain web)
        {
            _fixture = fixture;
            _web = web.Host;
        }

        /// <summary>
        /// The user name defaults to eight random hex characters. Role id 1 is selected, and the
        /// JWT test below shows that id carries the Admin role claim. Passing a null password
        /// creates a user who has no password.
        /// </summary>
        private string CreateUser(string userName = null, bool isLdapLogin = false, string password = "Secret#1")
        {
            userName = userName ?? "u" + Guid.NewGuid().ToString("N").Substring(0, 8);
            using (var scope = _fixture.BeginScope())
            {
                Assert.True(scope.Resolve<IUserService>().Create(new UserCreateModel
                {
                    FirstName = "Jane", LastName = "Doe", UserName = userName, EmailAddress = Guid.NewGuid().ToString("N") + "@ghost.test",
                    Password = password, IsLdapLogin = isLdapLogin, SendInvitation = false, SelectedRoleIds = new[] { 1 }
                }).Success);
            }
            return userName;
        }

        [Fact]
        public void Jwt_SignIn_WithBCryptPassword_GivesTokenAndStampsLogin()
        {
            string userName = CreateUser();
            var seen = _web.SignIn(false, _fixture.TenantName, userName, "Secret#1");

            // seen[0] is the success flag and seen[1] is the token, whose claims carry the user
            // name, the tenant and the Admin role.
            Assert.Equal("True", seen[0]);
            var claims = new System.IdentityModel.Tokens.Jwt.JwtSecurityTokenHandler().ReadJwtToken(seen[1]).Claims.ToList();
            Assert.Contains(claims, c => c.Type == "unique_name" && c.Value == userName);
            Assert.Contains(claims, c => c.Type == "tenant" && c.Value == _fixture.TenantName);
            Assert.Contains(claims, c => c.Type == "role" && c.Value == "Admin");
            using (var scope = _fixture.BeginScope())
            {
                // A successful sign-in stamps LastLoginDate.
                Assert.NotNull(scope.Resolve<IUserService>().GetByName(userName).Data.LastLoginDate);
            }
        }

        [Fact]
        public void Forms_SignIn_SetsPrincipalAndSecureTicketCookie()
        {
            string userName = CreateUser();
            var seen = _web.SignIn(true, _fixture.TenantName, userName, "Secret#1");

            // Forms sign-in returns no token. The principal becomes the user, the cookie is Secure
            // and HttpOnly, and the ticket's UserData holds identity JSON naming the user.
            Assert.Equal(new[] { "True", "", userName, "Secure HttpOnly", "ticket of " + userName }, seen);
        }

        [Fact]
        public void SignInWithToken_RebuildsPrincipalFromIdentityJson()
        {
            var json = new CustomIdentity { UserId = 5, Name = "jdoe", TenantName = "other_tenant", Roles = new[] { "Report" }, IsAuthenticated = true }.ToJson();

            // Both managers accept the identity JSON. The token manager's principal is named after
            // the JSON, and the tenant read from the scope after both calls is the one in the
            // JSON, not the tenant the scope was opened with.
            Assert.Equal(new[] { "True", "jdoe", "True", "other_tenant" }, _web.SignInWithToken(_fixture.TenantName, json));
        }

        [Fact]
        public void SignOut_DropsCookiesAndLeavesAnAnonymousUser()
        {
            // With each manager, sign-out leaves an anonymous user and zero request cookies,
            // removing both cookies seeded by WebHost.SignOut.
            Assert.Equal(new[] { "anonymous 0", "anonymous 0" }, _web.SignOut(_fixture.TenantName));
        }

        [Fact]
        public void SignIn_FailsForWrongPasswordUnknownUserAndUserWithoutPassword()
        {
            string userName = CreateUser(), invited = CreateUser(password: null);

            Assert.Equal("False", _web.SignIn(false, _fixture.TenantName, userName, "wrong")[0]);
            Assert.Equal("False", _web.SignIn(false, _fixture.TenantName, "nobody", "Secret#1")[0]);
            // A failed forms sign-in sets no principal and no cookie, so every field apart from
            // the flag is empty.
            Assert.Equal(new[] { "False", "", "", "", "" }, _web.SignIn(true, _fixture.TenantName, userName, "wrong"));
            Assert.Equal("False", _web.SignIn(false, _fixture.TenantName, invited, "Secret#1")[0]);
            Assert.Equal(new[] { "False", "", "", "", "" }, _web.SignIn(true, _fixture.TenantName, invited, "Secret#1"));
            using (var scope = _fixture.BeginScope())
            {
                // None of the failed attempts stamps LastLoginDate.
                Assert.Null(scope.Resolve<IUserService>().GetByName(userName).Data.LastLoginDate);
            }
        }

        [Fact]
        public void LdapUser_SignsInAgainstTheDirectory()
        {
            // The directory entry's DN is used as the user name. The test needs a directory on the
            // loopback address that holds this entry.
            const string dn = "uid=ghosttest,dc=ghost,dc=test";
            using (var scope = _fixture.BeginScope())
            {
                var configuration = scope.Resolve<IConfigurationService>();
                Assert.True(configuration.Set(new NameValueModel { Id = configuration.Get("LdapAddress").Data.Id, Value = "127.0.0.1" }).Success);
            }
            CreateUser(dn, isLdapLogin: true);

            // An LDAP user is checked against the directory password; the locally created password
            // is rejected on the next line.
            Assert.Equal("True", _web.SignIn(false, _fixture.TenantName, dn, "ghosttest")[0]);
            Assert.Equal("False", _web.SignIn(false, _fixture.TenantName, dn, "Secret#1")[0]);
        }

        [Fact]
        public void Authorize_AdminPassesSingleRoleChecks_OthersNeedTheRole()
        {
            using (var scope = _fixture.BeginScope())
            {
                var permission = scope.Resolve<Ghost.Service.Security.IPermissionService>();
                // The fixture's default user passes a check for a single role it is not given
                // here, but fails an array check naming only a role it lacks.
                Assert.True(permission.Authorize("Report"));
                Assert.False(permission.Authorize(new[] { "Super User" }));
            }
            var user = new CustomIdentity { UserId = 2, Name = "rep", Roles = new[] { "Report" }, IsAuthenticated = true };
            using (var scope = AutofacBootstrapper.BeginScope(_fixture.TenantName, user))
            {
                var permission = scope.Resolve<Ghost.Service.Security.IPermissionService>();
                // With an array, holding any one of the listed roles is enough.
                Assert.True(permission.Authorize(new[] { "Report", "Super User" }));
                Assert.False(permission.Authorize("EditCost"));
            }
            using (var scope = AutofacBootstrapper.BeginScope(_fixture.TenantName))
            {
                // A scope opened without a user passes no role check.
                Assert.False(scope.Resolve<Ghost.Service.Security.IPermissionService>().Authorize("Report"));
            }
        }

        public class WebDomain : IDisposable
        {
            /// <summary>
            /// A unique temporary folder per fixture, used as the web application path.
            /// </summary>
            private readonly string _folder = Path.Combine(Path.GetTempPath(), "ghost-web-" + Guid.NewGuid().ToString("N"));
            private readonly AppDomain _domain;

            public WebHost Host { get; }

            public WebDomain()
            {
                Directory.CreateDirectory(_folder);
                // Copies the test configuration as Web.config, so the web domain sees the same
                // settings once it switches to web configuration.
                File.Copy(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile, Path.Combine(_folder, "Web.config"));
                // The new domain is created with the current domain's setup, so it loads the same
                // assemblies and base paths.
                _domain = AppDomain.CreateDomain("web", null, AppDomain.CurrentDomain.SetupInformation);
                // These SetData entries are the values an ASP.NET host sets on its domain: the
                // physical application path, the root virtual path and the hosted-application
                // marker.
                _domain.SetData(".appPath", _folder);
                _domain.SetData(".appVPath", "/");
                _domain.SetData(".:!MonoAspNetHostedApp!:.", "yes");
                // Creates WebHost inside the new domain and keeps only a proxy to it here.
                Host = (WebHost)_domain.CreateInstanceAndUnwrap(typeof(WebHost).Assembly.FullName, typeof(WebHost).FullName);
            }

            public void Dispose()
            {
                // The domain is unloaded before its folder is deleted.
                AppDomain.Unload(_domain);
                Directory.Delete(_folder, true);
            }
        }

        /// <summary>
        /// Lives in the web AppDomain: each call is one request with its own HttpContext and scope, and
        /// returns what the request saw.
        /// </summary>
        public class WebHost : MarshalByRefObject
        {
            public WebHost()
            {
                // Statics are per AppDomain, so the container has to be built again inside the web
                // domain.
                AutofacBootstrapper.Build();
            }

            private static string[] Request(string tenantName, Func<HttpContext, ILifetimeScope, string[]> request)
            {
                // The managers read HttpContext.Current, so each call installs a new context with
                // an empty query string and a fresh response writer.
                var context = HttpContext.Current = new HttpContext(new HttpRequest("", "https://ghost.test/Security/Login", ""), new HttpResponse(new StringWriter()));
                try
                {
                    // The scope is disposed when the lambda returns, before HttpContext.Current is
                    // cleared.
                    using (var scope = AutofacBootstrapper.BeginScope(tenantName))
                    {
                        return request(context, scope);
                    }
                }
                finally
                {
                    // Cleared in finally, so a failing request does not leave its context behind
                    // for the next call.
                    HttpContext.Current = null;
                }
            }

            private static IAuthenticationService Manager(ILifetimeScope scope, bool forms)
            {
                // Picks, from all registered authentication services, the first one that is (or is
                // not) a FormsAuthenticationManager. First throws if there is no such manager.
                return scope.Resolve<IEnumerable<IAuthenticationService>>().First(m => m is FormsAuthenticationManager == forms);
            }

            /// <summary>
            /// Success, token, principal name, cookie flags, ticket owner.
            /// </summary>
            public string[] SignIn(bool forms, string tenantName, string userName, string password)
            {
                return Request(tenantName, (context, scope) =>
                {
                    var result = Manager(scope, forms).SignIn(userName, password, true);
                    // Checked through AllKeys, so a response without the forms cookie yields null
                    // and the empty strings below.
                    var cookie = context.Response.Cookies.AllKeys.Contains(FormsAuthentication.FormsCookieName) ? context.Response.Cookies[FormsAuthentication.FormsCookieName] : null;
                    return new[] { result.Success.ToString(), result.Data ?? "", context.User?.Identity.Name ?? "",
                        cookie == null ? "" : (cookie.Secure ? "Secure " : "") + (cookie.HttpOnly ? "HttpOnly" : ""),
                        cookie == null ? "" : "ticket of " + CustomIdentity.FromJson(FormsAuthentication.Decrypt(cookie.Value).UserData).Name };
                });
            }

            /// <summary>
            /// Token manager: result and principal name; forms manager: result and tenant of the scope.
            /// </summary>
            public string[] SignInWithToken(string tenantName, string json)
            {
                return Request(tenantName, (context, scope) =>
                {
                    // The name is read between the two sign-ins, so it reflects the principal set
                    // by the token manager.
                    bool jwt = Manager(scope, false).SignIn(json);
                    string name = context.User.Identity.Name;
                    bool forms = Manager(scope, true).SignIn(json);
                    return new[] { jwt.ToString(), name, forms.ToString(), scope.Resolve<Ghost.Core.ITenantManager>().GetTenantName() };
                });
            }

            /// <summary>
            /// For each manager: whether the user is still signed in, and how many request cookies are left.
            /// </summary>
            public string[] SignOut(string tenantName)
            {
                // Runs the token manager first and then the forms manager. Before each one it
                // seeds a signed-in user and two request cookies, so each sign-out is checked on
                // its own.
                return Request(tenantName, (context, scope) => new[] { false, true }.Select(forms =>
                {
                    context.User = new CustomPrincipal(new CustomIdentity { Name = "jdoe", IsAuthenticated = true });
                    context.Request.Cookies.Add(new HttpCookie(FormsAuthentication.FormsCookieName, "ticket"));
                    context.Request.Cookies.Add(new HttpCookie("Login", "1"));
                    Manager(scope, forms).SignOut();
                    // The count covers all request cookies left after sign-out, including the two
                    // seeded just above.
                    return (context.User.Identity.IsAuthenticated ? "signed in " : "anonymous ") + context.Request.Cookies.Count;
                }).ToArray());
            }
        }
    }
}
