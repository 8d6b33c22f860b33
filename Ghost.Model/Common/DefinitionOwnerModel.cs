/*
 * Groups two user lists, Users and Owners, for definition ownership.
 */
using Ghost.Model.Membership;

namespace Ghost.Model.Common
{
    public class DefinitionOwnerModel
    {
        public List<UserListModel> Users { get; set; }
        public List<UserListModel> Owners { get; set; }
    }
}
