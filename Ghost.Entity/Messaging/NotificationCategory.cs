/*
 * Holds a named category with a description and its subscribed users; Users starts as an empty
 * list, so users can be added before the category is saved.
 */
using Ghost.Entity.Base;
using Ghost.Entity.Membership;
using System.Collections.Generic;

namespace Ghost.Entity.Messaging
{
    /// <summary>
    /// A category users subscribe to (NotificationCategoryUsers).
    /// </summary>
    public class NotificationCategory : BaseEntity
    {
        public NotificationCategory()
        {
            Users = new List<User>();
        }

        public string Name { get; set; }

        public string Desription { get; set; }

        public virtual ICollection<User> Users { get; set; }
    }
}
