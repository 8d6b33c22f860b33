/*
 * Read and persist repository contract for Notification, with no extra members.
 */
using Ghost.Core.Data;
using Ghost.Entity.Messaging;

namespace Ghost.Repository.Messaging
{
    public interface INotificationRepository : IReadOnlyRepository<Notification>, IPersistRepository<Notification>
    {
    }
}
