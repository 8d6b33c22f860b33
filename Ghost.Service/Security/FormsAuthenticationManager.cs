/*
 * Signs users in with ASP.NET forms authentication. SignIn(userName, password, rememberMe) finds
 * an active, non-deleted user and verifies the password either against LDAP or against a BCrypt
 * hash. It then builds a CustomIdentity, sets it as the request principal and writes an encrypted
 * forms ticket cookie that carries the identity as JSON, and finally stores last-login browser and
 * IP data through the unit of work. SignIn(token) restores an identity from JSON on a later
 * request and also applies its tenant name, while SignOut clears forms-cookie state and replaces
 * the principal with an empty one. The HttpContext is captured once at construction, so an
 * instance belongs to the request that built it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Ghost.Repository.Membership;
using Ghost.Core.Data;
using Ghost.Core.Types;
using Ghost.Core.Security;
using Ghost.Entity.Membership;
using Ghost.Core.Helpers;
using Ghost.Core.Paging;
using Ghost.Service.Membership;
using Ghost.Service.Infrastructure;
using Ghost.Core;
using Ghost.Core.Logging;
using Ghost.Repository.Infrastructure;

namespace Ghost.Service.Security
{
    /// <summary>
    /// Forms authentication method implementation
    /// </summary>
    public class FormsAuthenticationManager : IAuthenticationService
    {
        private readonly IUserRepository _userRepository;
        /// <summary>
        /// Taken from HttpContext.Current when the object is built; every sign-in and sign-out step
        /// reads and writes this same request and response, so an instance must not be reused
        /// across requests.
        /// </summary>
        private readonly HttpContext _httpContext;
        private readonly ICryptography _cryptography;
        private readonly IConfigurationService _configurationService;
        private readonly IUnitOfWork _unitOfWork;
        private readonly IRoleRepository _roleRepository;
        private readonly ITenantManager _tenantManager;
        private readonly Ghost.Service.Membership.IPermissionService _permissionService;
   

        public FormsAuthenticationManager(IUserRepository userRepository, ICryptography cryptography, IConfigurationService configurationService, IUnitOfWork unitOfWork, IRoleRepository roleRepository, ITenantManager tenantManager, Ghost.Service.Membership.IPermissionService permissionService)
        {
            _userRepository = userRepository;
            _cryptography = cryptography;
            _configurationService = configurationService;
            _unitOfWork = unitOfWork;
            _httpContext = HttpContext.Current;
            _roleRepository = roleRepository;
            _tenantManager = tenantManager;
            _permissionService = permissionService;
           
        }

        public Result<string> SignIn(string userName, string password, bool rememberMe)
        {
            Result<string> r = new Result<string>();
            CustomIdentity _identity = new CustomIdentity();

            // Only active, non-deleted users can sign in; a deleted or inactive account gets the
            // same message as an unknown user name, and Success is not set on this path.
            User _user = _userRepository.First(p => p.UserName == userName && p.IsDeleted == false && p.IsActive == true);

            if (_user == null)
            {
                r.Message = "Kullanıcı sistemde bulunamadı!";
                return r;
            }

            bool passwordVerified = false;

            // For LDAP users the directory at the configured LdapAddress decides and the stored
            // Password is ignored; for others a null stored hash counts as a failed check without
            // reaching BCrypt.
            if (_user.IsLdapLogin)
            {
                var ldapAddress = _configurationService.Get("LdapAddress").Data.Value;
                passwordVerified = LdapHelper.IsAuthenticated(ldapAddress, userName, password);
            }
            else
            {
                passwordVerified = _user.Password != null && BCrypt.Net.BCrypt.Verify(password, _user.Password);
            }


            if (!passwordVerified)
            {
                r.Message = "Password is Invalid!";
                return r;
            }

            // The identity is filled only after the password check, so every identity that reaches
            // the ticket has IsAuthenticated true; TenantName comes from the tenant manager for
            // this request, not from the user record.
            _identity.IsAuthenticated = true;
            _identity.UserId = _user.Id;
            _identity.Name = _user.UserName;
            _identity.IntegrationUserName = _user.IntegrationUserName;
            _identity.FirstName = _user.FirstName;
            _identity.LastName = _user.LastName;
            _identity.EmailAddress = _user.EmailAddress;
            _identity.TenantName = _tenantManager.GetTenantName();
            _identity.Roles = _user.Roles.Select(p => p.Name).ToArray();
            int[] userRoleIds = _user.Roles.Select(t => t.Id).ToArray();

            // Setting the principal makes the user visible to the rest of this request; later
            // requests depend on the ticket cookie built next.
            _httpContext.User = new CustomPrincipal(_identity);
            // The ticket expires one hour after issue whatever rememberMe is, which only sets
            // isPersistent; the whole identity travels as JSON in userData, encrypted by
            // FormsAuthentication.
            string _ticket = System.Web.Security.FormsAuthentication.Encrypt(
     new System.Web.Security.FormsAuthenticationTicket(
              version: 1,
              name: _identity.Name,
              issueDate: DateTime.Now,
              expiration: DateTime.Now.AddHours(1.00),
              isPersistent: rememberMe,
              userData: _identity.ToJson(),
              cookiePath: System.Web.Security.FormsAuthentication.FormsCookiePath));


            // With Secure set the browser sends the cookie only over HTTPS, and HttpOnly keeps it
            // out of reach of page scripts.
            var _cookie = new HttpCookie(System.Web.Security.FormsAuthentication.FormsCookieName, _ticket)
            {
                Path = System.Web.Security.FormsAuthentication.FormsCookiePath,
                HttpOnly = true,
                Secure = true
            };
            
                        // Without rememberMe the cookie has no Expires and lasts only for the
                        // browser session; with it, the cookie is kept for one hour, the same span
                        // as the ticket.
                        if (rememberMe)
                        {
                            _cookie.Expires = DateTime.Now.AddHours(1.00);
                        }

                        _httpContext.Response.Cookies.Add(_cookie);

                        // Last-login time, user agent and client address are saved only on a
                        // successful sign-in, after the cookie has been added to the response.
                        _user.LastLoginDate = DateTime.Now;
                        _user.LastLoginBrowserInfo = _httpContext.Request.UserAgent;
                        _user.LastLoginIpInfo = _httpContext.Request.UserHostAddress;


                        _userRepository.Update(_user);
                        _unitOfWork.Commit();

            // Always true here, since every failing path returned earlier; Data stays unset
            // because this flow hands the user a cookie rather than a token.
            r.Success = _identity.IsAuthenticated;
            return r;
        }

        

        public Result<string> SignIn(string userName, bool rememberMe)
        {

            // Returns an empty Result without looking up or signing in anyone.
            return new Result<string>();
        }

        public bool SignIn(string token)
        {
            // The cast expects FromJson to yield a CustomIdentity; the tenant name is applied
            // before the IsAuthenticated check, so even an unauthenticated identity switches the
            // tenant for this request.
            CustomIdentity _identity = (CustomIdentity)CustomIdentity.FromJson(token);

            _tenantManager.SetTenantName(_identity.TenantName);

            if (_identity.IsAuthenticated)
            {
                // Uses HttpContext.Current rather than the captured context, so it acts on
                // whichever request is running at call time.
                HttpContext.Current.User = new CustomPrincipal(_identity);
            }

            return _identity.IsAuthenticated;
        }

        public void SignOut()
        {
            // FormsAuthentication.SignOut is called only when the request carried the forms
            // cookie.
            if (_httpContext.Request.Cookies[System.Web.Security.FormsAuthentication.FormsCookieName] != null)
            {
                System.Web.Security.FormsAuthentication.SignOut();
                _httpContext.Request.Cookies.Remove(System.Web.Security.FormsAuthentication.FormsCookieName);
            }

            // The principal becomes an identity with an empty name and no roles, so code reading
            // the user later in this request sees an anonymous user.
            _httpContext.User = new System.Security.Principal.GenericPrincipal(new System.Security.Principal.GenericIdentity(string.Empty), new string[] { });

            if (_httpContext.Request.Cookies["Login"] != null)
            {
                _httpContext.Request.Cookies.Remove("Login");
            }
        }

        /// <summary>
        /// Builds a permission cookie from role ids: permission names are joined with '|',
        /// compressed, then encrypted, so names Read and Write become "Read|Write" before
        /// compression. Nothing is written when the permission lookup fails.
        /// </summary>
        void SetRolePermissionCookie(int[] userRoleIds)
        {
            var result = _permissionService.GetPermissionNameListByRoleIds(userRoleIds);

            if (result.Success)
            {
                string stringPermission = string.Join("|", result.Data);
                string compressedPermissions = StringCompressorHelper.CompressString(stringPermission);

                string encryptedPermission = _cryptography.Encrypt(compressedPermissions);
                // The GHOST.RP cookie lasts seven days, independently of the one-hour forms
                // ticket.
                HttpCookie _cookiePermission = new HttpCookie("GHOST.RP", encryptedPermission)
                {
                    Expires = DateTime.Now.AddDays(7)
                };

                // Any GHOST.RP cookie on the incoming request is dropped from the request
                // collection before the new one goes on the response.
                if (_httpContext.Request.Cookies["GHOST.RP"] != null)
                {
                    _httpContext.Request.Cookies.Remove("GHOST.RP");
                }

                _httpContext.Response.Cookies.Add(_cookiePermission);
            }
        }
    }
}
