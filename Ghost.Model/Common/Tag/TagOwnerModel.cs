/*
 * Groups two user lists, Users and Owners, for tag ownership.
 */
using Ghost.Model.Membership;

namespace Ghost.Model.Common.Tag
{

    public class TagOwnerModel
    {
        public List<UserListModel> Users { get; set; }
        public List<UserListModel> Owners { get; set; }
    }
}
