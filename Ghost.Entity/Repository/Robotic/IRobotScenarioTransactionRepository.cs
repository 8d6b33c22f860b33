/*
 * Read and persist repository contract for RobotScenarioTransaction, with no extra members.
 */
using Ghost.Core.Data;
using Ghost.Entity.Robotic;

namespace Ghost.Repository.Robotic
{
    public interface IRobotScenarioTransactionRepository : IReadOnlyRepository<RobotScenarioTransaction>, IPersistRepository<RobotScenarioTransaction>
    {
    }
}
