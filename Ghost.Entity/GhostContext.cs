/*
 * EF6 context for a tenant's data, opened either through the named connection string or over a
 * SQLite connection that the context owns. Each construction first checks the database for tables.
 * When there are none, it creates the schema from an embedded script and seeds it through a second
 * context. The model maps each many-to-many pair to an explicit join table, and SaveChanges fills
 * the audit columns before the rows are written.
 */
using Ghost.Core;
using Ghost.Core.Data;
using Ghost.Entity.Base;
using Ghost.Entity.Common;
using Ghost.Entity.Infrastructure;
using Ghost.Entity.Job;
using Ghost.Entity.Logging;
using Ghost.Entity.Membership;
using Ghost.Entity.Messaging;
using Ghost.Entity.Robotic;
using Ghost.Entity.Work;
using System;
using System.Data.Entity;
using System.Data.SQLite;
using System.Reflection;

namespace Ghost.Entity
{
    /// <summary>
    /// The tenant database. A database file without tables gets the schema (Schema.sql) and the
    /// migrations' seed when the context is created; the migrations themselves are not run.
    /// SaveChanges stamps the audit fields with the current user of the work context, if any.
    /// </summary>
    public class GhostContext : DbContext, IGhostContext
    {
        /// <summary>
        /// This is null after the parameterless constructor, or when no work context is passed in.
        /// SaveChanges then stamps only the dates.
        /// </summary>
        private readonly IWorkContext _workContext;

        static GhostContext()
        {
            // A null initializer stops EF from creating or checking the database itself, so the
            // schema comes only from CreateSchemaIfEmpty. The static constructor runs once, before
            // the first instance is created.
            Database.SetInitializer<GhostContext>(null);
        }

        /// <summary>
        /// Uses the connection string named GhostContext.
        /// </summary>
        public GhostContext() : base("name=GhostContext")
        {
            // This constructor leaves _workContext null, so saves through it record dates but no
            // user.
            CreateSchemaIfEmpty();
        }

        /// <summary>
        /// Opens the SQLite database of a tenant, e.g. from ConnectionStringHelper.GetForTenantDatabaseIfExist.
        /// </summary>
        public GhostContext(string connectionString, IWorkContext workContext = null) : base(new SQLiteConnection(connectionString), true)
        {
            _workContext = workContext;
            // This check runs for every new context, including the one CreateSchemaIfEmpty opens
            // for seeding. By then the schema exists, so that nested call stops after the check
            // and does not seed again.
            CreateSchemaIfEmpty();
        }

        /// <summary>
        /// Exposes this instance as a plain DbContext to callers that only hold IGhostContext.
        /// </summary>
        public DbContext Context => this;

        public DbSet<Robot> Robots { get; set; }
        public DbSet<Scenario> Scenarios { get; set; }
        public DbSet<ArchivedScenario> ArchivedScenarios { get; set; }
        public DbSet<ScenarioFile> ScenarioFiles { get; set; }
        public DbSet<ScenarioExternalData> ScenarioExternalDatas { get; set; }
        public DbSet<RobotAction> RobotActions { get; set; }
        public DbSet<RobotScenarioTransaction> RobotScenarioTransactions { get; set; }
        public DbSet<RobotStatus> RobotStatuses { get; set; }
        public DbSet<RpaServiceUser> RpaServiceUsers { get; set; }
        public DbSet<Method> Methods { get; set; }
        public DbSet<ArchivedMethod> ArchivedMethods { get; set; }
        public DbSet<MethodFile> MethodFiles { get; set; }
        public DbSet<UserAction> UserActions { get; set; }
        public DbSet<Tag> Tags { get; set; }
        public DbSet<Report> Reports { get; set; }
        public DbSet<Definition> Definitions { get; set; }
        public DbSet<NotificationCategory> NotificationCategories { get; set; }
        public DbSet<Notification> Notifications { get; set; }
        public DbSet<Message> Messages { get; set; }
        public DbSet<Announcement> Announcements { get; set; }
        /// <summary>
        /// This is the Infrastructure entity, not Migrations.Configuration, which
        /// CreateSchemaIfEmpty uses for seeding.
        /// </summary>
        public DbSet<Infrastructure.Configuration> Configurations { get; set; }
        public DbSet<User> Users { get; set; }
        public DbSet<Role> Roles { get; set; }
        public DbSet<Permission> Permissions { get; set; }
        public DbSet<Trigger> Triggers { get; set; }
        public DbSet<TriggerExcludedDay> TriggerExcludedDays { get; set; }
        public DbSet<TriggerLog> TriggerLogs { get; set; }
        public DbSet<QueueData> QueueDatas { get; set; }
        public DbSet<QueueDataItem> QueueDataItems { get; set; }
        public DbSet<QueueDataFile> QueueDataFiles { get; set; }
        public DbSet<QueueTask> QueueTasks { get; set; }
        public DbSet<AuditLog> AuditLogs { get; set; }

        /// <summary>
        /// Maps each many-to-many pair to its join table; one-to-many links keep EF's Nav_Id columns.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // The left key belongs to the entity that HasMany starts from and the right key to the
            // other side, so RoleUsers holds Role_Id and User_Id.
            modelBuilder.Entity<Role>().HasMany(p => p.Users).WithMany(p => p.Roles).Map(m => m.ToTable("RoleUsers").MapLeftKey("Role_Id").MapRightKey("User_Id"));
            modelBuilder.Entity<Role>().HasMany(p => p.Permissions).WithMany(p => p.Roles).Map(m => m.ToTable("RolePermissions").MapLeftKey("Role_Id").MapRightKey("Permission_Id"));
            modelBuilder.Entity<Robot>().HasMany(p => p.Owners).WithMany(p => p.Robots).Map(m => m.ToTable("RobotUsers").MapLeftKey("Robot_Id").MapRightKey("User_Id"));
            modelBuilder.Entity<Scenario>().HasMany(p => p.Owners).WithMany(p => p.Scenarios).Map(m => m.ToTable("ScenarioUsers").MapLeftKey("Scenario_Id").MapRightKey("User_Id"));
            modelBuilder.Entity<Scenario>().HasMany(p => p.Robots).WithMany(p => p.Scenarios).Map(m => m.ToTable("ScenarioRobots").MapLeftKey("Scenario_Id").MapRightKey("Robot_Id"));
            modelBuilder.Entity<User>().HasMany(p => p.Definitions).WithMany(p => p.Users).Map(m => m.ToTable("UserDefinitions").MapLeftKey("User_Id").MapRightKey("Definition_Id"));
            modelBuilder.Entity<Method>().HasMany(p => p.Owners).WithMany(p => p.Methods).Map(m => m.ToTable("MethodUsers").MapLeftKey("Method_Id").MapRightKey("User_Id"));
            modelBuilder.Entity<NotificationCategory>().HasMany(p => p.Users).WithMany(p => p.NotificationCategories).Map(m => m.ToTable("NotificationCategoryUsers").MapLeftKey("NotificationCategory_Id").MapRightKey("User_Id"));
            modelBuilder.Entity<QueueData>().HasMany(p => p.Tags).WithMany(p => p.QueueDatas).Map(m => m.ToTable("QueueDataTags").MapLeftKey("QueueData_Id").MapRightKey("Tag_Id"));
            modelBuilder.Entity<Tag>().HasMany(p => p.Users).WithMany(p => p.Tags).Map(m => m.ToTable("TagUsers").MapLeftKey("Tag_Id").MapRightKey("User_Id"));
            modelBuilder.Entity<Tag>().HasMany(p => p.Definitions).WithMany(p => p.Tags).Map(m => m.ToTable("TagDefinitions").MapLeftKey("Tag_Id").MapRightKey("Definition_Id"));
            modelBuilder.Entity<Tag>().HasMany(p => p.Robots).WithMany(p => p.Tags).Map(m => m.ToTable("TagRobots").MapLeftKey("Tag_Id").MapRightKey("Robot_Id"));
            modelBuilder.Entity<Tag>().HasMany(p => p.Scenarios).WithMany(p => p.Tags).Map(m => m.ToTable("TagScenarios").MapLeftKey("Tag_Id").MapRightKey("Scenario_Id"));
            // WithMany() takes no argument here: Robot has no collection of triggers, so this link
            // can only be followed from Trigger.Robots.
            modelBuilder.Entity<Trigger>().HasMany(p => p.Robots).WithMany().Map(m => m.ToTable("TriggerRobots").MapLeftKey("Trigger_Id").MapRightKey("Robot_Id"));
        }

        /// <summary>
        /// Added rows get InsertedDate, and the current user unless InsertedUser is already set;
        /// modified rows get UpdatedDate and the current user.
        /// </summary>
        public override int SaveChanges()
        {
            // When there is no work context or no signed-in user, user is null, and only the dates
            // are stamped below.
            var user = _workContext?.CurrentUser;
            // For example, Name "op1", FirstName "A" and LastName "B" give "op1 (A B)". A null
            // first or last name becomes empty in the concatenation.
            string userName = user == null ? null : user.Name + " (" + user.FirstName + " " + user.LastName + ")";
            // ChangeTracker.Entries detects changes first, so entities edited since they were
            // loaded already show as Modified here. Join-table rows are not BaseEntity entries, so
            // they get no stamps.
            foreach (var entry in ChangeTracker.Entries<BaseEntity>())
            {
                if (entry.State == EntityState.Added)
                {
                    // An InsertedDate that the caller already set is kept. The default value is
                    // DateTime.MinValue.
                    if (entry.Entity.InsertedDate == default(DateTime))
                    {
                        // DateTime.Now is local server time, not UTC; the same holds for
                        // UpdatedDate.
                        entry.Entity.InsertedDate = DateTime.Now;
                    }
                    // When InsertedUser is already set, both InsertedUser and InsertedUserId stay
                    // as given, even if InsertedUserId is still 0.
                    if (user != null && entry.Entity.InsertedUser == null)
                    {
                        entry.Entity.InsertedUserId = user.UserId;
                        entry.Entity.InsertedUser = userName;
                    }
                }
                else if (entry.State == EntityState.Modified)
                {
                    // Unlike InsertedDate, UpdatedDate is overwritten on every save of a modified
                    // row, whatever the caller set.
                    entry.Entity.UpdatedDate = DateTime.Now;
                    if (user != null)
                    {
                        entry.Entity.UpdatedUserId = user.UserId;
                        entry.Entity.UpdatedUser = userName;
                    }
                }
            }
            // The stamping happens before this call, so the new values go out in the same INSERT
            // or UPDATE.
            return base.SaveChanges();
        }

        /// <summary>
        /// Runs Schema.sql and then Configuration.Seed on a database that has no tables yet.
        /// </summary>
        private void CreateSchemaIfEmpty()
        {
            // This is read from the connection EF holds, so both constructors reach here with a
            // resolved connection string.
            string connectionString = Database.Connection.ConnectionString;
            using (var adoHelper = new AdoHelper(connectionString))
            {
                // RunIfEmpty returns false when the database already has tables, so an existing
                // database is neither changed nor seeded again.
                if (!adoHelper.RunIfEmpty(typeof(GhostContext).Assembly.GetManifestResourceStream("Ghost.Entity.Schema.sql")))
                {
                    return;
                }
            }
            // Seed is protected in the internal sealed migrations Configuration; it fills the new
            // database through a context of its own.
            using (var context = new GhostContext(connectionString))
            {
                // Seed is protected, so it is found and called by reflection. The seeding context
                // gets no work context, so rows written through its SaveChanges get dates but no
                // user unless Seed sets them. The AdoHelper has already been disposed when this
                // context is created.
                typeof(Migrations.Configuration).GetMethod("Seed", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new Migrations.Configuration(), new object[] { context });
            }
        }
    }
}
