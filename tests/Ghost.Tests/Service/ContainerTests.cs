using Autofac;
using Ghost.Core.Data;
using Ghost.Entity.Logging;
using Ghost.Entity.Robotic;
using Ghost.IoC;
using Ghost.Model.Common.Tag;
using Ghost.Repository.Common;
using Ghost.Repository.Robotic;
using Ghost.Service.Common;
using Ghost.Service.Membership;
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
            // INotificationCategoryService has no implementation in the code base.
            var interfaces = typeof(AutofacBootstrapper).Assembly.GetTypes()
                .Where(t => t.IsInterface && t.Namespace.StartsWith("Ghost.Service") && t != typeof(INotificationCategoryService)).ToList();
            using (var scope = _fixture.BeginScope())
            {
                Assert.All(interfaces, i => Assert.True(i.IsInstanceOfType(scope.Resolve(i)), i.FullName));
            }
            // 28 service interfaces (both IPermissionService among them) and 18 client interfaces.
            Assert.Equal(46, interfaces.Count);
        }

        [Fact]
        public void Tag_IsCreatedListedAndSoftDeleted()
        {
            int id;
            using (var scope = _fixture.BeginScope())
            {
                var tagService = scope.Resolve<ITagService>();
                Assert.True(tagService.Insert(new TagCreateModel { Name = "Finance", IsActive = true }).Success);
                var tag = tagService.GetTags(1).Data.Single(t => t.Name == "Finance");
                Assert.Equal(0, tag.MainTag.Id);
                id = tag.Id;
                Assert.True(tagService.Delete(id).Success);
            }
            using (var scope = _fixture.BeginScope())
            {
                Assert.DoesNotContain(scope.Resolve<ITagService>().GetTags(1).Data, t => t.Name == "Finance");
                Assert.True(scope.Resolve<ITagRepository>().First(t => t.Id == id).IsDeleted);
            }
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
