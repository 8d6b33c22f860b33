/*
 * Read and persist repository contract for Method, with no extra members.
 */
using Ghost.Core.Data;
using Ghost.Entity.Robotic;

namespace Ghost.Repository.Robotic
{
    public interface IMethodRepository : IReadOnlyRepository<Method>, IPersistRepository<Method>
    {
    }
}
