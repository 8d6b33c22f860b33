/*
 * Pairs a role id with a list of selected permission ids.
 */
using System.Collections.Generic;

namespace Ghost.Model.Membership.Role
{
    public class RolePermissionModel
    {
        public int RoleId { get; set; }
        public List<int> SelectedPermissionIds { get; set; }
    }
}
