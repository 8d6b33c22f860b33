/*
 * Holds a named permission with a description; Roles starts as an empty list, so roles can be
 * linked to a new permission directly.
 */
using Ghost.Entity.Base;
using System.Collections.Generic;

namespace Ghost.Entity.Membership
{
    /// <summary>
    /// A permission granted through roles (RolePermissions).
    /// </summary>
    public class Permission : BaseEntity
    {
        public Permission()
        {
            Roles = new List<Role>();
        }

        public string Name { get; set; }

        public string Description { get; set; }

        public virtual ICollection<Role> Roles { get; set; }
    }
}
