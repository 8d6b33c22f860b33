using Ghost.Core.Enums;
using Ghost.Entity.Base;
using Ghost.Entity.Robotic;

namespace Ghost.Entity.Work
{
    /// <summary>
    /// A task sent to a robot.
    /// </summary>
    public class QueueTask : BaseEntity
    {
        public string Name { get; set; }

        public string Message { get; set; }

        public QueueTaskStatus Status { get; set; }

        public virtual Robot Robot { get; set; }
    }
}
