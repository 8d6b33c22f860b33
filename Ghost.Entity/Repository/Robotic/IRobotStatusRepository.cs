/*
 * Read and persist repository contract for RobotStatus, with no extra members.
 */
using Ghost.Core.Data;
using Ghost.Entity.Robotic;

namespace Ghost.Repository.Robotic
{
    public interface IRobotStatusRepository : IReadOnlyRepository<RobotStatus>, IPersistRepository<RobotStatus>
    {
    }
}
