using Autofac;
using Ghost.Core.Data;
using Ghost.Entity.Logging;
using Ghost.Entity.Robotic;
using Ghost.IoC;
using Ghost.Repository.Robotic;
using Ghost.Service.Robotic;
using System.Linq;
using Xunit;

namespace Ghost.Tests.Service
{
    public class ContainerTests : IClassFixture<ServiceFixture>
    {
        private readonly ServiceFixture _fixture;

        public ContainerTests(ServiceFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void EveryServiceAndClientInterface_Resolves()
        {
            var interfaces = typeof(AutofacBootstrapper).Assembly.GetTypes()
                .Where(t => t.IsInterface && t.Namespace.StartsWith("Ghost.Service")).ToList();
            using (var scope = _fixture.BeginScope())
            {
                Assert.All(interfaces, i => Assert.True(i.IsInstanceOfType(scope.Resolve(i)), i.FullName));
            }
            // 29 service interfaces (both IPermissionService among them) and 18 client interfaces.
            Assert.Equal(47, interfaces.Count);
        }

        [Fact]
        public void MarkedMember_LeavesOneAuditRow_UnmarkedMemberNone()
        {
            using (var scope = _fixture.BeginScope())
            {
                var robot = new Robot { Name = "R1", NtPassword = "s3cret" };
                scope.Resolve<IRobotRepository>().Add(robot);
                scope.Resolve<IUnitOfWork>().Commit();
                var auditLogs = scope.Resolve<IGhostContext>().Context.Set<AuditLog>();
                var robotService = scope.Resolve<IRobotService>();
                int before = auditLogs.Count();

                var model = robotService.Get(robot.Id).Data;
                Assert.Equal(before, auditLogs.Count());

                model.Name = "R1 renamed";
                Assert.True(robotService.Update(model).Success);
                var row = auditLogs.Single(a => a.ServiceName == "RobotService");
                Assert.Equal(before + 1, auditLogs.Count());
                Assert.Equal("Update", row.MethodName);
                Assert.Equal(robot.Id, row.ContentId);
                Assert.Equal("admin (Ada Admin)", row.InsertedUser);
                Assert.Contains("R1 renamed", row.Content);
                Assert.DoesNotContain("s3cret", row.Content);
            }
        }
    }
}
