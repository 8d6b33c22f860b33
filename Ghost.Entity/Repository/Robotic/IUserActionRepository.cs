/*
 * Read and persist repository contract for UserAction, with no extra members.
 */
using Ghost.Core.Data;
using Ghost.Entity.Robotic;

namespace Ghost.Repository.Robotic
{
    public interface IUserActionRepository : IReadOnlyRepository<UserAction>, IPersistRepository<UserAction>
    {
    }
}
