/*
 * Read and persist repository contract for the Infrastructure Configuration entity, named in full.
 */
using Ghost.Core.Data;

namespace Ghost.Repository.Infrastructure
{
    public interface IConfigurationRepository : IReadOnlyRepository<Ghost.Entity.Infrastructure.Configuration>, IPersistRepository<Ghost.Entity.Infrastructure.Configuration>
    {
    }
}
