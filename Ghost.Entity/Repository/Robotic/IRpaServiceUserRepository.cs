/*
 * Read and persist repository contract for RpaServiceUser, with no extra members.
 */
using Ghost.Core.Data;
using Ghost.Entity.Robotic;

namespace Ghost.Repository.Robotic
{
    public interface IRpaServiceUserRepository : IReadOnlyRepository<RpaServiceUser>, IPersistRepository<RpaServiceUser>
    {
    }
}
