using Autofac;
using Ghost.Core.Data;
using Ghost.Core.Enums;
using Ghost.Entity.Robotic;
using Ghost.Model.Robot;
using Ghost.Model.Robotic;
using Ghost.Model.Robotic.Robot;
using Ghost.Repository.Common;
using Ghost.Repository.Membership;
using Ghost.Repository.Robotic;
using Ghost.Service.Robotic;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Ghost.Tests.Service;
using Xunit;

namespace Ghost.Tests.Robotic
{
    public class RobotServiceTests : IClassFixture<ServiceFixture>
    {
        private readonly ServiceFixture _fixture;

        public RobotServiceTests(ServiceFixture fixture)
        {
            _fixture = fixture;
            RoboticData.Admin(fixture);
        }

        /// <summary>
        /// Subscribes to a Redis channel, runs the action and returns the first message published on it.
        /// </summary>
        private static string Published(ILifetimeScope scope, string channel, Action action)
        {
            var received = new BlockingCollection<string>();
            var subscriber = scope.Resolve<IRedisStore>().GetDatabase().Multiplexer.GetSubscriber();
            subscriber.Subscribe(channel, (c, v) => received.Add(v));
            try
            {
                action();
                Assert.True(received.TryTake(out var message, 5000), "nothing published on " + channel);
                return message;
            }
            finally
            {
                subscriber.Unsubscribe(channel);
            }
        }

        [Fact]
        public void Register_CreatesAnInactiveRobot_AndFindsItOnTheNextHandshake()
        {
            using (var scope = _fixture.BeginScope())
            {
                var robots = scope.Resolve<IRobotService>();
                var handshake = new HandshakeModel { Name = "HS-PC", Domain = "GHOST", NtUser = "hs", MacAddress = "AA-BB", Version = "1.0" };

                var created = robots.Register(handshake).Data;
                Assert.Equal(("hs", "HS-PC", false, RobotType.Rpa), (created.Name, created.Machine, created.IsActive, created.RobotType));

                handshake.Version = "1.1";
                Assert.Equal(created.Id, robots.Register(handshake).Data.Id);
            }
            using (var scope = _fixture.BeginScope())
            {
                Assert.Equal("1.1", scope.Resolve<IRobotRepository>().First(r => r.Name == "hs" && r.Machine == "HS-PC").Version);
            }
        }

        [Fact]
        public void LastRuntime_NeedsAnActiveRobot_AndProductKeyIsSetOnlyOnce()
        {
            var handshake = new HandshakeModel { Name = "RT-PC", Domain = "GHOST", NtUser = "rt" };
            int id;
            using (var scope = _fixture.BeginScope())
            {
                var robots = scope.Resolve<IRobotService>();
                id = robots.Register(handshake).Data.Id;

                Assert.False(robots.UpdateLastRuntime(handshake).Success);
                scope.Resolve<IRobotRepository>().First(r => r.Id == id).IsActive = true;
                scope.Resolve<IUnitOfWork>().Commit();
                Assert.True(robots.UpdateLastRuntime(handshake).Success);

                handshake.LicenseKey = "KEY-1";
                Assert.True(robots.UpdateProductKeyIfNull(handshake).Success);
                handshake.LicenseKey = "KEY-2";
                Assert.True(robots.UpdateProductKeyIfNull(handshake).Success);
            }
            using (var scope = _fixture.BeginScope())
            {
                var robot = scope.Resolve<IRobotRepository>().First(r => r.Id == id);
                Assert.NotNull(robot.LastRunTime);
                Assert.Equal("KEY-1", robot.LicenseKey);
            }
        }

        [Fact]
        public void Trigger_PublishesScenarioTriggerRobotAndTenant()
        {
            using (var scope = _fixture.BeginScope())
            {
                var robot = RoboticData.AddRobot(scope, "TriggerBot");
                var model = new TriggerScenarioModel { RobotId = robot.Id, TenanatName = _fixture.TenantName, Scenario = "Invoices", TriggerId = 7 };
                Ghost.Core.Types.Result result = null;

                var message = Published(scope, $"robot_trigger_{robot.Id}_{_fixture.TenantName}", () => result = scope.Resolve<IRobotService>().Trigger(model));

                Assert.Equal($"Invoices;7;{robot.Id};{_fixture.TenantName}", message);
                Assert.Equal("Invoices senaryosu TriggerBot robotunda başlatıldı.", result.Message);
            }
        }

        [Fact]
        public void Stop_PublishesRobotAndTenant()
        {
            using (var scope = _fixture.BeginScope())
            {
                var robot = RoboticData.AddRobot(scope, "StopBot");
                Ghost.Core.Types.Result result = null;

                var message = Published(scope, $"robot_stop_{robot.Id}_{_fixture.TenantName}", () => result = scope.Resolve<IRobotService>().Stop(robot.Id, _fixture.TenantName));

                Assert.Equal($"{robot.Id};{_fixture.TenantName}", message);
                Assert.Equal("StopBot robotu durduruldu.", result.Message);
            }
        }

        [Fact]
        public void StatusList_ReadsTheRobotKeysFromRedis()
        {
            using (var scope = _fixture.BeginScope())
            {
                var robot = RoboticData.AddRobot(scope, "StatusBot");
                var redis = scope.Resolve<IRedisStore>().GetDatabase();
                var suffix = $"{robot.Id}_{_fixture.TenantName}";
                redis.StringSet("robot_status_" + suffix, "Running: Invoices", TimeSpan.FromMinutes(1));
                redis.StringSet("robot_activity_" + suffix, "Click", TimeSpan.FromMinutes(1));
                redis.StringSet("robot_scenario_" + suffix, "12", TimeSpan.FromMinutes(1));

                var status = scope.Resolve<IRobotService>().GetRobotStatusList(new List<int> { robot.Id }).Data.Single();

                Assert.Equal(("Running: Invoices", "Click", 12), (status.Status, status.CurrentActivityName, status.RunningScenarioId));
            }
        }

        [Fact]
        public void Robot_IsUpdatedListedPagedAndSoftDeleted()
        {
            using (var scope = _fixture.BeginScope())
            {
                var robots = scope.Resolve<IRobotService>();
                var robot = RoboticData.AddRobot(scope, "ListBot");
                var model = robots.Get(robot.Id).Data;
                model.Name = "ListBot2";
                model.WorkingThreshold = -5;
                Assert.True(robots.Update(model).Success);

                Assert.Equal(0, robots.Get(robot.Id).Data.WorkingThreshold);
                Assert.Equal(RobotType.Rpa, robots.GetRobotType(robot.Id).Data);
                Assert.Contains(robots.GetRobots(1, null).Data, r => r.Name == "ListBot2");
                Assert.Contains(robots.GetAll().Data, r => r.Name == "ListBot2");
                Assert.Single(robots.GetRobotsWithPagination(1, 10, "listbot2", null).Data.Items);
                Assert.Contains(robots.GetRobotNamesOnly().Data, r => r.Name == "ListBot2");
                Assert.Contains(robots.GetRPARobotNamesOnly().Data, r => r.Name == robot.Id + " - ListBot2");
                Assert.Equal($"({robot.Id}) ListBot2", robots.GetRobotsDictionary().Data[robot.Id.ToString()]);

                Assert.True(robots.Delete(robot.Id).Success);
                Assert.False(robots.Get(robot.Id).Success);
                Assert.DoesNotContain(robots.GetRobotNamesOnly().Data, r => r.Id == robot.Id);
            }
        }

        [Fact]
        public void Profile_CountsRunsErrorsAndProcessedItems()
        {
            using (var scope = _fixture.BeginScope())
            {
                var robot = RoboticData.AddRobot(scope, "ProfileBot");
                var transactions = scope.Resolve<IRobotScenarioTransactionRepository>();
                transactions.Add(new RobotScenarioTransaction { Robot = robot, StartDate = DateTime.Now, SuccessProcessCount = 4 });
                transactions.Add(new RobotScenarioTransaction { Robot = robot, StartDate = DateTime.Now, IsError = true, SuccessProcessCount = 1 });
                scope.Resolve<IUnitOfWork>().Commit();

                var profile = scope.Resolve<IRobotService>().GetRobotProfile(robot.Id).Data;

                Assert.Equal((2, 1, 5, "ProfileBot"), (profile.NumberOfRuns, profile.NumberOfErrors, profile.SuccessProcessCount, profile.Name));
            }
        }

        [Fact]
        public void Owners_ScenarioLinks_AndScenarioNotification()
        {
            using (var scope = _fixture.BeginScope())
            {
                var robots = scope.Resolve<IRobotService>();
                var robot = RoboticData.AddRobot(scope, "OwnedBot");
                var owner = RoboticData.AddUser(scope, "owner1");
                var scenario = new Scenario { Name = "Payroll", Content = "" };
                scope.Resolve<IScenarioRepository>().Add(scenario);
                scope.Resolve<IUnitOfWork>().Commit();

                Assert.True(robots.UpdateOwners(robot.Id, new[] { owner.Id }, "").Success);
                var owners = robots.GetOwnerList(robot.Id).Data;
                Assert.Equal(owner.Id, owners.Owners.Single().Id);
                Assert.DoesNotContain(owners.Users, u => u.Id == owner.Id);

                Assert.True(robots.UpdateScenarioOwners(robot.Id, new[] { scenario.Id }, "").Success);
                Assert.Equal("Payroll", robots.GetScenarioOwnerList(robot.Id).Data.OwnerScenarios.Single().Name);

                Assert.True(robots.UpdateScenarioNotification(robot.Id, new[] { scenario.Id }, "").Success);
                var notification = scope.Resolve<IGhostContext>().Context.Set<Ghost.Entity.Messaging.Notification>()
                    .Where(n => n.User.Id == owner.Id).OrderByDescending(n => n.Id).First();
                Assert.EndsWith(Environment.NewLine + " Payroll", notification.Description);
            }
        }

        [Fact]
        public void TalkChecks_FollowSharedTagsAndOwners()
        {
            using (var scope = _fixture.BeginScope())
            {
                var robots = scope.Resolve<IRobotService>();
                var user = RoboticData.AddUser(scope, "talker");
                var stranger = RoboticData.AddUser(scope, "talkstranger");
                var tag = new Ghost.Entity.Common.Tag { Name = "Talk", IsActive = true };
                tag.Users.Add(user);
                var a = RoboticData.AddRobot(scope, "TalkA");
                var b = RoboticData.AddRobot(scope, "TalkB");
                var lonely = RoboticData.AddRobot(scope, "TalkLonely");
                a.Tags.Add(tag);
                b.Tags.Add(tag);
                a.Owners.Add(user);
                b.Owners.Add(user);
                scope.Resolve<IUnitOfWork>().Commit();

                Assert.True(robots.CheckTagsByGivenRobotIds(a.Id, b.Id).Data);
                Assert.True(robots.CheckOwnersByGivenRobotIds(a.Id, b.Id).Data);
                Assert.True(robots.CheckTagsByGivenUserAndRobotId(user.Id, b.Id).Data);
                Assert.True(robots.CheckOwnersByGivenUserAndRobotId(user.Id, b.Id).Data);

                Assert.False(robots.CheckTagsByGivenRobotIds(lonely.Id, b.Id).Data);
                Assert.False(robots.CheckOwnersByGivenRobotIds(lonely.Id, b.Id).Data);
                Assert.False(robots.CheckTagsByGivenUserAndRobotId(stranger.Id, b.Id).Data);
                Assert.False(robots.CheckOwnersByGivenUserAndRobotId(stranger.Id, b.Id).Data);
            }
        }

        [Fact]
        public void Stranger_IsRefused_UntilTheRobotsTagIsHis()
        {
            int robotId, strangerId;
            using (var scope = _fixture.BeginScope())
            {
                robotId = RoboticData.AddRobot(scope, "GuardedBot").Id;
                strangerId = RoboticData.AddUser(scope, "robotstranger").Id;
            }
            using (var scope = RoboticData.StrangerScope(_fixture, strangerId))
            {
                var robots = scope.Resolve<IRobotService>();
                Assert.False(robots.Get(robotId).Success);
                Assert.False(robots.Stop(robotId, _fixture.TenantName).Success);
                Assert.False(robots.Trigger(new TriggerScenarioModel { RobotId = robotId, TenanatName = _fixture.TenantName, Scenario = "X" }).Success);
                Assert.DoesNotContain(robots.GetRobots(1, null).Data, r => r.Id == robotId);

                var tag = new Ghost.Entity.Common.Tag { Name = "Guard", IsActive = true };
                tag.Users.Add(scope.Resolve<IUserRepository>().First(u => u.Id == strangerId));
                tag.Robots.Add(scope.Resolve<IRobotRepository>().First(r => r.Id == robotId));
                scope.Resolve<ITagRepository>().Add(tag);
                scope.Resolve<IUnitOfWork>().Commit();

                Assert.Equal("GuardedBot", robots.Get(robotId).Data.Name);
            }
        }

        [Fact]
        public void JobCalendar_ExpandsTheRecurringCronOfTheRobot()
        {
            using (var scope = _fixture.BeginScope())
            {
                var robot = RoboticData.AddRobot(scope, "CalendarBot");
                // The seeded queries read Hangfire's tables in SQL Server; here the two calendar
                // reports read the same columns from a plain SELECT on the SQLite organization database.
                var reports = scope.Resolve<IReportRepository>();
                var scheduled = reports.First(r => r.Name == "ScheduledJobCalendarListQueryWithRobotId");
                scheduled.DbType = DatabaseType.MSSQL;
                scheduled.Query = "SELECT '' AS InvocationData, '' AS Arguments, '' AS Data WHERE @RobotId = '' AND @TenantName = ''";
                var recurring = reports.First(r => r.Name == "RecurringJobCalendarListQueryWithRobotId");
                recurring.DbType = DatabaseType.MSSQL;
                recurring.Query = "SELECT @RobotId || '-Nightly' AS Value, '30 9 * * *' AS Cron WHERE @TenantName <> ''";
                scope.Resolve<IUnitOfWork>().Commit();

                var jobs = scope.Resolve<IRobotService>().GetJobCalendarList(robot.Id).Data;

                Assert.InRange(jobs.Count, 90, 94);
                Assert.All(jobs, j => Assert.Equal(("Nightly (Saat 09:30)", "gray", "09:30:00"), (j.title, j.color, j.start.Substring(11))));
            }
        }

        [Fact]
        public void WindowsServiceRobots_AreTheRobotsOfTheMachinesServiceUser()
        {
            using (var scope = _fixture.BeginScope())
            {
                var robots = scope.Resolve<IRobotService>();
                var robot = RoboticData.AddRobot(scope, "ServiceBot", "WS-PC");
                robot.NtPassword = "pw";
                scope.Resolve<IUnitOfWork>().Commit();

                Assert.False(robots.GetWindowsServiceRobotList("WS-PC").Success);
                var serviceUser = scope.Resolve<IRpaServiceUserRepository>().First(u => u.MachineName == "WS-PC");
                serviceUser.Robots.Add(robot);
                scope.Resolve<IUnitOfWork>().Commit();

                var serviceRobot = robots.GetWindowsServiceRobotList("WS-PC").Data.Single();
                Assert.Equal(("GHOST", "ServiceBot", "pw", "ServiceBot-error@ghost.test"), (serviceRobot.Domain, serviceRobot.NtUser, serviceRobot.NtPassword, serviceRobot.NtMail));
                Assert.Equal($"({robot.Id}) ServiceBot", robots.GetRobotsWindowsServiceDictionary("WS-PC").Data.Values.Single());
            }
        }

        [Fact]
        public void ActionLogAndReport_ListTheRobotsActionsInTheRange()
        {
            using (var scope = _fixture.BeginScope())
            {
                var robots = scope.Resolve<IRobotService>();
                var robot = RoboticData.AddRobot(scope, "LogBot");
                var actions = scope.Resolve<IRobotActionRepository>();
                actions.Add(new RobotAction { Robot = robot, Type = "Complete", Title = "Run finished", Description = "ok" });
                actions.Add(new RobotAction { Robot = robot, Type = "Error", Title = "Run failed", Description = "boom" });
                scope.Resolve<IUnitOfWork>().Commit();

                var log = robots.GetRobotActionListModel(new RobotActionsLogModel { RobotId = robot.Id, StartTime = DateTime.Today.AddDays(-1), EndTime = DateTime.Today, Search = "FAILED" }).Data;
                Assert.Equal("boom", log.Single().Description);

                var report = robots.CreateReport(DateTime.Now.AddHours(-1), DateTime.Now.AddHours(1), robot.Id);
                Assert.Equal(new[] { "Run failed", "Run finished" }, report.Data.Select(a => a.Title).OrderBy(t => t));
                Assert.False(robots.CreateReport(DateTime.Now.AddDays(-3), DateTime.Now.AddDays(-2), robot.Id).Success);
            }
        }

        [Fact]
        public void RobotStatus_IsStoredOnceAndOverwritten()
        {
            int robotId, statusId;
            using (var scope = _fixture.BeginScope())
            {
                robotId = RoboticData.AddRobot(scope, "StatusRowBot").Id;
                Assert.True(scope.Resolve<IRobotStatusService>().SetRobotStatus(robotId, "Ready").Success);
            }
            using (var scope = _fixture.BeginScope())
            {
                statusId = scope.Resolve<IRobotRepository>().First(r => r.Id == robotId).RobotStatus.Id;
                Assert.True(scope.Resolve<IRobotStatusService>().SetRobotStatus(robotId, "Paused").Success);
            }
            using (var scope = _fixture.BeginScope())
            {
                var status = scope.Resolve<IRobotRepository>().First(r => r.Id == robotId).RobotStatus;
                Assert.Equal((statusId, "Paused"), (status.Id, status.Status));
                Assert.Contains(scope.Resolve<IRobotStatusService>().GetRobotsIds().Data, r => r.Name == "StatusRowBot");
            }
        }
    }
}
