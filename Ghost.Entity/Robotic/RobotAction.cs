using Ghost.Entity.Base;

namespace Ghost.Entity.Robotic
{
    /// <summary>
    /// An action a robot reported. ScenarioId is a plain column, not a navigation.
    /// </summary>
    public class RobotAction : BaseEntity
    {
        public string Type { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public int? ScenarioId { get; set; }

        public virtual Robot Robot { get; set; }
    }
}
