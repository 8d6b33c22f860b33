/*
 * Adds an Id and a QueueTaskStatus to the create model.
 */
using Ghost.Core.Enums;

namespace Ghost.Model.Work
{
    public class QueueTaskUpdateModel: QueueTaskCreateModel
    {
        public int Id { get; set; }

        public QueueTaskStatus Status { get; set; }
    }
}
