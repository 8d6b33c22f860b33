/*
 * Follows the other owner models but adds a third list, TagOwners; all three lists start null.
 */
using Ghost.Model.Membership;
using System.Collections.Generic;

namespace Ghost.Model.Robotic
{
    public class ScenarioOwnerModel
    {
        public List<UserListModel> Users { get; set; }

        public List<UserListModel> Owners { get; set; }

        public List<UserListModel> TagOwners { get; set; }
    }
}
