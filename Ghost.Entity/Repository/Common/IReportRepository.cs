/*
 * Read and persist repository contract for Report, with no extra members.
 */
using Ghost.Core.Data;
using Ghost.Entity.Common;

namespace Ghost.Repository.Common
{
    public interface IReportRepository : IReadOnlyRepository<Report>, IPersistRepository<Report>
    {
    }
}
