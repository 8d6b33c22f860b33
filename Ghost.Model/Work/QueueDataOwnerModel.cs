/*
 * Holds two UserListModel lists, Users and Owners, both starting null.
 */
using Ghost.Model.Membership;
using System.Collections.Generic;

namespace Ghost.Model.Work
{
    public class QueueDataOwnerModel
    {
        public List<UserListModel> Users { get; set; }

        public List<UserListModel> Owners { get; set; }
    }
}
