/*
 * Read and persist repository contract for ArchivedScenario, with no extra members.
 */
using Ghost.Core.Data;
using Ghost.Entity.Robotic;

namespace Ghost.Repository.Robotic
{
    public interface IArchivedScenarioRepository : IReadOnlyRepository<ArchivedScenario>, IPersistRepository<ArchivedScenario>
    {
    }
}
