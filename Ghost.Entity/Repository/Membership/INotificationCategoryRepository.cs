/*
 * Read and persist repository contract for NotificationCategory, with no extra members.
 */
using Ghost.Core.Data;
using Ghost.Entity.Messaging;

namespace Ghost.Repository.Membership
{
    public interface INotificationCategoryRepository : IReadOnlyRepository<NotificationCategory>, IPersistRepository<NotificationCategory>
    {
    }
}
