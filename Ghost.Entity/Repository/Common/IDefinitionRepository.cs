/*
 * Read and persist repository contract for Definition, with no extra members.
 */
using Ghost.Core.Data;
using Ghost.Entity.Common;

namespace Ghost.Repository.Common
{
    public interface IDefinitionRepository : IReadOnlyRepository<Definition>, IPersistRepository<Definition>
    {
    }
}
