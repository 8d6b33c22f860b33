using System;

namespace Ghost.Model.Robotic
{
    /// <summary>
    /// StartDate and EndDate are nullable, so a transaction may still be unfinished. HourCount and
    /// Hour serve the grouping by hour: Hour is an hour of the day and HourCount the runs in it.
    /// </summary>
    public class RobotScenarioTransactionListModel
    {
        public int Id { get; set; }
        public int RobotId { get; set; }
        public string RobotName { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public int SuccessProcessCount { get; set; }
        public int ErrorProcessCount { get; set; }
        public int ScenarioId { get; set; }
        public string ScenarioName { get; set; }
        public int HourCount { get; set; }
        public int Hour { get; set; }
    }
}
