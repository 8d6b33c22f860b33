/*
 * A permission row plus a HasGivenRoleId flag for a role.
 */
namespace Ghost.Model.Membership
{
    public class PermissionListByOwnershipOfRoleIdModel : PermissionListModel
    {
        public bool HasGivenRoleId { get; set; }
    }
}
