/*
 * Binds each repository interface to the generic Repository<T> of its entity. No class adds
 * members: each constructor passes the injected IGhostContext to the base, which keeps that
 * context's DbContext. As a result, the reads, adds, updates and deletes of every repository go to
 * that DbContext, and they reach the database only when it is saved. A new entity needs an
 * interface and a class here in the same shape.
 */
using Ghost.Core.Data;
using Ghost.Entity.Common;
using Ghost.Entity.Infrastructure;
using Ghost.Entity.Job;
using Ghost.Entity.Membership;
using Ghost.Entity.Messaging;
using Ghost.Entity.Robotic;
using Ghost.Entity.Work;
using Ghost.Repository.Common;
using Ghost.Repository.Infrastructure;
using Ghost.Repository.Membership;
using Ghost.Repository.Messaging;
using Ghost.Repository.Robotic;
using Ghost.Repository.Work;

namespace Ghost.Repository.Base
{
    // One class per repository interface, so the IoC container can register them all with
    // AsImplementedInterfaces; each is Repository<T> for its entity.

    public class AnnouncementRepository : Repository<Announcement>, IAnnouncementRepository
    {
        /// <summary>
        /// Each constructor only hands the context to the base, so repositories built from one
        /// IGhostContext see each other's tracked entities.
        /// </summary>
        public AnnouncementRepository(IGhostContext ghostContext) : base(ghostContext)
        {
        }
    }

    /// <summary>
    /// The entity is written with its full namespace here and in IConfigurationRepository; both
    /// must keep naming Ghost.Entity.Infrastructure.Configuration.
    /// </summary>
    public class ConfigurationRepository : Repository<Ghost.Entity.Infrastructure.Configuration>, IConfigurationRepository
    {
        public ConfigurationRepository(IGhostContext ghostContext) : base(ghostContext)
        {
        }
    }

    /// <summary>
    /// Message rows are only queried and tracked here; any lookup by MessageID goes through Find or
    /// First with a predicate.
    /// </summary>
    public class MessageRepository : Repository<Message>, IMessageRepository
    {
        public MessageRepository(IGhostContext ghostContext) : base(ghostContext)
        {
        }
    }

    public class NotificationRepository : Repository<Notification>, INotificationRepository
    {
        public NotificationRepository(IGhostContext ghostContext) : base(ghostContext)
        {
        }
    }

    public class NotificationCategoryRepository : Repository<NotificationCategory>, INotificationCategoryRepository
    {
        public NotificationCategoryRepository(IGhostContext ghostContext) : base(ghostContext)
        {
        }
    }

    /// <summary>
    /// Update sets the whole User entry to Modified, so every column, the Password hash included,
    /// is written at the next save.
    /// </summary>
    public class UserRepository : Repository<User>, IUserRepository
    {
        public UserRepository(IGhostContext ghostContext) : base(ghostContext)
        {
        }
    }

    public class RoleRepository : Repository<Role>, IRoleRepository
    {
        public RoleRepository(IGhostContext ghostContext) : base(ghostContext)
        {
        }
    }

    public class PermissionRepository : Repository<Permission>, IPermissionRepository
    {
        public PermissionRepository(IGhostContext ghostContext) : base(ghostContext)
        {
        }
    }

    /// <summary>
    /// Delete only marks the robot as removed in the shared context; the row goes when that context
    /// is saved.
    /// </summary>
    public class RobotRepository : Repository<Robot>, IRobotRepository
    {
        public RobotRepository(IGhostContext ghostContext) : base(ghostContext)
        {
        }
    }

    public class ScenarioRepository : Repository<Scenario>, IScenarioRepository
    {
        public ScenarioRepository(IGhostContext ghostContext) : base(ghostContext)
        {
        }
    }

    /// <summary>
    /// BulkInsert here is the same AddRange as Add, so each transaction in a batch is tracked and
    /// then written at the save.
    /// </summary>
    public class RobotScenarioTransactionRepository : Repository<RobotScenarioTransaction>, IRobotScenarioTransactionRepository
    {
        public RobotScenarioTransactionRepository(IGhostContext ghostContext) : base(ghostContext)
        {
        }
    }

    public class RobotStatusRepository : Repository<RobotStatus>, IRobotStatusRepository
    {
        public RobotStatusRepository(IGhostContext ghostContext) : base(ghostContext)
        {
        }
    }

    /// <summary>
    /// First returns null when no service user matches, while Single throws; callers pick the one
    /// that fits.
    /// </summary>
    public class RpaServiceUserRepository : Repository<RpaServiceUser>, IRpaServiceUserRepository
    {
        public RpaServiceUserRepository(IGhostContext ghostContext) : base(ghostContext)
        {
        }
    }

    public class RobotActionRepository : Repository<RobotAction>, IRobotActionRepository
    {
        public RobotActionRepository(IGhostContext ghostContext) : base(ghostContext)
        {
        }
    }

    public class ArchivedScenarioRepository : Repository<ArchivedScenario>, IArchivedScenarioRepository
    {
        public ArchivedScenarioRepository(IGhostContext ghostContext) : base(ghostContext)
        {
        }
    }

    public class ScenarioFileRepository : Repository<ScenarioFile>, IScenarioFileRepository
    {
        public ScenarioFileRepository(IGhostContext ghostContext) : base(ghostContext)
        {
        }
    }

    /// <summary>
    /// Attach with an EntityStatus maps the status name onto EntityState by name, so a status with
    /// no EntityState of the same name makes Enum.Parse throw.
    /// </summary>
    public class MethodRepository : Repository<Method>, IMethodRepository
    {
        public MethodRepository(IGhostContext ghostContext) : base(ghostContext)
        {
        }
    }

    public class ArchivedMethodRepository : Repository<ArchivedMethod>, IArchivedMethodRepository
    {
        public ArchivedMethodRepository(IGhostContext ghostContext) : base(ghostContext)
        {
        }
    }

    public class MethodFileRepository : Repository<MethodFile>, IMethodFileRepository
    {
        public MethodFileRepository(IGhostContext ghostContext) : base(ghostContext)
        {
        }
    }

    public class UserActionRepository : Repository<UserAction>, IUserActionRepository
    {
        public UserActionRepository(IGhostContext ghostContext) : base(ghostContext)
        {
        }
    }

    public class TagRepository : Repository<Tag>, ITagRepository
    {
        public TagRepository(IGhostContext ghostContext) : base(ghostContext)
        {
        }
    }

    public class DefinitionRepository : Repository<Definition>, IDefinitionRepository
    {
        public DefinitionRepository(IGhostContext ghostContext) : base(ghostContext)
        {
        }
    }

    public class ReportRepository : Repository<Report>, IReportRepository
    {
        public ReportRepository(IGhostContext ghostContext) : base(ghostContext)
        {
        }
    }

    /// <summary>
    /// ExecuteQuery turns each DbParameter into an SQLiteParameter with the same name and value;
    /// other objects are passed through unchanged.
    /// </summary>
    public class TriggerRepository : Repository<Trigger>, ITriggerRepository
    {
        public TriggerRepository(IGhostContext ghostContext) : base(ghostContext)
        {
        }
    }

    /// <summary>
    /// GetQueryable and Find return deferred queries, so the SQL runs only when the caller
    /// enumerates them.
    /// </summary>
    public class QueueDataRepository : Repository<QueueData>, IQueueDataRepository
    {
        public QueueDataRepository(IGhostContext ghostContext) : base(ghostContext)
        {
        }
    }

    public class QueueDataItemRepository : Repository<QueueDataItem>, IQueueDataItemRepository
    {
        public QueueDataItemRepository(IGhostContext ghostContext) : base(ghostContext)
        {
        }
    }

    public class QueueDataFileRepository : Repository<QueueDataFile>, IQueueDataFileRepository
    {
        public QueueDataFileRepository(IGhostContext ghostContext) : base(ghostContext)
        {
        }
    }

    /// <summary>
    /// GetAll loads the whole table into a list at once.
    /// </summary>
    public class QueueTaskRepository : Repository<QueueTask>, IQueueTaskRepository
    {
        public QueueTaskRepository(IGhostContext ghostContext) : base(ghostContext)
        {
        }
    }
}
