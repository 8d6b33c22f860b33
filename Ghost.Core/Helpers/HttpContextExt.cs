/*
 * Casts an IIdentity to CustomIdentity and returns null when the identity is of another type.
 */
using System.Security.Principal;
using System.Web;
using Ghost.Core.Security;

namespace Ghost.Core.Helpers
{
    public static class HttpContextExt
    {
        public static CustomIdentity GetCustomIdentity(this IIdentity identity)
        {
            return (identity as CustomIdentity);
        }
    }
}
