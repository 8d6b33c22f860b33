/*
 * Holds a user's sign-in data, profile, last login details, studio run threshold and alarm and
 * mail flags. It links the user to roles, tags, scenarios, robots, notification categories,
 * definitions and methods. The constructor gives each of these seven collections an empty list, so
 * a new user can be linked to any of them before it is saved.
 */
using Ghost.Entity.Base;
using Ghost.Entity.Common;
using Ghost.Entity.Messaging;
using Ghost.Entity.Robotic;
using System;
using System.Collections.Generic;

namespace Ghost.Entity.Membership
{
    /// <summary>
    /// A user. Password holds a BCrypt hash; LDAP users sign in against the directory instead.
    /// </summary>
    public class User : BaseEntity
    {
        public User()
        {
            Roles = new List<Role>();
            Tags = new List<Tag>();
            Scenarios = new List<Scenario>();
            Robots = new List<Robot>();
            NotificationCategories = new List<NotificationCategory>();
            Definitions = new List<Definition>();
            Methods = new List<Method>();
        }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string EmailAddress { get; set; }

        public string IntegrationUserName { get; set; }

        public bool IsLdapLogin { get; set; }

        /// <summary>
        /// The last login date is nullable and stays null until a value is set; the IP and browser
        /// strings are set separately.
        /// </summary>
        public DateTime? LastLoginDate { get; set; }

        public string LastLoginIpInfo { get; set; }

        public string LastLoginBrowserInfo { get; set; }

        /// <summary>
        /// StudioRunThreshold is nullable, so it is null when no value was set; the two bool flags
        /// that follow default to false.
        /// </summary>
        public int? StudioRunThreshold { get; set; }

        public bool GenerateThresholdAlarm { get; set; }

        public bool SendAlarmMail { get; set; }

        public bool SendNotificationsByMail { get; set; }

        public virtual ICollection<Role> Roles { get; set; }

        public virtual ICollection<Tag> Tags { get; set; }

        public virtual ICollection<Scenario> Scenarios { get; set; }

        public virtual ICollection<Robot> Robots { get; set; }

        public virtual ICollection<NotificationCategory> NotificationCategories { get; set; }

        public virtual ICollection<Definition> Definitions { get; set; }

        public virtual ICollection<Method> Methods { get; set; }
    }
}
