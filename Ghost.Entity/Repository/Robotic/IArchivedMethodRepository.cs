/*
 * Read and persist repository contract for ArchivedMethod, with no extra members.
 */
using Ghost.Core.Data;
using Ghost.Entity.Robotic;

namespace Ghost.Repository.Robotic
{
    public interface IArchivedMethodRepository : IReadOnlyRepository<ArchivedMethod>, IPersistRepository<ArchivedMethod>
    {
    }
}
