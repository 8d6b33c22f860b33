/*
 * Read and persist repository contract for Trigger, with no extra members.
 */
using Ghost.Core.Data;
using Ghost.Entity.Job;

namespace Ghost.Repository.Common
{
    public interface ITriggerRepository : IReadOnlyRepository<Trigger>, IPersistRepository<Trigger>
    {
    }
}
