/*
 * Queue task naming a robot; MaxLength rejects names over 50 characters, while a null name passes.
 */
using System.ComponentModel.DataAnnotations;

namespace Ghost.Model.Work
{
    public class QueueTaskCreateModel
    {
        [MaxLength(50)]
        public string Name { get; set; }

        public string Message { get; set; }

        public int RobotId { get; set; }
    }
}
