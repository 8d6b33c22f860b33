/*
 * Declares the role service. It has audit-logged insert, update and delete, reads roles as a paged
 * list, singly or as a string dictionary, and replaces a role's permissions.
 */
using Ghost.Core.Attributes;
using Ghost.Core.Types;
using Ghost.Model.Membership;
using Ghost.Model.Membership.Role;
using System.Collections.Generic;

namespace Ghost.Service.Membership
{
    public interface IRoleService
    {
        [AuditLog]
        Result Insert(RoleCreateModel model);
        [AuditLog]
        Result Update(RoleUpdateModel model);
        [AuditLog]
        Result Delete(int id);
        Result<IEnumerable<RoleListModel>> GetRoles(int pageNumber);
        Result<RoleUpdateModel> GetRole(int id);
        Result<Dictionary<string, string>> GetRolesDictionary();
        /// <summary>
        /// Takes a single RolePermissionModel and is audit logged.
        /// </summary>
        [AuditLog]
        Result UpdateRolePermissions(RolePermissionModel rolePermissionModel);
    }
}
