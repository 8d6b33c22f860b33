/*
 * Read and persist repository contract for Scenario, with no extra members.
 */
using Ghost.Core.Data;
using Ghost.Entity.Robotic;

namespace Ghost.Repository.Robotic
{
    public interface IScenarioRepository : IReadOnlyRepository<Scenario>, IPersistRepository<Scenario>
    {
    }
}
