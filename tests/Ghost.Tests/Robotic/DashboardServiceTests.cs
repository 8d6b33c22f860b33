using Autofac;
using Ghost.Core.Data;
using Ghost.Entity.Robotic;
using Ghost.Model.Common;
using Ghost.Repository.Robotic;
using Ghost.Service.Membership;
using Ghost.Tests.Service;
using System;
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
        public void DashboardMetrics_CountRunsByHourDayAndScenario()
        {
            using (var scope = _fixture.BeginScope())
            {
                var robot = RoboticData.AddRobot(scope, "DashBot");
                var scenario = new Scenario { Name = "DashFlow" };
                var today = DateTime.Today;
                foreach (var (start, count) in new[] { (today.AddHours(9), 3), (today.AddDays(-2).AddHours(9.5), 4), (today.AddDays(-2).AddHours(14), 5), (today.AddDays(-9).AddHours(9), 6) })
                {
                    scope.Resolve<IRobotScenarioTransactionRepository>().Add(new RobotScenarioTransaction { Robot = robot, Scenario = scenario, StartDate = start, SuccessProcessCount = count });
                }
                scope.Resolve<IUnitOfWork>().Commit();

                var result = scope.Resolve<IDashboardService>().GetDashboardMetrics(new DashboardModel());
                var data = result.Data;

                Assert.True(result.Success, result.Message);
                Assert.Equal((1, 1), (data.TotalRobots, data.ActiveRobots));
                Assert.Equal(new[] { (9, 3), (14, 1) }, data.RobotScenarioTransactionListModel.Select(h => (h.Hour, h.HourCount)));
                Assert.Equal(new[] { (today.AddDays(-2), 9), (today, 3) }, data.RobotScenarioTransactionHourModel.Select(d => (d.StartDate.Value, d.SuccessProcessCount)));
                Assert.Equal(("DashFlow", 18), (data.ScenarioSolvedTaskListModel.Single().ScenarioName, data.ScenarioSolvedTaskListModel.Single().SuccessProcessCount));
                // The seeded dashboard reports are T-SQL (GETDATE, DATEADD ...): SQLite refuses them,
                // the failure is logged and their figures stay empty.
                Assert.Equal((0, 0, 0, 0), (data.ScenarioListModel.Count, data.RobotListModel.Count, data.TotalRunCount, data.DashboardRobotSavingModel.Count));
            }
        }
    }
}
