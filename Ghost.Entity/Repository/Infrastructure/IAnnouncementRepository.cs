/*
 * Read and persist repository contract for Announcement, with no extra members.
 */
using Ghost.Core.Data;
using Ghost.Entity.Infrastructure;

namespace Ghost.Repository.Infrastructure
{
    public interface IAnnouncementRepository : IReadOnlyRepository<Announcement>, IPersistRepository<Announcement>
    {
    }
}
