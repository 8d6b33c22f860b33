/*
 * Holds two UserListModel lists, Users and Owners; neither is initialized, so both start null.
 */
using Ghost.Model.Membership;
using System.Collections.Generic;

namespace Ghost.Model.Robotic
{
    public class MethodOwnerModel
    {
        public List<UserListModel> Users { get; set; }

        public List<UserListModel> Owners { get; set; }
    }
}
