/*
 * Maps a user activity record for Entity Framework: plain string columns hold who acted, where and
 * what, and two virtual navigations tie the row to a Scenario and a User.
 */
using Ghost.Entity.Base;
using Ghost.Entity.Membership;

namespace Ghost.Entity.Robotic
{
    /// <summary>
    /// An activity a user performed on a machine, optionally within a scenario.
    /// </summary>
    public class UserAction : BaseEntity
    {
        public string NtUser { get; set; }

        public string Machine { get; set; }

        public string ActivityTitle { get; set; }

        public string ActivityDescription { get; set; }

        public string ActivityType { get; set; }

        public string Domain { get; set; }

        public string IpAddress { get; set; }

        public string MacAddress { get; set; }

        public string GhwName { get; set; }

        /// <summary>
        /// Virtual, so Entity Framework proxies can load the related row lazily.
        /// </summary>
        public virtual Scenario Scenario { get; set; }

        public virtual User User { get; set; }
    }
}
