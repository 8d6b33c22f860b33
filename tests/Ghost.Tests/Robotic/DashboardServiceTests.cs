/*
 * Seeds three robots with tags, a priced scenario and six runs at fixed hours and day offsets from
 * today. It then reads the dashboard metrics unfiltered, filtered to one robot's two tags, and
 * with tag ids that match nothing. The assertions fix how each metric groups the runs: by hour of
 * day, by recent day, by scenario, by robot, over the last month and per month for savings.
 */
using Autofac;
using Ghost.Core.Data;
using Ghost.Entity.Common;
using Ghost.Entity.Robotic;
using Ghost.Model.Common;
using Ghost.Repository.Robotic;
using Ghost.Service.Membership;
using Ghost.Tests.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Ghost.Tests.Robotic
{
    public class DashboardServiceTests : IClassFixture<ServiceFixture>
    {
        private readonly ServiceFixture _fixture;

        public DashboardServiceTests(ServiceFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void DashboardMetrics_CountRunsByHourDayAndScenario_AndTheSeededReportsByTag()
        {
            using (var scope = _fixture.BeginScope())
            {
                var robot = RoboticData.AddRobot(scope, "DashBot");
                var other = RoboticData.AddRobot(scope, "OtherBot");
                var scenario = new Scenario { Name = "DashFlow", Price = 2.5 };
                var (tag, second) = (new Tag { Name = "Dash", IsActive = true }, new Tag { Name = "Dash2", IsActive = true });
                robot.Tags.Add(tag);
                robot.Tags.Add(second);
                // DashBot carries both tags, IdleBot only the first and is inactive, and OtherBot
                // has none. This gives 3 robots with 2 active unfiltered, and 2 robots with 1
                // active under the tags.
                var idle = RoboticData.AddRobot(scope, "IdleBot");
                idle.IsActive = false;
                idle.Tags.Add(tag);
                robot.Scenarios.Add(scenario);
                var today = DateTime.Today;
                // DashBot's runs: 3 items today at 9:00, 4 and 5 two days ago at 9:30 and 14:00,
                // and 6 nine days ago at 9:00. The hour and day lists below are built from these.
                foreach (var (start, count) in new[] { (today.AddHours(9), 3), (today.AddDays(-2).AddHours(9.5), 4), (today.AddDays(-2).AddHours(14), 5), (today.AddDays(-9).AddHours(9), 6) })
                {
                    scope.Resolve<IRobotScenarioTransactionRepository>().Add(new RobotScenarioTransaction { Robot = robot, Scenario = scenario, StartDate = start, SuccessProcessCount = count });
                }
                // OtherBot's two failed runs start at midnight 40 and 20 days ago. Together they
                // make the hour-0 bucket, and only the run 20 days ago falls in the monthly
                // totals.
                scope.Resolve<IRobotScenarioTransactionRepository>().Add(new RobotScenarioTransaction { Robot = other, Scenario = scenario, StartDate = today.AddDays(-40), SuccessProcessCount = 7, IsError = true });
                scope.Resolve<IRobotScenarioTransactionRepository>().Add(new RobotScenarioTransaction { Robot = other, Scenario = scenario, StartDate = today.AddDays(-20), SuccessProcessCount = 2, IsError = true });
                // Committed before the dashboard is resolved, so the runs are saved when its
                // queries read them.
                scope.Resolve<IUnitOfWork>().Commit();
                var dashboard = scope.Resolve<IDashboardService>();

                var result = dashboard.GetDashboardMetrics(new DashboardModel());
                var data = result.Data;

                Assert.True(result.Success, result.Message);
                Assert.Equal((3, 2), (data.TotalRobots, data.ActiveRobots));
                // Hours of all six runs, whatever their date: hour 0 has 2 runs, hour 9 has 3
                // (9:00, 9:30, 9:00) and hour 14 has 1, in ascending hour order.
                Assert.Equal(new[] { (0, 2), (9, 3), (14, 1) }, data.RobotScenarioTransactionListModel.Select(h => (h.Hour, h.HourCount)));
                // Items per day are 4 + 5 = 9 two days ago and 3 today. The run nine days ago and
                // OtherBot's runs are not in this list.
                Assert.Equal(new[] { (today.AddDays(-2), 9), (today, 3) }, data.RobotScenarioTransactionHourModel.Select(d => (d.StartDate.Value, d.SuccessProcessCount)));
                // All six runs of DashFlow: 3 + 4 + 5 + 6 + 7 + 2 = 27.
                Assert.Equal(("DashFlow", 27), (data.ScenarioSolvedTaskListModel.Single().ScenarioName, data.ScenarioSolvedTaskListModel.Single().SuccessProcessCount));
                // The seeded reports: runs inserted in the month by scenario and by robot, and the runs started in the last month.
                Assert.Equal(("DashFlow", 6), (data.ScenarioListModel.Single().Name, data.ScenarioListModel.Single().NumberOfRuns));
                Assert.Equal(new[] { ("DashBot", 4), ("OtherBot", 2) }, data.RobotListModel.Select(r => (r.Name, r.NumberOfRuns)));
                // Runs within the last month are DashBot's four and OtherBot's run 20 days ago.
                // That gives 3 + 4 + 5 + 6 + 2 = 20 items and one error; the run 40 days ago is
                // excluded.
                Assert.Equal((5, 20, 1), (data.TotalRunCount, data.TotalSuccessProcessCount, data.TotalErrorCount));
                // The 12-month savings: the price of each run without an error of the tagged robots, by the month the run was inserted;
                // DashBot's two tags count its runs once.
                var savings = Enumerable.Repeat(0m, 12).Append(10m);
                // Thirteen monthly values, and only the last one is set: four error-free DashBot
                // runs × 2.5 = 10.
                Assert.Equal(savings, data.DashboardRobotSavingModel.Select(m => m.Saving));

                var tagged = dashboard.GetDashboardMetrics(new DashboardModel { SelectedTags = new List<int> { tag.Id, second.Id } }).Data;
                // Under the two tags the robots are DashBot and the inactive IdleBot.
                Assert.Equal((2, 1), (tagged.TotalRobots, tagged.ActiveRobots));
                Assert.Equal(("DashFlow", 6), (tagged.ScenarioListModel.Single().Name, tagged.ScenarioListModel.Single().NumberOfRuns));
                Assert.Equal(("DashBot", 4), (tagged.RobotListModel.Single().Name, tagged.RobotListModel.Single().NumberOfRuns));
                // Only DashBot's runs count here: 3 + 4 + 5 + 6 = 18, and none failed.
                Assert.Equal((4, 18, 0), (tagged.TotalRunCount, tagged.TotalSuccessProcessCount, tagged.TotalErrorCount));
                Assert.Equal(savings, tagged.DashboardRobotSavingModel.Select(m => m.Saving));

                // Tag 0, and a tag id whose text holds DashBot's tag ids (12 against tags 1 and 2), select no robot.
                foreach (var none in new[] { 0, int.Parse($"{tag.Id}{second.Id}") })
                {
                    var untagged = dashboard.GetDashboardMetrics(new DashboardModel { SelectedTags = new List<int> { none } }).Data;
                    Assert.Equal((0, 0, 0, 0, 0), (untagged.ScenarioListModel.Count, untagged.RobotListModel.Count, untagged.TotalRunCount, untagged.TotalSuccessProcessCount, untagged.TotalErrorCount));
                }
            }
        }
    }
}
