/*
 * Describes one scenario: its name, description and content, version and active-version numbers,
 * charge type and price, expected daily count, time and cost, working threshold, three mail
 * recipient lists and last publish time, plus its links to owners, tags, robots, archived
 * versions, external name/value data and files.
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
    /// A published scenario. OldVersions keeps each replaced version as an ArchivedScenario.
    /// </summary>
    public class Scenario : BaseEntity
    {
        /// <summary>
        /// Every collection starts empty, so a new scenario can take owners, tags, robots,
        /// versions, data and files with Add at once, without a null check.
        /// </summary>
        public Scenario()
        {
            Owners = new List<User>();
            Tags = new List<Tag>();
            Robots = new List<Robot>();
            OldVersions = new List<ArchivedScenario>();
            ScenarioExternalDatas = new List<ScenarioExternalData>();
            Files = new List<ScenarioFile>();
        }

        public string Name { get; set; }

        public string Description { get; set; }

        public string Content { get; set; }

        /// <summary>
        /// Version and ActiveVersion are separate numbers; nothing here keeps them equal.
        /// </summary>
        public int Version { get; set; }

        public int ActiveVersion { get; set; }

        public ScenarioChargeType ChargeType { get; set; }

        public double Price { get; set; }

        public bool IsNewRpaPeriod { get; set; }

        public DateTime LastPublishDate { get; set; }

        public double ExpectedDailyProcessCount { get; set; }

        public int ExpectedProcessTime { get; set; }

        public decimal ExpectedProcessCost { get; set; }

        public string InfoMailSendTo { get; set; }

        public string ErrorMailSendTo { get; set; }

        public string VersionMailSendTo { get; set; }

        public int WorkingThreshold { get; set; }

        public virtual ICollection<User> Owners { get; set; }

        public virtual ICollection<Tag> Tags { get; set; }

        public virtual ICollection<Robot> Robots { get; set; }

        public virtual ICollection<ArchivedScenario> OldVersions { get; set; }

        public virtual ICollection<ScenarioExternalData> ScenarioExternalDatas { get; set; }

        public virtual ICollection<ScenarioFile> Files { get; set; }
    }
}
