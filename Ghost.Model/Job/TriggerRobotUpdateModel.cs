using System;

namespace Ghost.Model.Job
{
    /// <summary>
    /// Status and last run times reported for a robot.
    /// </summary>
    public class TriggerRobotUpdateModel
    {
        public int Id { get; set; }
        public DateTime? LastStartDate { get; set; }
        public DateTime? LastEndDate { get; set; }
        public string Status { get; set; }
    }
}
