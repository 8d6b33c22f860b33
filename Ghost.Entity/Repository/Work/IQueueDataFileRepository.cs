/*
 * Read and persist repository contract for QueueDataFile, with no extra members.
 */
using Ghost.Core.Data;
using Ghost.Entity.Work;

namespace Ghost.Repository.Work
{
    public interface IQueueDataFileRepository : IReadOnlyRepository<QueueDataFile>, IPersistRepository<QueueDataFile>
    {
    }
}
