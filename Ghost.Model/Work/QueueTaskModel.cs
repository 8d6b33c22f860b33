using Ghost.Core.Enums;

namespace Ghost.Model.Work
{
    /// <summary>
    /// A queue task as handed to its robot.
    /// </summary>
    public class QueueTaskModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Message { get; set; }
        public QueueTaskStatus Status { get; set; }
        public int RobotId { get; set; }
    }
}
