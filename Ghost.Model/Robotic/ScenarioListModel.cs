/*
 * One scenario as listed: content, run count, charge type, active and current version numbers,
 * price, tag names, cost estimates, active flag, and insert and last publish times.
 */
using Ghost.Core.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Ghost.Model.Robotic
{
    public class ScenarioListModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Content { get; set; }
        public string Description { get; set; }
        public int NumberOfRuns { get; set; }
        public ScenarioChargeType ChargeType { get; set; }
        public int ActiveVersion { get; set; }
        public int Version { get; set; }
        public double Price { get; set; }
        public List<string> TagNamesList{ get; set; }
        /// <summary>
        /// The display labels give the units: process time in seconds, cost per minute in Turkish
        /// lira.
        /// </summary>
        [DisplayName("Tahmini günlük işlem adedi")]
        public int ExpectedDailyProcessCount { get; set; }
        [DisplayName("Bir işlem için geçen süre (sn)")]
        public int ExpectedProcessTime { get; set; }
        /// <summary>
        /// Decimal here, while Price is a double.
        /// </summary>
        [DisplayName("1 dakika maliyeti (₺)")]
        public decimal ExpectedProcessCost { get; set; }
        [DisplayName("Aktif mi?")]
        public bool IsActive { get; set; }
        /// <summary>
        /// Non-nullable, so an unset time reads as DateTime.MinValue.
        /// </summary>
        public DateTime InsertedDate { get; set; }
        public DateTime LastPublishDate { get; set; }
    }
}
