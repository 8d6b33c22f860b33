/*
 * Entity for a tag with an optional parent tag and many-to-many links to users, robots, scenarios,
 * definitions and queue data. The constructor starts every collection empty, so links can be added
 * to a new tag before it is saved, without null checks.
 */
using Ghost.Entity.Base;
using Ghost.Entity.Membership;
using Ghost.Entity.Robotic;
using Ghost.Entity.Work;
using System.Collections.Generic;

namespace Ghost.Entity.Common
{
    /// <summary>
    /// A tag. MainTag is the optional parent tag (column MainTag_Id).
    /// </summary>
    public class Tag : BaseEntity
    {
        public Tag()
        {
            Users = new List<User>();
            Robots = new List<Robot>();
            Scenarios = new List<Scenario>();
            Definitions = new List<Definition>();
            QueueDatas = new List<QueueData>();
        }

        public string Name { get; set; }

        public virtual Tag MainTag { get; set; }

        public virtual ICollection<User> Users { get; set; }

        public virtual ICollection<Robot> Robots { get; set; }

        public virtual ICollection<Scenario> Scenarios { get; set; }

        public virtual ICollection<Definition> Definitions { get; set; }

        /// <summary>
        /// GhostContext maps this collection through the QueueDataTags join table, with
        /// QueueData_Id and Tag_Id.
        /// </summary>
        public virtual ICollection<QueueData> QueueDatas { get; set; }
    }
}
