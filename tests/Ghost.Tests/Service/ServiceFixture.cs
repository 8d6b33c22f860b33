using Autofac;
using Ghost.Core.Helpers;
using Ghost.Core.Security;
using Ghost.IoC;
using System;
using System.Data.SQLite;
using System.IO;

namespace Ghost.Tests.Service
{
    /// <summary>
    /// Builds the container once per test run and gives each test class a fresh tenant database
    /// (random tenant name); scopes are opened for that tenant with an Admin user signed in.
    /// </summary>
    public class ServiceFixture : IDisposable
    {
        private static readonly Lazy<IContainer> Container = new Lazy<IContainer>(() => AutofacBootstrapper.Build());

        public string TenantName { get; } = "tenant_" + Guid.NewGuid().ToString("N");

        public CustomIdentity User { get; } = new CustomIdentity { UserId = 1, Name = "admin", FirstName = "Ada", LastName = "Admin", Roles = new[] { "Admin" }, IsAuthenticated = true };

        public ServiceFixture()
        {
            _ = Container.Value;
        }

        public ILifetimeScope BeginScope()
        {
            return AutofacBootstrapper.BeginScope(TenantName, User);
        }

        public void Dispose()
        {
            SQLiteConnection.ClearAllPools();
            File.Delete(new SQLiteConnectionStringBuilder(ConnectionStringHelper.GetForTenantDatabaseIfExist(TenantName)).DataSource);
        }
    }
}
