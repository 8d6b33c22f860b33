/*
 * Read and persist repository contract for RobotAction, with no extra members.
 */
using Ghost.Core.Data;
using Ghost.Entity.Robotic;

namespace Ghost.Repository.Robotic
{
    public interface IRobotActionRepository : IReadOnlyRepository<RobotAction>, IPersistRepository<RobotAction>
    {
    }
}
