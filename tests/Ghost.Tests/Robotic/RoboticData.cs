using Autofac;
using Ghost.Core.Data;
using Ghost.Core.Security;
using Ghost.Entity.Membership;
using Ghost.Entity.Robotic;
using Ghost.IoC;
using Ghost.Repository.Membership;
using Ghost.Repository.Robotic;
using Ghost.Tests.Service;
using System.Linq;

namespace Ghost.Tests.Robotic
{
    /// <summary>
    /// Rows the robotic tests start from, written through the repositories of a scope.
    /// </summary>
    internal static class RoboticData
    {
        /// <summary>
        /// The fixture signs in user 1; the services read that user's row (owner, threshold, notifications).
        /// </summary>
        public static User Admin(ServiceFixture fixture)
        {
            using (var scope = fixture.BeginScope())
            {
                return scope.Resolve<IUserRepository>().Find(u => u.Id == 1).FirstOrDefault() ?? AddUser(scope, "admin");
            }
        }

        /// <summary>
        /// An active user that gets the notifications of the "Robotlar" category.
        /// </summary>
        public static User AddUser(ILifetimeScope scope, string userName)
        {
            var user = new User { UserName = userName, FirstName = userName, LastName = "Test", EmailAddress = userName + "@ghost.test", IsActive = true };
            user.NotificationCategories.Add(scope.Resolve<IGhostContext>().Context.Set<Ghost.Entity.Messaging.NotificationCategory>().First(c => c.Name == "Robotlar"));
            scope.Resolve<IUserRepository>().Add(user);
            scope.Resolve<IUnitOfWork>().Commit();
            return user;
        }

        public static Robot AddRobot(ILifetimeScope scope, string name, string machine = "PC01")
        {
            var robot = new Robot { Name = name, Machine = machine, NtUser = name, Domain = "GHOST", IsActive = true, ErrorMailSendTo = name + "-error@ghost.test" };
            scope.Resolve<IRobotRepository>().Add(robot);
            scope.Resolve<IUnitOfWork>().Commit();
            return robot;
        }

        /// <summary>
        /// A scope of the fixture's tenant signed in as a user without roles.
        /// </summary>
        public static ILifetimeScope StrangerScope(ServiceFixture fixture, int userId)
        {
            return AutofacBootstrapper.BeginScope(fixture.TenantName, new CustomIdentity { UserId = userId, Name = "stranger", Roles = new string[0], IsAuthenticated = true });
        }
    }
}
