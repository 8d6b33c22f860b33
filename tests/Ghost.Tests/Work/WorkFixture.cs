using Autofac;
using Ghost.Core.Data;
using Ghost.Entity.Common;
using Ghost.Entity.Membership;
using Ghost.Entity.Robotic;
using Ghost.Model.Work;
using Ghost.Repository.Common;
using Ghost.Repository.Robotic;
using Ghost.Service.Work;
using Ghost.Tests.Service;
using Xunit;

namespace Ghost.Tests.Work
{
    /// <summary>
    /// A fresh tenant with the signed-in user "admin" (Id 1) in tag "Ops", and the active robots
    /// R1 and R2 in no tag yet.
    /// </summary>
    public class WorkFixture : ServiceFixture
    {
        public int TagId { get; }

        public int RobotId { get; }

        public WorkFixture()
        {
            using (var scope = BeginScope())
            {
                var tag = new Tag { Name = "Ops" };
                tag.Users.Add(new User { UserName = "admin", FirstName = "Ada", LastName = "Admin", EmailAddress = "ada@ghost.test" });
                var robot = new Robot { Name = "R1", Machine = "M1" };
                scope.Resolve<ITagRepository>().Add(tag);
                scope.Resolve<IRobotRepository>().Add(new[] { robot, new Robot { Name = "R2", Machine = "M2" } });
                scope.Resolve<IUnitOfWork>().Commit();
                TagId = tag.Id;
                RobotId = robot.Id;
            }
        }

        /// <summary>
        /// Creates a queue in tag "Ops" and returns its id.
        /// </summary>
        public int NewQueue(ILifetimeScope scope, string name, string columns = "No;Amount", int retries = 0)
        {
            var service = scope.Resolve<IQueueDataService>();
            Assert.True(service.Create(new QueueDataCreateModel { QueueName = name, ColumnName = columns, AutoRetry = retries > 0, MaxAttemptNumber = retries, TagId = TagId }).Success);
            return service.GetQueue(name).Data.ID;
        }
    }
}
