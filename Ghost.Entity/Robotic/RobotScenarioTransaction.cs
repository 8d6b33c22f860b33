using Ghost.Entity.Base;
using System;

namespace Ghost.Entity.Robotic
{
    /// <summary>
    /// One run of a scenario on a robot. EndDate stays null while the run goes on.
    /// </summary>
    public class RobotScenarioTransaction : BaseEntity
    {
        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public string Message { get; set; }

        public bool IsError { get; set; }

        public int SuccessProcessCount { get; set; }

        public virtual Robot Robot { get; set; }

        public virtual Scenario Scenario { get; set; }
    }
}
