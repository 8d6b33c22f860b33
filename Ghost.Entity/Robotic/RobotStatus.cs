using Ghost.Entity.Base;

namespace Ghost.Entity.Robotic
{
    /// <summary>
    /// The last status text of a robot (Robot.RobotStatus).
    /// </summary>
    public class RobotStatus : BaseEntity
    {
        public string Status { get; set; }
    }
}
