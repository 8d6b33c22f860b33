/*
 * Read and persist repository contract for User, with no extra members.
 */
using Ghost.Core.Data;
using Ghost.Entity.Membership;

namespace Ghost.Repository.Membership
{
    public interface IUserRepository : IReadOnlyRepository<User>, IPersistRepository<User>
    {
    }
}
