using Autofac;
using Ghost.Core;
using Ghost.Core.Data;
using Ghost.Core.Enums;
using Ghost.Entity.Logging;
using Ghost.Model.Common;
using Ghost.Service.Membership;
using Ghost.Tests.Service;
using System.Linq;
using Xunit;

namespace Ghost.Tests.Robotic
{
    public class ReportServiceTests : IClassFixture<ServiceFixture>
    {
        private readonly ServiceFixture _fixture;

        public ReportServiceTests(ServiceFixture fixture)
        {
            _fixture = fixture;
        }

        private static int Insert(IReportService reports, string name, DatabaseType dbType, string query, string requiredProperties)
        {
            Assert.True(reports.Insert(new ReportCreateModel { Name = name, DbType = dbType, Query = query, RequiredProperties = requiredProperties, Path = PathType.Api, IsActive = true }).Success);
            return reports.GetReports(1).Data.Single(r => r.Name == name).Id;
        }

        [Fact]
        public void ReportDefinitions_AreInsertedReadUpdatedListedAndDeleted()
        {
            using (var scope = _fixture.BeginScope())
            {
                var reports = scope.Resolve<IReportService>();
                int id = Insert(reports, "Robot list", DatabaseType.MSSQL, "SELECT Name FROM Robots", "RobotId");

                var model = reports.Get(id).Data;
                Assert.Equal(("SELECT Name FROM Robots", DatabaseType.MSSQL, "RobotId"), (model.Query, model.DbType, model.RequiredProperties));
                model.Name = "Robot names";
                model.DbType = DatabaseType.PostgreSQL;
                Assert.True(reports.Update(model).Success);
                Assert.Equal(DatabaseType.PostgreSQL, reports.Get(id).Data.DbType);
                Assert.Contains(reports.GetReportFilters().Data.ReportListModel, r => r.Name == "Robot names");

                Assert.True(reports.Delete(id).Success);
                Assert.DoesNotContain(reports.GetReports(1).Data, r => r.Id == id);
            }
        }

        /// <summary>
        /// Tenant ghost_pg has its own PostgreSQL connection string (App.config): its scope opens
        /// its SQLite file, where the report and the audit rows are, and the report runs on PostgreSQL.
        /// </summary>
        [Fact]
        public void PostgreSqlReport_RunsWithItsParameter_AndPreviewKeeps50Rows()
        {
            string file = new System.Data.SQLite.SQLiteConnectionStringBuilder(Ghost.Core.Helpers.ConnectionStringHelper.GetForTenantDatabaseIfExist("ghost_pg")).DataSource;
            try
            {
                using (var scope = Ghost.IoC.AutofacBootstrapper.BeginScope("ghost_pg", _fixture.User))
                {
                    var reports = scope.Resolve<IReportService>();
                    int id = Insert(reports, "Series", DatabaseType.PostgreSQL, "SELECT g AS n, @RobotId AS robot FROM generate_series(1, 60) g", "RobotId");

                    var full = reports.CreateReport(new ReportIndexModel { ReportId = id, RobotId = 7 }).Data;
                    var preview = reports.CreateReport(new ReportIndexModel { ReportId = id, RobotId = 7, ReportType = "preview" }).Data;

                    Assert.Equal((60, "7"), (full.Rows.Count, full.Rows[59]["robot"]));
                    Assert.Equal(50, preview.Rows.Count);
                    Assert.Equal(2, scope.Resolve<IGhostContext>().Context.Set<AuditLog>().Count(a => a.MethodName == "CreateReport"));
                }
            }
            finally
            {
                System.Data.SQLite.SQLiteConnection.ClearAllPools();
                System.IO.File.Delete(file);
            }
        }

        [Fact]
        public void ReportFilters_GiveAStrangerOnlyHisRobotsAndNoStudioActionReport()
        {
            int strangerId, ownedId;
            using (var scope = _fixture.BeginScope())
            {
                var stranger = RoboticData.AddUser(scope, "reportstranger");
                var owned = RoboticData.AddRobot(scope, "OwnedReportBot");
                owned.Owners.Add(stranger);
                RoboticData.AddRobot(scope, "OtherReportBot");
                (strangerId, ownedId) = (stranger.Id, owned.Id);
            }
            using (var scope = RoboticData.StrangerScope(_fixture, strangerId))
            {
                var filters = scope.Resolve<IReportService>().GetReportFilters().Data;

                Assert.Equal(ownedId, filters.RobotListModel.Single().Id);
                Assert.DoesNotContain(filters.ReportListModel, r => r.Name == "Studio Kullanıcı Aksiyonları Raporu");
                Assert.Contains(filters.ReportListModel, r => r.Name == "Robotlar Detay Raporu");
            }
        }
    }
}
