/*
 * Tests report definitions and report execution through IReportService. It covers the create,
 * read, update, list and delete cycle of a definition. It runs a PostgreSQL query for a second
 * tenant that has its own database file. It checks two seeded scripts over tagged runs, and the
 * filters a user from RoboticData.StrangerScope sees. Insert is the shared path for new
 * definitions: it creates the report, then finds its id by name in GetReports(1).
 */
using Autofac;
using Ghost.Core;
using Ghost.Core.Data;
using Ghost.Core.Enums;
using Ghost.Entity.Common;
using Ghost.Entity.Logging;
using Ghost.Entity.Robotic;
using Ghost.Model.Common;
using Ghost.Repository.Common;
using Ghost.Repository.Robotic;
using Ghost.Service.Membership;
using Ghost.Tests.Service;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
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

        /// <summary>
        /// Creates an active definition on the API path and looks its id up by name. Names must be
        /// unique in that list, since Single fails the test otherwise.
        /// </summary>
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

                // The stored definition returns its query, database type and required properties
                // as they were inserted.
                var model = reports.Get(id).Data;
                Assert.Equal(("SELECT Name FROM Robots", DatabaseType.MSSQL, "RobotId"), (model.Query, model.DbType, model.RequiredProperties));
                model.Name = "Robot names";
                model.DbType = DatabaseType.PostgreSQL;
                // The new name and PostgreSQL type must persist, and the new name must show in the
                // filter list.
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
            // The tenant's SQLite file path is read up front, so the finally block can remove the
            // file after the test.
            string file = new System.Data.SQLite.SQLiteConnectionStringBuilder(Ghost.Core.Helpers.ConnectionStringHelper.GetForTenantDatabaseIfExist("ghost_pg")).DataSource;
            try
            {
                // A separate scope for tenant ghost_pg with the fixture's user, rather than the
                // fixture's own scope.
                using (var scope = Ghost.IoC.AutofacBootstrapper.BeginScope("ghost_pg", _fixture.User))
                {
                    var reports = scope.Resolve<IReportService>();
                    // generate_series(1, 60) yields 60 rows, each carrying the @RobotId parameter
                    // named in RequiredProperties.
                    int id = Insert(reports, "Series", DatabaseType.PostgreSQL, "SELECT g AS n, @RobotId AS robot FROM generate_series(1, 60) g", "RobotId");

                    // The same report runs in full and as a preview, with RobotId 7 bound to the
                    // parameter.
                    var full = reports.CreateReport(new ReportIndexModel { ReportId = id, RobotId = 7 }).Data;
                    var preview = reports.CreateReport(new ReportIndexModel { ReportId = id, RobotId = 7, ReportType = "preview" }).Data;

                    // The full run returns all 60 rows, the last with robot 7; the preview is
                    // capped at 50.
                    Assert.Equal((60, "7"), (full.Rows.Count, full.Rows[59]["robot"]));
                    Assert.Equal(50, preview.Rows.Count);
                    // Each CreateReport call above leaves one audit row in the tenant's database,
                    // so there are two here.
                    Assert.Equal(2, scope.Resolve<IGhostContext>().Context.Set<AuditLog>().Count(a => a.MethodName == "CreateReport"));
                }
            }
            finally
            {
                // Clearing the pools closes pooled connections that would otherwise keep the file
                // open and block the delete.
                System.Data.SQLite.SQLiteConnection.ClearAllPools();
                System.IO.File.Delete(file);
            }
        }

        [Fact]
        public void SeededReports_SumTheRunsOfTheTaggedRobotsInTheRange()
        {
            using (var scope = _fixture.BeginScope())
            {
                var today = DateTime.Today;
                var robot = RoboticData.AddRobot(scope, "SumBot");
                robot.LastRunTime = today.AddHours(10.5);
                var (tag, second) = (new Tag { Name = "Sum", IsActive = true }, new Tag { Name = "Sum2", IsActive = true });
                robot.Tags.Add(tag);
                robot.Tags.Add(second);
                var scenario = new Scenario { Name = "SumFlow", IsActive = true };
                var runs = scope.Resolve<IRobotScenarioTransactionRepository>();
                // Two runs today: 135 s with 3 items, and 45 s with 1 item that failed. The third
                // run, three days ago with 9 items, lies outside the range set below.
                runs.Add(new RobotScenarioTransaction { Robot = robot, Scenario = scenario, InsertedDate = today.AddHours(8), EndDate = today.AddHours(8).AddSeconds(135), SuccessProcessCount = 3 });
                runs.Add(new RobotScenarioTransaction { Robot = robot, Scenario = scenario, InsertedDate = today.AddHours(10), EndDate = today.AddHours(10).AddSeconds(45), SuccessProcessCount = 1, IsError = true });
                runs.Add(new RobotScenarioTransaction { Robot = robot, Scenario = scenario, InsertedDate = today.AddDays(-3), EndDate = today.AddDays(-3).AddHours(1), SuccessProcessCount = 9 });
                scope.Resolve<IUnitOfWork>().Commit();
                var reports = scope.Resolve<IReportService>();
                int Id(string name) => scope.Resolve<IReportRepository>().First(r => r.Name == name).Id;
                // SumBot carries both selected tags: its runs count once.
                var model = new ReportIndexModel { SelectedTags = new List<int> { tag.Id, second.Id }, StartDate = today.AddDays(-1), EndDate = today.AddDays(1) };
                var culture = CultureInfo.CurrentCulture;
                // The report's dates reach the query as text in the program's culture; the query reads them day first.
                CultureInfo.CurrentCulture = new CultureInfo("tr-TR");
                try
                {
                    model.ReportId = Id("Robotlar Genel Özet");
                    var robots = reports.CreateReport(model).Data.Rows.Cast<DataRow>().Single();
                    // Two runs and one error give 1/2 → 50 % success, and (135 + 45) s = 3
                    // minutes. The run three days ago is left out.
                    Assert.Equal(("SumBot", "SumFlow", "2", "1", "50", "3"), (robots["Robot Adı"], robots["Senaryo Adı"], robots["Robot Çalışma Sayısı"].ToString(), robots["Hata Sayısı"].ToString(), robots["Başarı Oranı(%)"].ToString(), robots["Toplam Çalışma Süresi(dk)"].ToString()));

                    model.ReportId = Id("Senaryoların Toplam Çalışma Süresi");
                    var scenarios = reports.CreateReport(model).Data.Rows.Cast<DataRow>().Single();
                    // Items 3 + 1 = 4 over the same two runs and 3 minutes.
                    Assert.Equal(("SumFlow", "SumBot", "2", "4", "3"), (scenarios["Senaryo Adı"], scenarios["RobotAdı"], scenarios["Robot Çalışma Sayısı"].ToString(), scenarios["TaskAdedi"].ToString(), scenarios["Toplam Çalışma Süresi(dk)"].ToString()));

                    // A selected tag id whose text holds SumBot's tag ids (12 against tags 1 and 2) selects no robot.
                    model.SelectedTags = new List<int> { int.Parse($"{tag.Id}{second.Id}") };
                    // Both seeded reports give no rows for that id.
                    Assert.Empty(reports.CreateReport(model).Data.Rows);
                    model.ReportId = Id("Robotlar Genel Özet");
                    Assert.Empty(reports.CreateReport(model).Data.Rows);

                    (model.StartDate, model.EndDate) = (model.EndDate, model.StartDate);
                    // A start after the end gives an empty result that is still reported as
                    // success.
                    var reversed = reports.CreateReport(model);
                    Assert.True(reversed.Success, reversed.Message);
                    Assert.Empty(reversed.Data.Rows);
                }
                finally
                {
                    // Restored even when an assertion above throws, so the thread doesn't keep
                    // tr-TR afterwards.
                    CultureInfo.CurrentCulture = culture;
                }
            }
        }

        [Fact]
        public void ReportFilters_GiveAStrangerOnlyHisRobotsAndNoStudioActionReport()
        {
            // The ids leave the first scope, which creates the user and robots as the fixture
            // user, and are used in the stranger's scope.
            int strangerId, ownedId;
            using (var scope = _fixture.BeginScope())
            {
                var stranger = RoboticData.AddUser(scope, "reportstranger");
                var owned = RoboticData.AddRobot(scope, "OwnedReportBot");
                // The stranger is made owner of OwnedReportBot only; OtherReportBot is not given
                // to them.
                owned.Owners.Add(stranger);
                RoboticData.AddRobot(scope, "OtherReportBot");
                (strangerId, ownedId) = (stranger.Id, owned.Id);
            }
            using (var scope = RoboticData.StrangerScope(_fixture, strangerId))
            {
                var filters = scope.Resolve<IReportService>().GetReportFilters().Data;

                // Only the owned robot is offered in the filters.
                Assert.Equal(ownedId, filters.RobotListModel.Single().Id);
                // The studio user actions report is hidden from this user, while the robot details
                // report stays listed.
                Assert.DoesNotContain(filters.ReportListModel, r => r.Name == "Studio Kullanıcı Aksiyonları Raporu");
                Assert.Contains(filters.ReportListModel, r => r.Name == "Robotlar Detay Raporu");
            }
        }
    }
}
