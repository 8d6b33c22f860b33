using Ghost.Entity.Base;
using Ghost.Entity.Membership;
using System.Collections.Generic;

namespace Ghost.Entity.Common
{
    /// <summary>
    /// A named value shared with the users and tags it is linked to.
    /// </summary>
    public class Definition : BaseEntity
    {
        public Definition()
        {
            Tags = new List<Tag>();
            Users = new List<User>();
        }

        public string Name { get; set; }

        public string Value { get; set; }

        public bool IsEncrypted { get; set; }

        public virtual ICollection<Tag> Tags { get; set; }

        public virtual ICollection<User> Users { get; set; }
    }
}
