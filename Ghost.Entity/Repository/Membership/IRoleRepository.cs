/*
 * Read and persist repository contract for Role, with no extra members.
 */
using Ghost.Core.Data;
using Ghost.Entity.Membership;

namespace Ghost.Repository.Membership
{
    public interface IRoleRepository : IReadOnlyRepository<Role>, IPersistRepository<Role>
    {
    }
}
