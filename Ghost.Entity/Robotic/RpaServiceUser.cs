using Ghost.Entity.Base;
using System.Collections.Generic;

namespace Ghost.Entity.Robotic
{
    /// <summary>
    /// The Windows service of a machine; its robots point at it through RpaServiceUser_Id.
    /// </summary>
    public class RpaServiceUser : BaseEntity
    {
        public RpaServiceUser()
        {
            Robots = new List<Robot>();
        }

        public string MachineName { get; set; }

        public virtual ICollection<Robot> Robots { get; set; }
    }
}
