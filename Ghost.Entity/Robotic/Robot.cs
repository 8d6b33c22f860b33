/*
 * Holds a robot's machine and network identity, run times, type, mail recipients, version and
 * license data. It links the robot to its service user, status, tags, owners, scenarios, actions
 * and scenario transactions. The constructor gives all five collections an empty list, so links
 * can be added to a new robot before saving, while RpaServiceUser and RobotStatus stay null until
 * set.
 */
using Ghost.Core.Enums;
using Ghost.Entity.Base;
using Ghost.Entity.Common;
using Ghost.Entity.Membership;
using System;
using System.Collections.Generic;

namespace Ghost.Entity.Robotic
{
    /// <summary>
    /// A robot machine. Tags, owners and scenarios are many-to-many (TagRobots, RobotUsers,
    /// ScenarioRobots).
    /// </summary>
    public class Robot : BaseEntity
    {
        public Robot()
        {
            Tags = new List<Tag>();
            Owners = new List<User>();
            Scenarios = new List<Scenario>();
            Actions = new List<RobotAction>();
            Transactions = new List<RobotScenarioTransaction>();
        }

        public string Name { get; set; }

        public string Machine { get; set; }

        /// <summary>
        /// NextRunTime, LastRunTime and ActivationDate are nullable and stay null until a value is
        /// set.
        /// </summary>
        public DateTime? NextRunTime { get; set; }

        public DateTime? LastRunTime { get; set; }

        public DateTime? ActivationDate { get; set; }

        public string Description { get; set; }

        public RobotType RobotType { get; set; }

        public string Domain { get; set; }

        public string NtUser { get; set; }

        public string NtPassword { get; set; }

        public string MacAddress { get; set; }

        public string LicenseKey { get; set; }

        public string InfoMailSendTo { get; set; }

        public string ErrorMailSendTo { get; set; }

        /// <summary>
        /// WorkingThreshold is a non-nullable int, so a robot saved without one stores 0.
        /// </summary>
        public int WorkingThreshold { get; set; }

        public string Version { get; set; }

        public string License { get; set; }

        public string PublicKey { get; set; }

        public virtual RpaServiceUser RpaServiceUser { get; set; }

        public virtual RobotStatus RobotStatus { get; set; }

        public virtual ICollection<Tag> Tags { get; set; }

        public virtual ICollection<User> Owners { get; set; }

        public virtual ICollection<Scenario> Scenarios { get; set; }

        public virtual ICollection<RobotAction> Actions { get; set; }

        public virtual ICollection<RobotScenarioTransaction> Transactions { get; set; }
    }
}
