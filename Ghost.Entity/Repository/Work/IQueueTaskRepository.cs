/*
 * Read and persist repository contract for QueueTask, with no extra members.
 */
using Ghost.Core.Data;
using Ghost.Entity.Work;

namespace Ghost.Repository.Work
{
    public interface IQueueTaskRepository : IReadOnlyRepository<QueueTask>, IPersistRepository<QueueTask>
    {
    }
}
