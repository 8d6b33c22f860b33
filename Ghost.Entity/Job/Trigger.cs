/*
 * Holds a scheduled job: a cron expression, the scenario it starts, the robots it targets, the
 * days it skips and its log lines, along with run flags and the last run's status, start and end
 * times.
 */
using Ghost.Entity.Base;
using Ghost.Entity.Robotic;
using System;
using System.Collections.Generic;

namespace Ghost.Entity.Job
{
    /// <summary>
    /// A cron trigger that starts a scenario on its robots (TriggerRobots).
    /// </summary>
    public class Trigger : BaseEntity
    {
        /// <summary>
        /// The collections start as empty lists, so robots, excluded days and logs can be added to
        /// a new trigger before it is saved, with no null checks.
        /// </summary>
        public Trigger()
        {
            Robots = new List<Robot>();
            ExcludedDays = new List<TriggerExcludedDay>();
            Logs = new List<TriggerLog>();
        }

        public string Name { get; set; }

        public string Cron { get; set; }

        public string HangfireInformations { get; set; }

        public string LastStatus { get; set; }

        public bool QueueNextTriggerIfNotReady { get; set; }

        public bool RunNextTriggerIfReady { get; set; }

        public bool StopAfterMaxInterval { get; set; }

        public int StopAfterMaxIntervalDays { get; set; }

        public int StopAfterMaxIntervalHours { get; set; }

        public int StopAfterMaxIntervalMinutes { get; set; }

        /// <summary>
        /// These three dates are nullable and stay null until a value is set.
        /// </summary>
        public DateTime? TriggerTime { get; set; }

        public DateTime? LastStartDate { get; set; }

        public DateTime? LastEndDate { get; set; }

        public virtual Scenario Scenario { get; set; }

        public virtual ICollection<Robot> Robots { get; set; }

        public virtual ICollection<TriggerExcludedDay> ExcludedDays { get; set; }

        public virtual ICollection<TriggerLog> Logs { get; set; }
    }
}
