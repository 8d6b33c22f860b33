/*
 * Read and persist repository contract for Permission, with no extra members.
 */
using Ghost.Core.Data;
using Ghost.Entity.Membership;

namespace Ghost.Repository.Membership
{
    public interface IPermissionRepository : IReadOnlyRepository<Permission>, IPersistRepository<Permission>
    {
    }
}
