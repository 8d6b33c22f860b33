/*
 * Answers role checks for the current user from the work context, returning false when there is no
 * user and letting the Admin role pass most checks.
 */
using Ghost.Core;
using Ghost.Core.Caching;
using Ghost.Core.Data;
using Ghost.Core.Helpers;
using Ghost.Core.Security;
using Ghost.Core.Types;
using Ghost.Entity.Membership;
using Ghost.Repository.Infrastructure;
using Ghost.Repository.Membership;
using Ghost.Service.Infrastructure;
using System;
using System.Linq;
using Ghost.Core.Logging;
using Ghost.Core.Extensions;

namespace Ghost.Service.Security
{
    public class PermissionService : IPermissionService
    {
        private readonly IWorkContext _workContext;

        public PermissionService(IWorkContext workContext)
        {
            _workContext = workContext;
        }

        public bool Authorize(string role)
        {
            CustomIdentity _identity = _workContext.CurrentUser;

            if (_identity == null)
            {
                return false;
            }

            // Admin passes any single-role check; with roles ["Editor"], a check for "Viewer"
            // returns false.
            return _identity.Roles.Contains("Admin") || _identity.Roles.Contains(role);
        }
        public bool Authorize(string[] roles)
        {
            CustomIdentity _identity = _workContext.CurrentUser;

            if (_identity == null)
            {
                return false;
            }

            // && binds tighter than ||, so Admin passes unless the list contains "Super User"; any
            // exact role match passes either way.
            return _identity.Roles.Contains("Admin") && !roles.Contains("Super User")|| _identity.Roles.Any(e => roles.Contains(e));
        }
    }
}
