/*
 * Declares permission calls: an audit-logged bulk insert-or-update, a read of permissions for one
 * role id, and a read of permission names for several role ids.
 */
using Ghost.Core.Attributes;
using Ghost.Core.Types;
using Ghost.Model.Membership;
using System.Collections.Generic;

#pragma warning disable CS1591
namespace Ghost.Service.Membership
{
    public interface IPermissionService
    {
        [AuditLog]
        Result InsertOrUpdateAll(IEnumerable<PermissionCreateModel> permissionCreateModels);
        Result<IEnumerable<PermissionListByOwnershipOfRoleIdModel>> GetPermissionsWithOwnershipOfGivenRoleId(int roleId);
        /// <summary>
        /// Takes an array of role ids and returns the names as a string array.
        /// </summary>
        Result<string[]> GetPermissionNameListByRoleIds(int[] roleIds);
    }
}
