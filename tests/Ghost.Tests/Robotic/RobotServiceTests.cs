/*
 * Integration tests drive the robot service against the fixture's database and Redis, each test
 * opening its own dependency scope and seeding rows through RoboticData. Many tests read results
 * back in a second scope, so assertions see committed data rather than entities the first scope
 * still tracks. Published subscribes to a Redis channel before a service call and blocks until a
 * message arrives, so trigger and stop tests can check both the payload and the returned result.
 * AddRobotsWithJobs writes scheduler rows straight into the organization database, and the job
 * calendar and profile tests then read those rows through the service.
 */
using Autofac;
using Ghost.Core.Data;
using Ghost.Core.Enums;
using Ghost.Core.Helpers;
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
    /// <summary>
    /// IClassFixture makes xUnit share one ServiceFixture across every test here, so robots and
    /// users from other tests stay in the data; each test therefore uses its own names and filters
    /// by id or name.
    /// </summary>
    public class RobotServiceTests : IClassFixture<ServiceFixture>
    {
        private readonly ServiceFixture _fixture;

        public RobotServiceTests(ServiceFixture fixture)
        {
            _fixture = fixture;
            // Runs before every test, because xUnit builds a new instance of the class for each
            // test method.
            RoboticData.Admin(fixture);
        }

        /// <summary>
        /// Subscribes to a Redis channel, runs the action and returns the first message published on it.
        /// </summary>
        private static string Published(ILifetimeScope scope, string channel, Action action)
        {
            // The subscriber callback runs on a Redis thread; the blocking collection hands its
            // message over to the test thread.
            var received = new BlockingCollection<string>();
            var subscriber = scope.Resolve<IRedisStore>().GetDatabase().Multiplexer.GetSubscriber();
            // Subscribing before the action runs matters, because Redis pub/sub keeps no message
            // for a channel that had no subscriber at publish time.
            subscriber.Subscribe(channel, (c, v) => received.Add(v));
            try
            {
                action();
                // Waits at most 5000 ms; on timeout the assertion fails and names the channel.
                Assert.True(received.TryTake(out var message, 5000), "nothing published on " + channel);
                return message;
            }
            finally
            {
                // Unsubscribing in finally leaves the channel without listeners even when the
                // assertion failed, and later asserts rely on that to expect a failed publish.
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

                // The robot takes its name from NtUser and its machine from the handshake's Name,
                // e.g. "hs" on "HS-PC", and starts inactive as an Rpa robot.
                var created = robots.Register(handshake).Data;
                Assert.Equal(("hs", "HS-PC", false, RobotType.Rpa), (created.Name, created.Machine, created.IsActive, created.RobotType));

                handshake.Version = "1.1";
                // A second handshake from the same user and machine returns the existing robot
                // rather than a new one, and it carries the new version.
                Assert.Equal(created.Id, robots.Register(handshake).Data.Id);
            }
            // A fresh scope, so the version is read from the database rather than from the first
            // scope's tracked entity.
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

                // UpdateLastRuntime refuses while the registered robot is still inactive.
                Assert.False(robots.UpdateLastRuntime(handshake).Success);
                // The robot is activated directly through the repository and committed so the
                // service's next lookup sees it.
                scope.Resolve<IRobotRepository>().First(r => r.Id == id).IsActive = true;
                scope.Resolve<IUnitOfWork>().Commit();
                Assert.True(robots.UpdateLastRuntime(handshake).Success);

                handshake.LicenseKey = "KEY-1";
                // The first key is stored; the second call also reports success but leaves "KEY-1"
                // in place, as the check in the next scope shows.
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
        public void Trigger_ClosesTheOpenRuns_AndServiceTriggerPublishesToo()
        {
            int robotId;
            using (var scope = _fixture.BeginScope())
            {
                var robot = RoboticData.AddRobot(scope, "TriggerBot");
                robotId = robot.Id;
                var transactions = scope.Resolve<IRobotScenarioTransactionRepository>();
                // Neither run has an EndDate, so both count as open runs for the trigger to close.
                transactions.Add(new RobotScenarioTransaction { Robot = robot, StartDate = DateTime.Now.AddHours(-2) });
                transactions.Add(new RobotScenarioTransaction { Robot = robot, StartDate = DateTime.Now.AddHours(-1) });
                scope.Resolve<IUnitOfWork>().Commit();
                var robots = scope.Resolve<IRobotService>();
                var model = new TriggerScenarioModel { RobotId = robot.Id, TenanatName = _fixture.TenantName, Scenario = "Invoices", TriggerId = 7 };
                // Channel format robot_trigger_{robotId}_{tenant}; the payload is
                // scenario;triggerId;robotId;tenant, e.g. "Invoices;7;42;tenant" for robot 42.
                var channel = $"robot_trigger_{robot.Id}_{_fixture.TenantName}";
                Ghost.Core.Types.Result result = null;

                Assert.Equal($"Invoices;7;{robot.Id};{_fixture.TenantName}", Published(scope, channel, () => result = robots.Trigger(model)));
                // The result message carries the scenario and robot name.
                Assert.Equal("Invoices senaryosu TriggerBot robotunda başlatıldı.", result.Message);
                // ServiceTrigger publishes the same payload on the same channel as Trigger.
                Assert.Equal($"Invoices;7;{robot.Id};{_fixture.TenantName}", Published(scope, channel, () => result = robots.ServiceTrigger(model)));
                Assert.True(result.Success);
                // Robot id -1 matches no robot, so ServiceTrigger fails.
                Assert.False(robots.ServiceTrigger(new TriggerScenarioModel { RobotId = -1, TenanatName = _fixture.TenantName, Scenario = "Invoices" }).Success);
                // Published has already unsubscribed, and Trigger is expected to fail when its
                // publish reaches no subscriber.
                Assert.False(robots.Trigger(model).Success, "nobody listens on the channel");
            }
            using (var scope = _fixture.BeginScope())
            {
                // Read in a fresh scope: both open runs must have an EndDate after the trigger
                // calls.
                var runs = scope.Resolve<IRobotScenarioTransactionRepository>().Find(t => t.Robot.Id == robotId).ToList();
                Assert.Equal(2, runs.Count);
                Assert.All(runs, t => Assert.NotNull(t.EndDate));
            }
        }

        [Fact]
        public void Stop_PublishesRobotAndTenant()
        {
            using (var scope = _fixture.BeginScope())
            {
                var robot = RoboticData.AddRobot(scope, "StopBot");
                Ghost.Core.Types.Result result = null;

                // Stop uses the channel robot_stop_{robotId}_{tenant} and publishes
                // robotId;tenant.
                var message = Published(scope, $"robot_stop_{robot.Id}_{_fixture.TenantName}", () => result = scope.Resolve<IRobotService>().Stop(robot.Id, _fixture.TenantName));

                Assert.Equal($"{robot.Id};{_fixture.TenantName}", message);
                Assert.Equal("StopBot robotu durduruldu.", result.Message);
                // After Published unsubscribes, no one receives the stop message, and Stop reports
                // failure.
                Assert.False(scope.Resolve<IRobotService>().Stop(robot.Id, _fixture.TenantName).Success, "nobody listens on the channel");
            }
        }

        [Fact]
        public void StatusList_ReadsTheRobotKeysFromRedis()
        {
            using (var scope = _fixture.BeginScope())
            {
                var robot = RoboticData.AddRobot(scope, "StatusBot");
                var redis = scope.Resolve<IRedisStore>().GetDatabase();
                // All three status keys share the suffix {robotId}_{tenant}.
                var suffix = $"{robot.Id}_{_fixture.TenantName}";
                // The one-minute expiry lets these keys lapse instead of lingering for later
                // tests.
                redis.StringSet("robot_status_" + suffix, "Running: Invoices", TimeSpan.FromMinutes(1));
                redis.StringSet("robot_activity_" + suffix, "Click", TimeSpan.FromMinutes(1));
                // The scenario id is stored as the string "12" and comes back as the int 12.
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
                // The password is set on the entity directly, bypassing the service.
                robot.NtPassword = "secret";
                scope.Resolve<IUnitOfWork>().Commit();
                var model = robots.Get(robot.Id).Data;
                // Get never hands the stored password back in the model.
                Assert.True(string.IsNullOrEmpty(model.NtPassword));
                model.Name = "ListBot2";
                // A negative threshold is sent so the test can check what Update stores.
                model.WorkingThreshold = -5;
                Assert.True(robots.Update(model).Success);

                // The threshold comes back as 0, and the tracked entity still holds "secret", so
                // an update with an empty password keeps the stored one.
                Assert.Equal((0, "secret"), (robots.Get(robot.Id).Data.WorkingThreshold, robot.NtPassword));
                Assert.Equal(RobotType.Rpa, robots.GetRobotType(robot.Id).Data);
                Assert.Contains(robots.GetRobots(1, null).Data, r => r.Name == "ListBot2");
                Assert.Contains(robots.GetAll().Data, r => r.Name == "ListBot2");
                // The lower-case search "listbot2" finds "ListBot2", so the search ignores case.
                Assert.Single(robots.GetRobotsWithPagination(1, 10, "listbot2", null).Data.Items);
                Assert.Contains(robots.GetRobotNamesOnly().Data, r => r.Name == "ListBot2");
                // The RPA name list formats entries as "id - name", e.g. "42 - ListBot2".
                Assert.Contains(robots.GetRPARobotNamesOnly().Data, r => r.Name == robot.Id + " - ListBot2");
                // The dictionary is keyed by the id as a string, with values shaped "(id) name".
                Assert.Equal($"({robot.Id}) ListBot2", robots.GetRobotsDictionary().Data[robot.Id.ToString()]);

                // After Delete, Get fails and the name list no longer holds the robot.
                Assert.True(robots.Delete(robot.Id).Success);
                Assert.False(robots.Get(robot.Id).Success);
                Assert.DoesNotContain(robots.GetRobotNamesOnly().Data, r => r.Id == robot.Id);
            }
        }

        [Fact]
        public void Paging_TakesNoSearchText_TheActiveState_AndRobotsPastABadCacheValue()
        {
            using (var scope = _fixture.BeginScope())
            {
                var robots = scope.Resolve<IRobotService>();
                var (active, passive) = (RoboticData.AddRobot(scope, "PageBotA"), RoboticData.AddRobot(scope, "PageBotB"));
                passive.IsActive = false;
                scope.Resolve<IUnitOfWork>().Commit();
                var redis = scope.Resolve<IRedisStore>().GetDatabase();
                // "none" is not a number, and the paging calls below must still succeed and list
                // this robot.
                redis.StringSet($"robot_scenario_{active.Id}_{_fixture.TenantName}", "none", TimeSpan.FromMinutes(1));
                // A page size of 1000 keeps every robot of the shared fixture on one page.
                Func<string, IEnumerable<int>> page = text => robots.GetRobotsWithPagination(1, 1000, text, null).Data.Items.Select(r => r.Id);

                // Paging with no search text succeeds.
                Assert.True(robots.GetRobotsWithPagination(1, 10, null, null).Success);
                // "pagebot" matches both robots; ids are sorted so the comparison ignores the
                // service's order.
                Assert.Equal(new[] { active.Id, passive.Id }, page("pagebot").OrderBy(i => i));
                // The search terms "aktif" and "pasif" select robots by active state: the active
                // robot appears only for "aktif", the deactivated one for "pasif".
                Assert.Contains(active.Id, page("aktif"));
                Assert.DoesNotContain(active.Id, page("pasif"));
                Assert.Contains(passive.Id, page("pasif"));
            }
        }

        [Fact]
        public void Profile_CountsRunsErrorsAndProcessedItems_AndListsActionsAndRuns()
        {
            int robotId;
            int[] runIds;
            using (var scope = _fixture.BeginScope())
            {
                var robot = RoboticData.AddRobot(scope, "ProfileBot");
                var transactions = scope.Resolve<IRobotScenarioTransactionRepository>();
                // Run time: the seeded RobotTimeOfRunsRobotProfile report, whole hours of the finished runs (90 + 45 minutes).
                transactions.Add(new RobotScenarioTransaction { Robot = robot, StartDate = DateTime.Today.AddHours(8), EndDate = DateTime.Today.AddHours(9.5), SuccessProcessCount = 4 });
                // Worked numbers: 3 runs, 1 with IsError, processed items 4 + 1 = 5; the open
                // third run adds no time, and 1.5 h + 0.75 h = 2.25 h is expected as "2".
                transactions.Add(new RobotScenarioTransaction { Robot = robot, StartDate = DateTime.Today.AddHours(10), EndDate = DateTime.Today.AddHours(10.75), IsError = true, SuccessProcessCount = 1 });
                transactions.Add(new RobotScenarioTransaction { Robot = robot, StartDate = DateTime.Today.AddHours(11) });
                scope.Resolve<IUnitOfWork>().Commit();
                (robotId, runIds) = (robot.Id, robot.Transactions.Select(t => t.Id).ToArray());
                // Actions are created after the runs, in the order Start then Complete.
                var robots = scope.Resolve<IRobotService>();
                Assert.True(robots.CreateRobotAction(new RobotActionCreateModel { RobotId = robotId, Type = "Start", Title = "Started", Description = "" }).Success);
                Assert.True(robots.CreateRobotAction(new RobotActionCreateModel { RobotId = robotId, Type = "Complete", Title = "Finished", Description = "" }).Success);
            }
            using (var scope = _fixture.BeginScope())
            {
                var profile = scope.Resolve<IRobotService>().GetRobotProfile(robotId).Data;

                Assert.Equal((3, 1, 5, "ProfileBot", "2"), (profile.NumberOfRuns, profile.NumberOfErrors, profile.SuccessProcessCount, profile.Name, profile.TimeOfRuns));
                // "Finished" was created last and is listed first, so actions come newest first.
                Assert.Equal(new[] { "Finished", "Started" }, profile.RobotActions.Select(a => a.Title));
                // Run ids are sorted because only the set of runs is asserted, not their order.
                Assert.Equal(runIds, profile.RobotScenarioTransactionListModel.Select(t => t.Id).OrderBy(i => i));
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

                // Owners are replaced by the given user ids.
                Assert.True(robots.UpdateOwners(robot.Id, new[] { owner.Id }, "").Success);
                var owners = robots.GetOwnerList(robot.Id).Data;
                Assert.Equal(owner.Id, owners.Owners.Single().Id);
                // The candidate Users list leaves out users who already own the robot.
                Assert.DoesNotContain(owners.Users, u => u.Id == owner.Id);

                Assert.True(robots.UpdateScenarioOwners(robot.Id, new[] { scenario.Id }, "").Success);
                // Linking scenario ids to the robot lists them back by name.
                Assert.Equal("Payroll", robots.GetScenarioOwnerList(robot.Id).Data.OwnerScenarios.Single().Name);

                Assert.True(robots.UpdateScenarioNotification(robot.Id, new[] { scenario.Id }, "").Success);
                // The owner's newest notification is read straight from the context, highest id
                // first.
                var notification = scope.Resolve<IGhostContext>().Context.Set<Ghost.Entity.Messaging.Notification>()
                    .Where(n => n.User.Id == owner.Id).OrderByDescending(n => n.Id).First();
                // The description ends with a line break followed by " Payroll", the linked
                // scenario's name.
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
                // The tag holds the user and both robots A and B, and the user owns A and B; the
                // lonely robot has no tag and no owner.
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

                // Robots sharing a tag, or sharing an owner, pass the robot-to-robot checks; a
                // user tagged on or owning robot B passes the user checks.
                Assert.True(robots.CheckTagsByGivenRobotIds(a.Id, b.Id).Data);
                Assert.True(robots.CheckOwnersByGivenRobotIds(a.Id, b.Id).Data);
                Assert.True(robots.CheckTagsByGivenUserAndRobotId(user.Id, b.Id).Data);
                Assert.True(robots.CheckOwnersByGivenUserAndRobotId(user.Id, b.Id).Data);

                // The lonely robot shares nothing with B, and the stranger has neither a tag nor
                // ownership, so each check is false.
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
            // A scope opened straight from the bootstrapper carries no current user, and the
            // profile request fails.
            using (var scope = Ghost.IoC.AutofacBootstrapper.BeginScope(_fixture.TenantName))
            {
                Assert.False(scope.Resolve<IRobotService>().GetRobotProfile(robotId).Success, "no current user");
            }
            // StrangerScope acts as the given user, who has no tag or ownership on the robot yet.
            using (var scope = RoboticData.StrangerScope(_fixture, strangerId))
            {
                var robots = scope.Resolve<IRobotService>();
                // Get, Stop and Trigger are all refused, and the robot list leaves the robot out.
                Assert.False(robots.Get(robotId).Success);
                Assert.False(robots.Stop(robotId, _fixture.TenantName).Success);
                Assert.False(robots.Trigger(new TriggerScenarioModel { RobotId = robotId, TenanatName = _fixture.TenantName, Scenario = "X" }).Success);
                Assert.DoesNotContain(robots.GetRobots(1, null).Data, r => r.Id == robotId);

                // A tag holding both the stranger and the robot is what grants access.
                var tag = new Ghost.Entity.Common.Tag { Name = "Guard", IsActive = true };
                tag.Users.Add(scope.Resolve<IUserRepository>().First(u => u.Id == strangerId));
                tag.Robots.Add(scope.Resolve<IRobotRepository>().First(r => r.Id == robotId));
                scope.Resolve<ITagRepository>().Add(tag);
                scope.Resolve<IUnitOfWork>().Commit();

                // The same service instance now returns the robot, so access is checked on each
                // call rather than fixed when the service was resolved.
                Assert.Equal("GuardedBot", robots.Get(robotId).Data.Name);
            }
        }

        [Fact]
        public void WindowsServiceRobots_AreTheRobotsOfTheMachinesServiceUser()
        {
            using (var scope = _fixture.BeginScope())
            {
                var robots = scope.Resolve<IRobotService>();
                // The robot is placed on machine "WS-PC", the machine the service lists are
                // queried for below.
                var robot = RoboticData.AddRobot(scope, "ServiceBot", "WS-PC");
                robot.NtPassword = "pw";
                scope.Resolve<IUnitOfWork>().Commit();

                // Before the robot is linked to the machine's service user, the listing fails.
                Assert.False(robots.GetWindowsServiceRobotList("WS-PC").Success);
                // The machine's service user is found by machine name and given the robot.
                var serviceUser = scope.Resolve<IRpaServiceUserRepository>().First(u => u.MachineName == "WS-PC");
                serviceUser.Robots.Add(robot);
                scope.Resolve<IUnitOfWork>().Commit();

                var serviceRobot = robots.GetWindowsServiceRobotList("WS-PC").Data.Single();
                // Unlike Get, this list hands back the stored password, and NtUser is the robot's
                // name.
                Assert.Equal(("GHOST", "ServiceBot", "pw", "ServiceBot-error@ghost.test"), (serviceRobot.Domain, serviceRobot.NtUser, serviceRobot.NtPassword, serviceRobot.NtMail));
                // Dictionary values use the "(id) name" form.
                Assert.Equal($"({robot.Id}) ServiceBot", robots.GetRobotsWindowsServiceDictionary("WS-PC").Data.Values.Single());
            }
        }

        [Fact]
        public void ActionLogAndReport_ListTheRobotsActionsInTheRange()
        {
            int robotId, ownerId;
            using (var scope = _fixture.BeginScope())
            {
                var robots = scope.Resolve<IRobotService>();
                var robot = RoboticData.AddRobot(scope, "LogBot");
                var owner = RoboticData.AddUser(scope, "logowner");
                // The owner is added so action notifications reach someone.
                robot.Owners.Add(owner);
                scope.Resolve<IUnitOfWork>().Commit();
                (robotId, ownerId) = (robot.Id, owner.Id);

                Assert.True(robots.CreateRobotAction(new RobotActionCreateModel { RobotId = robotId, Type = "Complete", Title = "Run finished", Description = "ok" }).Success);
                Assert.True(robots.CreateRobotAction(new RobotActionCreateModel { RobotId = robotId, Type = "Error", Title = "Run failed", Description = "boom" }).Success);
                // An action for robot id -1 is refused.
                Assert.False(robots.CreateRobotAction(new RobotActionCreateModel { RobotId = -1, Type = "Error", Title = "No robot" }).Success);
            }
            using (var scope = _fixture.BeginScope())
            {
                var robots = scope.Resolve<IRobotService>();
                // The search "FAILED" matches "Run failed" ignoring case; actions created today
                // are still found with EndTime at today's midnight, so the end bound covers that
                // day.
                var log = robots.GetRobotActionListModel(new RobotActionsLogModel { RobotId = robotId, StartTime = DateTime.Today.AddDays(-1), EndTime = DateTime.Today, Search = "FAILED" }).Data;
                Assert.Equal("boom", log.Single().Description);

                // A two-hour window around now holds both actions.
                var report = robots.CreateReport(DateTime.Now.AddHours(-1), DateTime.Now.AddHours(1), robotId);
                Assert.Equal(new[] { "Run failed", "Run finished" }, report.Data.Select(a => a.Title).OrderBy(t => t));
                // A window with no actions makes the report fail rather than return an empty list.
                Assert.False(robots.CreateReport(DateTime.Now.AddDays(-3), DateTime.Now.AddDays(-2), robotId).Success);
                var notified = scope.Resolve<IGhostContext>().Context.Set<Ghost.Entity.Messaging.Notification>().Where(n => n.User.Id == ownerId).Select(n => n.Title).ToList();
                // Each action notified the owner with a title formed "Title - Robot adı:
                // RobotName".
                Assert.Equal(new[] { "Run failed - Robot adı: LogBot", "Run finished - Robot adı: LogBot" }, notified.OrderBy(t => t));
            }
        }

        [Fact]
        public void RobotStatus_IsStoredOnceAndOverwritten()
        {
            int robotId, statusId;
            using (var scope = _fixture.BeginScope())
            {
                robotId = RoboticData.AddRobot(scope, "StatusRowBot").Id;
                // The first status creates the robot's status row.
                Assert.True(scope.Resolve<IRobotStatusService>().SetRobotStatus(robotId, "Ready").Success);
            }
            using (var scope = _fixture.BeginScope())
            {
                // The row id is kept so the next call can be checked for overwriting rather than
                // adding.
                statusId = scope.Resolve<IRobotRepository>().First(r => r.Id == robotId).RobotStatus.Id;
                Assert.True(scope.Resolve<IRobotStatusService>().SetRobotStatus(robotId, "Paused").Success);
            }
            using (var scope = _fixture.BeginScope())
            {
                var status = scope.Resolve<IRobotRepository>().First(r => r.Id == robotId).RobotStatus;
                // The same row now holds "Paused".
                Assert.Equal((statusId, "Paused"), (status.Id, status.Status));
                Assert.Contains(scope.Resolve<IRobotStatusService>().GetRobotsIds().Data, r => r.Name == "StatusRowBot");
            }
        }

        /// <summary>
        /// Two robots of the tenant, each with the rows that the scheduler leaves in the organization database for a
        /// scheduled trigger and a recurring job (the README's form), and the same rows of another tenant for the first.
        /// </summary>
        private (Robot, Robot) AddRobotsWithJobs(ILifetimeScope scope)
        {
            // Robots A and B get jobs; A also gets the other tenant's copy.
            var robots = (RoboticData.AddRobot(scope, "JobBotA"), RoboticData.AddRobot(scope, "JobBotB"));
            using (var ado = new AdoHelper(ConnectionStringHelper.GetForGhostOrganizationDatabase()))
            {
                // Each tuple gives a Job row whose Arguments is a JSON array holding an escaped
                // JSON string. A State row keyed by SQLite's last_insert_rowid() gives the
                // EnqueueAt time. A recurring-jobs set entry and a Cron hash ("0 9 1 * *": minute
                // 0, hour 9, day 1) use the id RobotId:{id}-{scenario}-TenantName:{tenant}.
                foreach (var (tenant, id, scenario) in new[] { (_fixture.TenantName, robots.Item1.Id, "Invoice"), (_fixture.TenantName, robots.Item2.Id, "Payroll"), ("tenant_other", robots.Item1.Id, "Foreign") })
                    ado.ExecNonQuery(@"INSERT INTO Job (StateName, InvocationData, Arguments) VALUES ('Scheduled', '{""Type"":""TriggerJob"",""Method"":""Trigger""}', @Arguments);
INSERT INTO State (JobId, Data) VALUES (last_insert_rowid(), '{""EnqueueAt"":""2030-01-15T06:00:00.0000000Z"",""ScheduledAt"":""2029-12-01T06:00:00.0000000Z""}');
INSERT INTO [Set] ([Key], [Value]) VALUES ('recurring-jobs', @Id);
INSERT INTO Hash ([Key], Field, [Value]) VALUES ('recurring-job:' || @Id, 'Cron', '0 9 1 * *')",
                        "@Arguments", $"[\"{{\\\"TenanatName\\\":\\\"{tenant}\\\",\\\"RobotId\\\":{id},\\\"Scenario\\\":\\\"{scenario}\\\",\\\"TriggerId\\\":1}}\"]",
                        "@Id", $"RobotId:{id}-{scenario}-TenantName:{tenant}");
            }
            // The robots are returned uncommitted beyond what AddRobot did; callers commit when
            // they add more.
            return robots;
        }

        [Fact]
        public void JobCalendar_ListsTheRobotsJobs_OrThoseOfAllTheUsersRobots()
        {
            using (var scope = _fixture.BeginScope())
            {
                var (a, b) = AddRobotsWithJobs(scope);
                var owner = RoboticData.AddUser(scope, "jobowner");
                // The owner owns A only, which the owner's calendar below depends on.
                a.Owners.Add(owner);
                scope.Resolve<IUnitOfWork>().Commit();
                // The service's text for the cron "0 9 1 * *", as appended to recurring job
                // titles.
                string cron = " (Saat 09:00, ayın 1. günü)";

                var robotCalendar = scope.Resolve<IRobotService>().GetJobCalendarList(a.Id);
                Assert.True(robotCalendar.Success, robotCalendar.Message);
                // The first entry is the scheduled job: its start is 09:00, three hours after the
                // stored 06:00 UTC enqueue time; it ends on the following day and has no color.
                Assert.Equal(("Invoice", "2030-01-15T09:00:00", "2030-01-16", null), robotCalendar.Data.Select(j => (j.title, j.start, j.end, j.color)).First());
                // Every later entry is a recurrence of the cron job, titled with the cron text and
                // colored gray.
                Assert.All(robotCalendar.Data.Skip(1), j => Assert.Equal(("Invoice" + cron, "gray"), (j.title, j.color)));
                // The number of recurrence entries may vary by one.
                Assert.InRange(robotCalendar.Data.Count, 4, 5);

                // Id -1 asks for the jobs of all the robots instead of one robot.
                var all = scope.Resolve<IRobotService>().GetJobCalendarList(-1).Data.Select(j => j.title).ToList();
                // Superset, because jobs written by other tests also show up.
                Assert.Superset(new HashSet<string> { $"\\\"RobotId:-{a.Id} Invoice", $"\\\"RobotId:-{b.Id} Payroll", $"RobotId:{a.Id}-Invoice-TenantName:{_fixture.TenantName}{cron}", $"RobotId:{b.Id}-Payroll-TenantName:{_fixture.TenantName}{cron}" }, new HashSet<string>(all));
                // The other tenant's "Foreign" job never appears.
                Assert.DoesNotContain(all, t => t.Contains("Foreign"));

                // a job of the other robot whose trigger id is the owned robot's id
                using (var ado = new AdoHelper(ConnectionStringHelper.GetForGhostOrganizationDatabase()))
                    ado.ExecNonQuery(@"INSERT INTO Job (StateName, InvocationData, Arguments) VALUES ('Scheduled', '{""Type"":""TriggerJob"",""Method"":""Trigger""}', @Arguments);
INSERT INTO State (JobId, Data) VALUES (last_insert_rowid(), '{""EnqueueAt"":""2030-01-15T06:00:00.0000000Z""}')",
                        "@Arguments", $"[\"{{\\\"TenanatName\\\":\\\"{_fixture.TenantName}\\\",\\\"RobotId\\\":{b.Id},\\\"Scenario\\\":\\\"Payroll\\\",\\\"TriggerId\\\":{a.Id},\\\"RobotName\\\":\\\"JobBotB\\\"}}\"]");

                // The extra job belongs to B but has A's id as its TriggerId; the owner still sees
                // only A's titles, so jobs are matched on RobotId. Distinct folds the repeated
                // recurrence titles.
                using (var ownerScope = RoboticData.StrangerScope(_fixture, owner.Id))
                {
                    var owned = ownerScope.Resolve<IRobotService>().GetJobCalendarList(-1).Data.Select(j => j.title).Distinct();
                    Assert.Equal(new[] { $"\\\"RobotId:-{a.Id} Invoice", $"RobotId:{a.Id}-Invoice-TenantName:{_fixture.TenantName}{cron}" }, owned);
                }
            }
        }

        [Fact]
        public void Profile_ListsTheRobotsScheduledAndPeriodicJobs()
        {
            using (var scope = _fixture.BeginScope())
            {
                // Only A's jobs matter here; the other-tenant copy for A must be left out.
                var (a, _) = AddRobotsWithJobs(scope);

                var profile = scope.Resolve<IRobotService>().GetRobotProfile(a.Id).Data;

                // Single: exactly one scheduled and one periodic job for A in this tenant.
                var (scheduled, periodic) = (profile.ScheduledJobs.Single(), profile.PeriodicJobs.Single());
                // The scheduled value is the local time formatted dd.MM.yyyy HH:mm; the periodic
                // value is the cron text without parentheses, and its Id is the robot's id.
                Assert.Equal(("Invoice", "15.01.2030 09:00", a.Id, "Invoice", "Saat 09:00, ayın 1. günü"), (scheduled.Name, scheduled.Value, periodic.Id, periodic.Name, periodic.Value));
            }
        }
    }
}
