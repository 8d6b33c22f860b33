/*
 * One robot as shown in lists: identity, run schedule and totals, type, status and active flag,
 * then license-related fields and the robot's tag names.
 */
using Ghost.Core.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Ghost.Model.Robotic
{
    public class RobotListModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string NtUserName { get; set; }
        /// <summary>
        /// The nullable dates stay null when no value is set.
        /// </summary>
        public DateTime? ActivationDate { get; set; }
        public string Machine { get; set; }
        public DateTime? NextRunTime { get; set; }
        public DateTime? LastRunTime { get; set; }
        /// <summary>
        /// TimeOfRuns is a double total and NumberOfRuns an int count.
        /// </summary>
        public double TimeOfRuns { get; set; }
        public int NumberOfRuns { get; set; }
        public RobotType RobotType { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// A plain int, so 0 when no scenario id is set.
        /// </summary>
        public int RunningScenarioId { get; set; }
        public string Description { get; set; }
        [DisplayName("Aktif mi?")]
        public bool IsActive { get; set; }

        #region License Related

        public string MacAddress { get; set; }

        public string Domain { get; set; }

        public string LicenseKey { get; set; }

        /// <summary>
        /// License is a string kept apart from LicenseKey.
        /// </summary>
        public string License { get; set; }

        public string PublicKey { get; set; }

        public string Version { get; set; }

        #endregion
        #region Filter

        /// <summary>
        /// The names of the robot's tags.
        /// </summary>
        public List<string> TagNamesList { get; set; }
        #endregion Filter
    }
}
