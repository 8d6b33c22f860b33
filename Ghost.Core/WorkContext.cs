using System.Web;
using Ghost.Core.Helpers;
using Ghost.Core.Security;

namespace Ghost.Core
{
    /// <summary>
    /// In a web request the current user is the CustomIdentity of HttpContext.Current.User.
    /// Elsewhere (console, Windows service, self-hosted API) it is the identity set on this
    /// instance after a sign-in; register it once per lifetime scope.
    /// </summary>
    public class WorkContext : IWorkContext
    {
        private CustomIdentity _currentUser;

        public CustomIdentity CurrentUser
        {
            get
            {
                var httpContext = HttpContext.Current;
                if (httpContext != null && httpContext.User != null)
                    return httpContext.User.Identity.GetCustomIdentity();

                return _currentUser;
            }
            set { _currentUser = value; }
        }
    }
}
