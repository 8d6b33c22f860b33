/*
 * Read and persist repository contract for ScenarioFile, with no extra members.
 */
using Ghost.Core.Data;
using Ghost.Entity.Robotic;

namespace Ghost.Repository.Robotic
{
    public interface IScenarioFileRepository : IReadOnlyRepository<ScenarioFile>, IPersistRepository<ScenarioFile>
    {
    }
}
