using System;

namespace Ghost.Model.Job
{
    /// <summary>
    /// A trigger's status and last run times as a robot reports them; Id is the trigger's.
    /// </summary>
    public class TriggerRobotUpdateModel
    {
        public int Id { get; set; }
        public DateTime? LastStartDate { get; set; }
        public DateTime? LastEndDate { get; set; }
        public string Status { get; set; }
    }
}
