/*
 * Read and persist repository contract for Robot, with no extra members.
 */
using Ghost.Core.Data;
using Ghost.Entity.Robotic;

namespace Ghost.Repository.Robotic
{
    public interface IRobotRepository : IReadOnlyRepository<Robot>, IPersistRepository<Robot>
    {
    }
}
