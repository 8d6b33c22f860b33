/*
 * Read and persist repository contract for MethodFile, with no extra members.
 */
using Ghost.Core.Data;
using Ghost.Entity.Robotic;

namespace Ghost.Repository.Robotic
{
    public interface IMethodFileRepository : IReadOnlyRepository<MethodFile>, IPersistRepository<MethodFile>
    {
    }
}
