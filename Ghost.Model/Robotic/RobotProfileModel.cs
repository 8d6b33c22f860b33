/*
 * Gathers a robot's settings, run counters and related lists into one object. Unlike
 * RobotCreateModel, it carries NtUserName but no password, and it adds counts such as NumberOfRuns
 * and NumberOfErrors.
 */
using Ghost.Core.Enums;
using Ghost.Model.Common;
using System;
using System.Collections.Generic;

namespace Ghost.Model.Robotic
{
    public class RobotProfileModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public RobotType RobotType { get; set; }
        public string NtUserName { get; set; }
        public DateTime? ActivationDate { get; set; }
        public string Machine { get; set; }
        public DateTime? NextRunTime { get; set; }
        public DateTime? LastRunTime { get; set; }
        public int NumberOfRuns { get; set; }
        public int SuccessProcessCount { get; set; }
        public int NumberOfErrors { get; set; }
        /// <summary>
        /// TimeOfRuns is kept as text rather than a time type, so any formatting happens where it
        /// is filled.
        /// </summary>
        public string TimeOfRuns { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
        public string MacAddress { get; set; }
        public string Domain { get; set; }
        public string LicenseKey { get; set; }
        public string Version { get; set; }
        /// <summary>
        /// None of the collections are initialized here, so each stays null until it is set.
        /// </summary>
        public IList<RobotActionListModel> RobotActions { get; set; }
        public IList<NameValueModel> ScheduledJobs { get; set; }
        public IList<NameValueModel> PeriodicJobs { get; set; }

        public List<RobotScenarioTransactionListModel> RobotScenarioTransactionListModel { get; set; }


    }
}
