/*
 * Input to create a robot-scenario transaction: robot and scenario ids with start and end times,
 * each labeled for display.
 */
using System;
using System.ComponentModel;

namespace Ghost.Model.Robotic.RobotScenarioTransaction
{
    public class RobotScenarioTransactionCreateModel
    {
        [DisplayName("Robot")]
        public int RobotId { get; set; }
        [DisplayName("Senaryo")]
        public int ScenarioId { get; set; }
        [DisplayName("Başlangıç Zamanı")]
        public DateTime StartDate { get; set; }
        [DisplayName("Bitiş Zamanı")]
        public DateTime EndDate { get; set; }
    }
}
