/*
 * Read and persist repository contract for QueueData, with no extra members.
 */
using Ghost.Core.Data;
using Ghost.Entity.Work;

namespace Ghost.Repository.Work
{
    public interface IQueueDataRepository : IReadOnlyRepository<QueueData>, IPersistRepository<QueueData>
    {
    }
}
