/*
 * Tests GhostContext on a new SQLite file for each test instance. The first open creates the
 * schema and the seed data, and saving through a repository and UnitOfWork fills the audit fields
 * from the WorkContext's current user. The values are checked in a second context, so they come
 * from the file and not from tracked objects. Dispose removes the file after each test.
 */
using Ghost.Core;
using Ghost.Core.Security;
using Ghost.Entity;
using Ghost.Entity.Common;
using Ghost.Entity.Robotic;
using Ghost.Repository.Base;
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Xunit;

namespace Ghost.Tests.Data
{
    public class GhostContextTests : IDisposable
    {
        /// <summary>
        /// A Guid in the file name gives every test instance its own database.
        /// </summary>
        private readonly string _file = Path.Combine(Path.GetTempPath(), "ghost-" + Guid.NewGuid() + ".db");

        private string ConnectionString => "Data Source=" + _file;

        [Fact]
        public void NewTenantDatabase_GetsSchemaAndSeed_OnlyOnce()
        {
            // The second pass opens a database that already exists. The same counts show that
            // seeding did not run again.
            for (int start = 0; start < 2; start++)
            {
                using (var context = new GhostContext(ConnectionString))
                {
                    Assert.Equal(11, context.Roles.Count());
                    Assert.Equal("15", context.Configurations.Single(p => p.Name == "PageSize").Value);
                    Assert.Equal(2, context.Configurations.Count());
                    Assert.Equal(5, context.NotificationCategories.Count());
                    Assert.Equal(54, context.Reports.Count());
                    // All 54 report names are distinct, so no report was added twice.
                    Assert.Equal(54, context.Reports.Select(r => r.Name).Distinct().Count());
                }
            }
        }

        [Fact]
        public void Commit_SavesLinksAndAuditFields_ReadBackLazily()
        {
            // The audit fields are taken from this identity: id 7, user name jdoe, and first and
            // last name.
            var workContext = new WorkContext { CurrentUser = new CustomIdentity { UserId = 7, Name = "jdoe", FirstName = "Jane", LastName = "Doe" } };
            using (var context = new GhostContext(ConnectionString, workContext))
            {
                var robot = new Robot { Name = "R1" };
                // The parent tag reaches the database only through the child's MainTag, so Add has
                // to save the whole graph.
                robot.Tags.Add(new Tag { Name = "Child", MainTag = new Tag { Name = "Parent" } });
                new RobotRepository(context).Add(robot);
                new UnitOfWork(context).Commit();
            }
            // A new context starts with nothing tracked, so the robot and its tags are read back
            // from the file.
            using (var context = new GhostContext(ConnectionString, workContext))
            {
                var robotRepository = new RobotRepository(context);
                var robot = robotRepository.First(p => p.Name == "R1");
                // MainTag is reached without an Include, so the lazy load must work.
                Assert.Equal("Parent", robot.Tags.Single().MainTag.Name);
                Assert.Equal(7, robot.InsertedUserId);
                // InsertedUser is built as "Name (FirstName LastName)", which gives "jdoe (Jane
                // Doe)".
                Assert.Equal("jdoe (Jane Doe)", robot.InsertedUser);
                // There has been no update yet, so UpdatedDate stays null until the Commit below.
                Assert.Null(robot.UpdatedDate);

                robot.Description = "changed";
                robotRepository.Update(robot);
                new UnitOfWork(context).Commit();
                Assert.Equal(7, robot.UpdatedUserId);
                Assert.NotNull(robot.UpdatedDate);
            }
        }

        public void Dispose()
        {
            // Pooled connections may still hold the file open. Clearing the pools first lets
            // File.Delete remove it.
            SQLiteConnection.ClearAllPools();
            File.Delete(_file);
        }
    }
}
