/*
 * Read and persist repository contract for Tag, with no extra members.
 */
using Ghost.Core.Data;
using Ghost.Entity.Common;

namespace Ghost.Repository.Common
{
    public interface ITagRepository : IReadOnlyRepository<Tag>, IPersistRepository<Tag>
    {
    }
}
