/*
 * Read and persist repository contract for QueueDataItem, with no extra members.
 */
using Ghost.Core.Data;
using Ghost.Entity.Work;

namespace Ghost.Repository.Work
{
    public interface IQueueDataItemRepository : IReadOnlyRepository<QueueDataItem>, IPersistRepository<QueueDataItem>
    {
    }
}
