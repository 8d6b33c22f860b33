using System.Security.Principal;

namespace Ghost.Core.Security
{
    /// <summary>
    /// Principal set on the HttpContext for a signed-in Ghost user.
    /// </summary>
    public class CustomPrincipal : IPrincipal
    {
        private readonly ICustomIdentity _identity;

        public CustomPrincipal(ICustomIdentity identity)
        {
            _identity = identity;
        }

        public IIdentity Identity
        {
            get { return _identity; }
        }

        public bool IsInRole(string role)
        {
            return _identity.IsInRole(role);
        }
    }
}
