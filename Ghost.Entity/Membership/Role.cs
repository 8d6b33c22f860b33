using Ghost.Entity.Base;
using System.Collections.Generic;

namespace Ghost.Entity.Membership
{
    /// <summary>
    /// A role; the seed adds the built-in ones.
    /// </summary>
    public class Role : BaseEntity
    {
        public Role()
        {
            Permissions = new List<Permission>();
            Users = new List<User>();
        }

        public string Name { get; set; }

        public virtual ICollection<Permission> Permissions { get; set; }

        public virtual ICollection<User> Users { get; set; }
    }
}
