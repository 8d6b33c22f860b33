using Autofac;
using Ghost.Core;
using Ghost.Core.Data;
using Ghost.Entity.Membership;
using Ghost.Entity.Messaging;
using Ghost.IoC;
using Ghost.Model.Common;
using Ghost.Service.Api.Robotic;
using Ghost.Tests.Service;
using Ghost.Tests.Work;
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using Xunit;

namespace Ghost.Tests.Api
{
    /// <summary>
    /// The API stand-in, started in this process on the port of the clients' settings
    /// (DefaultApiUrl, also stored as ApiAddress in the local storage) over a fresh tenant with the
    /// users "admin" (Admin, notifications of "Robotlar") and "robot" (Robot).
    /// </summary>
    public class ApiFixture : ServiceFixture, IDisposable
    {
        public const string Password = "Ghost.123";

        private readonly HttpListener _api;

        public ApiFixture()
        {
            using (var scope = BeginScope())
            {
                var context = scope.Resolve<IGhostContext>().Context;
                var admin = new User { UserName = "admin", FirstName = "Ada", LastName = "Admin", IsActive = true, Password = BCrypt.Net.BCrypt.HashPassword(Password) };
                admin.Roles.Add(context.Set<Role>().Single(r => r.Name == "Admin"));
                admin.NotificationCategories.Add(context.Set<NotificationCategory>().Single(c => c.Name == "Robotlar"));
                var robot = new User { UserName = "robot", FirstName = "Rob", LastName = "Bot", IsActive = true, Password = BCrypt.Net.BCrypt.HashPassword(Password) };
                robot.Roles.Add(context.Set<Role>().Single(r => r.Name == "Robot"));
                context.Set<User>().Add(admin);
                context.Set<User>().Add(robot);
                context.SaveChanges();
            }

            var clientConfigurations = AutofacBootstrapper.Resolve<ILocalStorage<ClientConfigurationModel>>();
            clientConfigurations.Delete(p => p.ApiAddress != "");
            clientConfigurations.Add(new ClientConfigurationModel { ApiAddress = Assets.DefaultApiUrl });
            // Another test run on this machine may hold the settings' port for a while (up to 2 minutes).
            int port = new Uri(Assets.DefaultApiUrl).Port;
            for (int second = 0; second < 120 && IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().Any(e => e.Port == port); second++)
                Thread.Sleep(1000);
            _api = OrchestratorApi.Program.Start(port, TenantName);
        }

        /// <summary>
        /// A client scope signed in through the API as the robot app does: token, then identity.
        /// </summary>
        public ILifetimeScope SignIn(string userName)
        {
            var scope = AutofacBootstrapper.BeginScope(TenantName);
            var securityClient = scope.Resolve<ISecurityClient>();
            scope.Resolve<WorkContext>().CurrentUser = securityClient.IsTokenValid(securityClient.GetToken(userName, Password).Data).Data;
            return scope;
        }

        /// <summary>
        /// Saves the entity (and the new entities it links) into the tenant database.
        /// </summary>
        public T Add<T>(T entity) where T : class
        {
            using (var scope = BeginScope())
            {
                var context = scope.Resolve<IGhostContext>().Context;
                context.Set<T>().Add(entity);
                context.SaveChanges();
            }
            return entity;
        }

        public new void Dispose()
        {
            _api.Close();
            base.Dispose();
        }
    }

    /// <summary>
    /// The client tests share one stand-in; NLPService needs the Zemberek stand-in as well.
    /// </summary>
    [CollectionDefinition("Api")]
    public class ApiCollection : ICollectionFixture<ApiFixture>, ICollectionFixture<ZemberekServer>
    {
    }
}
