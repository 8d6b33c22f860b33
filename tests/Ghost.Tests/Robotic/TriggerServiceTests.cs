/*
 * Runs the trigger service end to end against the tenant database of ServiceFixture. NewTrigger
 * stores a scenario and a robot and returns a create model bound to both. Each test then works
 * through ITriggerService in several lifetime scopes, so that later scopes read what earlier ones
 * committed. The first test takes one trigger through insert, name check, update, active toggle,
 * listing, paging and delete. The second checks which trigger GetNextTriggerForRobot picks as the
 * robot reports on each one.
 */
using Autofac;
using Ghost.Core.Data;
using Ghost.Entity.Robotic;
using Ghost.Model.Job;
using Ghost.Repository.Common;
using Ghost.Repository.Robotic;
using Ghost.Service.Job;
using Ghost.Tests.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Ghost.Tests.Robotic
{
    public class TriggerServiceTests : IClassFixture<ServiceFixture>
    {
        private readonly ServiceFixture _fixture;

        public TriggerServiceTests(ServiceFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// The scenario is committed before its Id goes into the model. Both seed names come from
        /// the given name so listings can be matched back: "Nightly" gives NightlyFlow and
        /// NightlyBot.
        /// </summary>
        private static TriggerCreateModel NewTrigger(ILifetimeScope scope, string name)
        {
            var scenario = new Scenario { Name = name + "Flow" };
            scope.Resolve<IScenarioRepository>().Add(scenario);
            scope.Resolve<IUnitOfWork>().Commit();
            var robot = RoboticData.AddRobot(scope, name + "Bot");
            return new TriggerCreateModel { Name = name, CronTime = "0 9 * * *", ScenarioId = scenario.Id, RobotIds = new List<int> { robot.Id }, IsActive = true };
        }

        [Fact]
        public void Trigger_IsInsertedUpdatedToggledListedAndDeleted()
        {
            int id;
            using (var scope = _fixture.BeginScope())
            {
                var triggers = scope.Resolve<ITriggerService>();
                var create = NewTrigger(scope, "Nightly");
                // ExcludedDays goes in as text. A later scope reads it back from the repository as
                // stored dates.
                create.ExcludedDays = "2030-01-01";
                id = triggers.Insert(create).Data;
                // With id 0 the name counts as taken. With the trigger's own id it does not,
                // because the check leaves out the trigger being edited.
                var other = triggers.IsTriggerExistByName(0, "Nightly");
                var own = triggers.IsTriggerExistByName(id, "Nightly");
                Assert.Equal((true, true, true, false), (other.Success, other.Data, own.Success, own.Data));

                var model = triggers.GetTrigger(id).Data;
                model.Name = "Nightly2";
                model.CronTime = "*/15 * * * *";
                model.ExcludedDays = "2030-01-02";
                Assert.True(triggers.Update(model).Success);
                // The trigger was created active, so this toggle leaves it inactive, which the
                // listing below expects.
                Assert.True(triggers.ChangeIsActive(id).Success);

                var listed = triggers.GetTriggers(new TriggerListFilterModel { StartDate = DateTime.Today, EndDate = DateTime.Today }).Data.Single(t => t.Id == id);
                // LastStatus is "-" because no robot has reported on this trigger yet.
                Assert.Equal(("Nightly2", "NightlyBot", "NightlyFlow", false, "-"), (listed.Name, listed.RobotNames, listed.ScenarioName, listed.IsActive, listed.LastStatus));
                Assert.Equal("Her 15 dakikada bir", listed.CronDetail);
                // The lower-case search "nightly2" still finds the single renamed trigger, and the
                // paged list fills CronDetail the same way as the plain list.
                Assert.Equal(listed.CronDetail, triggers.GetTriggersWithPagination(new TriggerListWithPaginationFilterModel { StartDate = new DateTime(1900, 1, 1) }, 1, 10, "nightly2").Data.Items.Single().CronDetail);
            }
            using (var scope = _fixture.BeginScope())
            {
                // A fresh scope reads the committed row. Only the updated excluded day remains, so
                // Update replaces the list rather than adding to it.
                Assert.Equal(new DateTime(2030, 1, 2), scope.Resolve<ITriggerRepository>().First(t => t.Id == id).ExcludedDays.Single().Date);
                Assert.True(scope.Resolve<ITriggerService>().Delete(id).Success);
            }
            using (var scope = _fixture.BeginScope())
            {
                // After Delete, the trigger is gone from the listing.
                Assert.DoesNotContain(scope.Resolve<ITriggerService>().GetTriggers(new TriggerListFilterModel { StartDate = DateTime.Today, EndDate = DateTime.Today }).Data, t => t.Id == id);
            }
        }

        [Fact]
        public void NextTrigger_IsTheRobotsEarliestUnstartedTriggerOfTheNextDay_UntilTheRobotReportsIt()
        {
            int id, laterId, robotId;
            // Captured once so the final check can compare the stored LastStartDate with this
            // exact value.
            var started = DateTime.Now;
            using (var scope = _fixture.BeginScope())
            {
                var triggers = scope.Resolve<ITriggerService>();
                var create = NewTrigger(scope, "Soon");
                var soon = DateTime.Now.AddHours(2);
                create.TriggerTime = soon;
                id = triggers.Insert(create).Data;
                robotId = create.RobotIds[0];
                create.Name = "Later";
                create.TriggerTime = soon.AddHours(1);
                laterId = triggers.Insert(create).Data;

                // Both triggers are reported with an empty status, so both stay unstarted. The
                // earlier one, two hours ahead, is the next.
                Assert.True(triggers.UpdateByRobot(new TriggerRobotUpdateModel { Id = id, Status = "" }).Success);
                Assert.True(triggers.UpdateByRobot(new TriggerRobotUpdateModel { Id = laterId, Status = "" }).Success);
                var next = triggers.GetNextTriggerForRobot(robotId).Data;
                Assert.Equal((id, "SoonFlow", soon), (next.Id, next.ScenarioName, next.TriggerTime.Value));

                // Reporting "Running" with a start date takes this trigger out of the choice, so
                // the one an hour later becomes the next.
                Assert.True(triggers.UpdateByRobot(new TriggerRobotUpdateModel { Id = id, Status = "Running", LastStartDate = started }).Success);
                Assert.Equal(laterId, triggers.GetNextTriggerForRobot(robotId).Data.Id);
            }
            using (var scope = _fixture.BeginScope())
            {
                // A new scope confirms that UpdateByRobot committed the start date.
                Assert.Equal(started, scope.Resolve<ITriggerRepository>().First(t => t.Id == id).LastStartDate);
            }
        }
    }
}
