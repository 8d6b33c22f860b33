/*
 * Exercises the run-record, RPA service user and Studio user action services against the shared
 * ServiceFixture database, resolving each service from a fresh fixture scope. Tests that check
 * saved effects open a second scope after the first is disposed, so reads go through a new unit of
 * work instead of entities still tracked by the first. Robots, scenarios and users are seeded
 * through the RoboticData helpers. Every test of the class shares the fixture and sees rows left
 * by the others, so names stay distinct and queries filter by robot id, machine name or a unique
 * e-mail address.
 */
using Autofac;
using Ghost.Core.Data;
using Ghost.Entity.Robotic;
using Ghost.Model.Membership;
using Ghost.Model.Robotic;
using Ghost.Model.Robotic.RobotScenarioTransaction;
using Ghost.Repository.Membership;
using Ghost.Repository.Robotic;
using Ghost.Service.Membership;
using Ghost.Service.Robotic;
using Ghost.Tests.Membership;
using Ghost.Tests.Service;
using System;
using System.Linq;
using Xunit;

namespace Ghost.Tests.Robotic
{
    /// <summary>
    /// Run records, RPA service users and Studio user actions.
    /// </summary>
    public class RunRecordTests : IClassFixture<ServiceFixture>
    {
        /// <summary>
        /// Shared by every test of the class through IClassFixture, so data written by one test is
        /// still there for the next.
        /// </summary>
        private readonly ServiceFixture _fixture;

        public RunRecordTests(ServiceFixture fixture)
        {
            _fixture = fixture;
            // Makes sure user 1 exists before any test runs, since the services read the signed-in
            // user's row and the threshold test loads it with First.
            RoboticData.Admin(fixture);
        }

        /// <summary>
        /// Seeds a robot named name+"Bot" and a scenario named name+"Flow", then returns their ids
        /// with TransactionId unset for the caller to fill. The threshold of 30 is set after
        /// AddRobot has committed and is saved by the scenario's commit, because the robot is still
        /// tracked in this scope; the threshold view later reads it back as 30.
        /// </summary>
        private static RobotScenarioTransactionManipulationModel RobotAndScenario(ILifetimeScope scope, string name)
        {
            var robot = RoboticData.AddRobot(scope, name + "Bot");
            robot.WorkingThreshold = 30;
            var scenario = new Scenario { Name = name + "Flow" };
            scope.Resolve<IScenarioRepository>().Add(scenario);
            scope.Resolve<IUnitOfWork>().Commit();
            return new RobotScenarioTransactionManipulationModel { RobotId = robot.Id, ScenarioId = scenario.Id };
        }

        /// <summary>
        /// Two runs are started for the same robot and scenario. Only the second stays open, the
        /// second Create is expected to end the first, and the second scope finds an EndDate on
        /// both runs.
        /// </summary>
        [Fact]
        public void Run_IsStartedCountedAndEnded_AndANewRunClosesTheOpenOne()
        {
            RobotScenarioTransactionManipulationModel ids;
            int first;
            using (var scope = _fixture.BeginScope())
            {
                var runs = scope.Resolve<IRobotScenarioTransactionService>();
                ids = RobotAndScenario(scope, "Run");
                var create = new RobotScenarioTransactionCreateModel { RobotId = ids.RobotId, ScenarioId = ids.ScenarioId };
                // Keeps the id of the run that the second Create is expected to close.
                first = runs.Create(create).Data;
                ids.TransactionId = runs.Create(create).Data;

                // Filtering by RobotId leaves out open runs from other tests, so exactly the
                // latest run should be left.
                Assert.Equal(new[] { ids.TransactionId }, runs.GetNotEndTransactions().Data.Where(t => t.RobotId == ids.RobotId).Select(t => t.Id));
                Assert.True(runs.UpdateSuccessProcessCount(ids).Success);
                Assert.True(runs.UpdateSuccessProcessCount(ids).Success);
                // Two successful updates on the run in ids give a count of 2.
                Assert.Equal(2, runs.GetSuccessProcessCount(ids).Data);
                var working = runs.GetNotEndTransactionsForCheckThreshold().Data.Single(t => t.RobotId == ids.RobotId);
                // The threshold view joins the robot and scenario names with the WorkingThreshold
                // of 30 set in RobotAndScenario.
                Assert.Equal(("RunBot", "RunFlow", 30), (working.RobotName, working.ScenarioName, working.WorkingThreshold));

                Assert.True(runs.Update(new RobotScenarioTransactionUpdateModel { Id = ids.TransactionId, Message = "done" }).Success);
            }
            // A new scope reads the committed state instead of the entities the first scope
            // changed.
            using (var scope = _fixture.BeginScope())
            {
                var runs = scope.Resolve<IRobotScenarioTransactionService>();
                Assert.DoesNotContain(runs.GetNotEndTransactions().Data, t => t.RobotId == ids.RobotId);
                var all = runs.GetAll().Data.Where(t => t.RobotId == ids.RobotId).ToList();
                Assert.Equal(new[] { first, ids.TransactionId }, all.Select(t => t.Id).OrderBy(i => i));
                Assert.All(all, t => Assert.NotNull(t.EndDate));
                // Ending a run is expected to stamp the robot's LastRunTime as well.
                Assert.NotNull(scope.Resolve<IRobotRepository>().First(r => r.Id == ids.RobotId).LastRunTime);
            }
        }

        /// <summary>
        /// Marking a run as an error both flags it with IsError and ends it with an EndDate.
        /// </summary>
        [Fact]
        public void Run_MarkedAsError_IsEnded()
        {
            RobotScenarioTransactionManipulationModel ids;
            using (var scope = _fixture.BeginScope())
            {
                var runs = scope.Resolve<IRobotScenarioTransactionService>();
                ids = RobotAndScenario(scope, "Broken");
                ids.TransactionId = runs.Create(new RobotScenarioTransactionCreateModel { RobotId = ids.RobotId, ScenarioId = ids.ScenarioId }).Data;

                Assert.True(runs.UpdateErrorStatus(ids).Success);
            }
            using (var scope = _fixture.BeginScope())
            {
                var run = scope.Resolve<IRobotScenarioTransactionService>().GetAll().Data.Single(t => t.Id == ids.TransactionId);
                Assert.True(run.IsError);
                Assert.NotNull(run.EndDate);
            }
        }

        /// <summary>
        /// Takes one RPA service user through create, list, search, robot selection and delete, all
        /// in one scope. The paged search passes "rpa-pc" in lower case, so it is expected to match
        /// the MachineName "RPA-PC" without regard to case.
        /// </summary>
        [Fact]
        public void RpaServiceUser_IsCreatedListedEditedAndDeleted()
        {
            using (var scope = _fixture.BeginScope())
            {
                var serviceUsers = scope.Resolve<IRpaServiceUserService>();
                var robot = RoboticData.AddRobot(scope, "RpaBot", "RPA-PC");
                Assert.True(serviceUsers.Create(new RpaServiceUserCreateModel { MachineName = "RPA-PC" }).Success);
                int id = serviceUsers.GetAll().Data.Single(u => u.MachineName == "RPA-PC").Id;
                Assert.Equal(id, serviceUsers.GetAllWithPagination(1, 10, "rpa-pc").Data.Items.Single().Id);

                var model = serviceUsers.Get(id).Data;
                // Replaces the selection with exactly one robot; reading it back must give the
                // same single id.
                model.SelectedRobotIds = new[] { robot.Id };
                Assert.True(serviceUsers.Update(model).Success);
                Assert.Equal(new[] { robot.Id }, serviceUsers.Get(id).Data.SelectedRobotIds);

                Assert.True(serviceUsers.Delete(id).Success);
                Assert.DoesNotContain(serviceUsers.GetAll().Data, u => u.Id == id);
            }
        }

        /// <summary>
        /// Sets user 1 to raise an alarm after one Studio run and adds a user who gets alarm mails,
        /// then logs three runs. Run 1 gives a count of 1, not over the threshold, so no mail. Run
        /// 2 gives a count of 2, over 1, so one mail. Run 3 is still over, but the mail count stays
        /// at 1, so the alarm is sent only once.
        /// </summary>
        [Fact]
        public void RunThreshold_MailsTheAlarmListOnceOnTheFirstRunOverIt()
        {
            using (var scope = _fixture.BeginScope())
            {
                var actions = scope.Resolve<IUserActionService>();
                var admin = scope.Resolve<IUserRepository>().First(u => u.Id == 1);
                admin.GenerateThresholdAlarm = true;
                admin.StudioRunThreshold = 1;
                // A unique user name gives a unique e-mail address, so counting the mails that
                // contain it ignores mails from other tests.
                var alarmUser = RoboticData.AddUser(scope, "alarm" + Guid.NewGuid().ToString("N"));
                alarmUser.SendAlarmMail = true;
                // One commit saves the flag changes on both admin and alarmUser, which are tracked
                // in this scope.
                scope.Resolve<IUnitOfWork>().Commit();
                Func<int> alarms = () => Mails.All().Count(t => t.Contains(alarmUser.EmailAddress));

                for (int run = 1; run <= 3; run++)
                {
                    Assert.True(actions.Create(new UserActionCreateModel { UserId = 1, ActivityType = "Run Scenario", ActivityDescription = "run " + run }).Success);
                    Assert.True(actions.ControlRunTresholdCounter().Success);
                    Assert.Equal(run < 2 ? 0 : 1, alarms());
                }
            }
        }
    }
}
