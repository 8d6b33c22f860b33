/*
 * Signs users in by issuing a JSON Web Token instead of a cookie. SignIn(userName, password,
 * rememberMe) runs the same user lookup, LDAP or BCrypt check and CustomIdentity build as the
 * forms manager, then returns a JwtManager token in Result.Data for the client to send back.
 * Last-login data is stored and committed only after the check passes. SignIn(token) rebuilds the
 * identity from JSON and sets it as the current principal when it is authenticated, without
 * touching the tenant, and SignOut clears forms-cookie state and resets the principal.
 */
using Ghost.Core;
using Ghost.Core.Data;
using Ghost.Core.Helpers;
using Ghost.Core.Paging;
using Ghost.Core.Security;
using Ghost.Core.Types;
using Ghost.Entity.Membership;
using Ghost.Repository.Membership;
using Ghost.Service.Infrastructure;
using Ghost.Service.Membership;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Ghost.Core.Logging;
using Ghost.Repository.Infrastructure;

namespace Ghost.Service.Security
{
    public class JwtAuthenticationManager : IAuthenticationService
    {
        private readonly IUserRepository _userRepository;
        /// <summary>
        /// Captured from HttpContext.Current at construction and used for the request's user agent,
        /// address and cookies, which ties the instance to that request.
        /// </summary>
        private readonly HttpContext _httpContext;
        private readonly ICryptography _cryptography;
        private readonly IConfigurationService _configurationService;
        private readonly IUnitOfWork _unitOfWork;
        private readonly IRoleRepository _roleRepository;
        private readonly ITenantManager _tenantManager;
        private readonly Ghost.Service.Membership.IPermissionService _permissionService;
      

        public JwtAuthenticationManager(IUserRepository userRepository, ICryptography cryptography, IConfigurationService configurationService, IUnitOfWork unitOfWork, IRoleRepository roleRepository, ITenantManager tenantManager, Ghost.Service.Membership.IPermissionService permissionService)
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

            // Deleted and inactive accounts are filtered out and get the same message as unknown
            // names; Success is not set on this path.
            User _user = _userRepository.First(p => p.UserName == userName && p.IsDeleted == false && p.IsActive == true);

            if (_user == null)
            {
                r.Message = "Kullanıcı sistemde bulunamadı!";
                 return r;
            }

            bool passwordVerified = false;

            // An LDAP user's stored Password is ignored and the directory at LdapAddress decides;
            // otherwise a null stored hash fails without calling BCrypt.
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

            // The identity is filled only once the password is verified, so the token always
            // carries IsAuthenticated true, the role names and the current request's tenant name.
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

            // The token lives 43200 minutes (30 days); rememberMe has no effect on it.
            string token = JwtManager.GenerateToken(_identity, 43200);

            // No principal is set on the context during this sign-in; the caller gets only the
            // token, and the last-login data is saved.
            _user.LastLoginDate = DateTime.Now;
            _user.LastLoginBrowserInfo = _httpContext.Request.UserAgent;
            _user.LastLoginIpInfo = _httpContext.Request.UserHostAddress;

            // The token is the only output of a successful sign-in; failing paths return before
            // Data is set.
            r.Data = token;

            _userRepository.Update(_user);
            _unitOfWork.Commit();

            // Always true at this point, since every failing case has already returned.
            r.Success = _identity.IsAuthenticated;
            return r;
        }

        public Result<string> SignIn(string userName, bool rememberMe)
        {

            // Returns an empty Result without any lookup.
            return new Result<string>();
        }

        public bool SignIn(string token)
        {
            // The principal is replaced only when the parsed identity is authenticated; otherwise
            // the current user is left as it was.
            ICustomIdentity _identity = CustomIdentity.FromJson(token);
            if (_identity.IsAuthenticated)
            {
                HttpContext.Current.User = new CustomPrincipal(_identity);
            }

            return _identity.IsAuthenticated;
        }

        public void SignOut()
        {
            // FormsAuthentication.SignOut runs only if the request carried the forms cookie.
            if (_httpContext.Request.Cookies[System.Web.Security.FormsAuthentication.FormsCookieName] != null)
            {
                System.Web.Security.FormsAuthentication.SignOut();
                _httpContext.Request.Cookies.Remove(System.Web.Security.FormsAuthentication.FormsCookieName);
            }

            // The principal becomes an anonymous identity with no roles for the rest of this
            // request.
            _httpContext.User = new System.Security.Principal.GenericPrincipal(new System.Security.Principal.GenericIdentity(string.Empty), new string[] { });

            if (_httpContext.Request.Cookies["Login"] != null)
            {
                _httpContext.Request.Cookies.Remove("Login");
            }


        }
    }
}
