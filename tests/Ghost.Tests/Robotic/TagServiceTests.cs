/*
 * Tests the tag service on the shared fixture: a tag tree built through MainTagId, refused parent
 * changes, links from a tag to robots, scenarios and definitions, owner changes passed on to those
 * links, and the delete rule. Tags are created through Insert and found again by name, so each
 * test uses its own names. Several tests reopen a fixture scope to check what was actually
 * committed. A MainTagId of 0 marks a tag at the root.
 */
using Autofac;
using Ghost.Core.Data;
using Ghost.Entity.Common;
using Ghost.Entity.Robotic;
using Ghost.Model.Common.Tag;
using Ghost.Repository.Common;
using Ghost.Repository.Robotic;
using Ghost.Service.Common;
using Ghost.Tests.Service;
using System.Linq;
using Xunit;

namespace Ghost.Tests.Robotic
{
    public class TagServiceTests : IClassFixture<ServiceFixture>
    {
        private readonly ServiceFixture _fixture;

        public TagServiceTests(ServiceFixture fixture)
        {
            _fixture = fixture;
            RoboticData.Admin(fixture);
        }

        /// <summary>
        /// Inserts an active tag and returns its id, found by name through GetTags(1); the default
        /// mainTagId of 0 keeps it at the root.
        /// </summary>
        private static int Insert(ITagService tags, string name, int mainTagId = 0)
        {
            Assert.True(tags.Insert(new TagCreateModel { Name = name, IsActive = true, MainTagId = mainTagId }).Success);
            return tags.GetTags(1).Data.Single(t => t.Name == name).Id;
        }

        /// <summary>
        /// A child inserted under a parent lists that parent as MainTag, and a root tag lists
        /// MainTag id 0. GetTags with "All" puts an entry named "All" last. Updating the child with
        /// MainTagId 0 moves it to the root, and the new name shows in the dictionary under the id
        /// string.
        /// </summary>
        [Fact]
        public void Tree_ChildHangsUnderItsParent_AndAMovedChildUnderTheRoot()
        {
            using (var scope = _fixture.BeginScope())
            {
                var tags = scope.Resolve<ITagService>();
                int parent = Insert(tags, "Finance");
                int child = Insert(tags, "Payables", parent);

                var listed = tags.GetTags(1, "All").Data.ToList();
                Assert.Equal(parent, listed.Single(t => t.Id == child).MainTag.Id);
                Assert.Equal((0, "All"), (listed.Single(t => t.Id == parent).MainTag.Id, listed.Last().Name));
                Assert.Equal(parent, tags.GetTag(child).Data.MainTagId);

                Assert.True(tags.Update(new TagUpdateModel { Id = child, Name = "Payables2", IsActive = true, MainTagId = 0 }).Success);
                Assert.Equal(0, tags.GetTag(child).Data.MainTagId);
                Assert.Equal("Payables2", tags.GetTagsDictionary().Data[child.ToString()]);
            }
        }

        /// <summary>
        /// Making a tag its own parent, or the child of its own child, is refused, and the second
        /// refusal returns the asserted message. The second scope still finds Region at the root,
        /// so neither refused update wrote anything.
        /// </summary>
        [Fact]
        public void Update_RefusesTheTagItselfOrADescendantAsParent()
        {
            using (var scope = _fixture.BeginScope())
            {
                var tags = scope.Resolve<ITagService>();
                int parent = Insert(tags, "Region");
                int child = Insert(tags, "City", parent);

                var own = tags.Update(new TagUpdateModel { Id = parent, Name = "Region", IsActive = true, MainTagId = parent });
                var descendant = tags.Update(new TagUpdateModel { Id = parent, Name = "Region", IsActive = true, MainTagId = child });
                Assert.Equal((false, false, "Etiket güncellenirken hata oluştu."), (own.Success, descendant.Success, descendant.Message));
            }
            using (var scope = _fixture.BeginScope())
            {
                Assert.Equal(0, scope.Resolve<ITagService>().GetTags(1).Data.Single(t => t.Name == "Region").MainTag.Id);
            }
        }

        /// <summary>
        /// Links one robot, one scenario and one definition to a tag, then checks each related
        /// list. The robot list's choices leave out the robot that is already related, and an empty
        /// array clears the definition links.
        /// </summary>
        [Fact]
        public void Relations_LinkRobotsScenariosAndDefinitions()
        {
            using (var scope = _fixture.BeginScope())
            {
                var tags = scope.Resolve<ITagService>();
                int id = Insert(tags, "Ops");
                var robot = RoboticData.AddRobot(scope, "OpsBot");
                var scenario = new Scenario { Name = "OpsFlow" };
                var definition = new Definition { Name = "OpsUrl", Value = "x" };
                scope.Resolve<IScenarioRepository>().Add(scenario);
                scope.Resolve<IDefinitionRepository>().Add(definition);
                scope.Resolve<IUnitOfWork>().Commit();

                Assert.True(tags.UpdateRelatedRobots(id, new[] { robot.Id }).Success);
                // The 0 in the id list is expected to be skipped, because OpsFlow ends up as the
                // only related scenario.
                Assert.True(tags.UpdateRelatedScenarios(id, new[] { scenario.Id, 0 }).Success);
                Assert.True(tags.UpdateDefinitions(id, new[] { definition.Id }).Success);

                var robots = tags.GetRobotsList(id).Data;
                Assert.Equal(robot.Id, robots.RelatedRobots.Single().Id);
                Assert.DoesNotContain(robots.Robots, r => r.Id == robot.Id);
                Assert.Equal("OpsFlow", tags.GetScenariosList(id).Data.RelatedScenarios.Single().Name);
                Assert.Equal("OpsUrl", tags.GetDefinitionList(id).Data.RelatedDefinitions.Single().Name);
                // RobotIds is a comma-joined string with a trailing comma, for example "15,".
                Assert.Equal(robot.Id + ",", tags.GetTag(id).Data.RobotIds);

                Assert.True(tags.UpdateDefinitions(id, new int[0]).Success);
                Assert.Empty(tags.GetDefinitionList(id).Data.RelatedDefinitions);
            }
        }

        /// <summary>
        /// Owners set on a tag are copied to the tag's robots. Replacing first with second moves
        /// the robot to second and also removes first from the tag's scenario, though second is not
        /// added there. An update that includes the id 99999 fails and leaves the owners unchanged,
        /// and a selection of only 0 clears the owners of both the tag and its robot.
        /// </summary>
        [Fact]
        public void Owners_AreCopiedToTheTagsRobots_AndDroppedOwnersLeaveRobotsAndScenarios()
        {
            int id, firstId, secondId, robotId, scenarioId;
            using (var scope = _fixture.BeginScope())
            {
                var tags = scope.Resolve<ITagService>();
                id = Insert(tags, "Team");
                var first = RoboticData.AddUser(scope, "teamfirst");
                secondId = RoboticData.AddUser(scope, "teamsecond").Id;
                robotId = RoboticData.AddRobot(scope, "TeamBot").Id;
                var scenario = new Scenario { Name = "TeamFlow" };
                // first owns the scenario directly from the start, so its empty Owners list later
                // shows that dropping a tag owner also reaches scenarios.
                scenario.Owners.Add(first);
                scope.Resolve<IScenarioRepository>().Add(scenario);
                scope.Resolve<IUnitOfWork>().Commit();
                (firstId, scenarioId) = (first.Id, scenario.Id);
                Assert.True(tags.UpdateRelatedRobots(id, new[] { robotId }).Success);
                Assert.True(tags.UpdateRelatedScenarios(id, new[] { scenarioId }).Success);
                Assert.True(tags.UpdateOwners(id, new[] { firstId }, "").Success);
            }
            using (var scope = _fixture.BeginScope())
            {
                // After the first owner update, the robot's owners are exactly the tag's owners.
                Assert.Equal(new[] { firstId }, scope.Resolve<IRobotRepository>().First(r => r.Id == robotId).Owners.Select(u => u.Id));
                Assert.True(scope.Resolve<ITagService>().UpdateOwners(id, new[] { secondId }, "").Success);
            }
            using (var scope = _fixture.BeginScope())
            {
                Assert.Equal(secondId, scope.Resolve<ITagService>().GetOwnerList(id).Data.Owners.Single().Id);
                Assert.Equal(new[] { secondId }, scope.Resolve<IRobotRepository>().First(r => r.Id == robotId).Owners.Select(u => u.Id));
                Assert.Empty(scope.Resolve<IScenarioRepository>().First(s => s.Id == scenarioId).Owners);
                // Including 99999 makes the whole update fail, and the next scope shows second
                // still as the only owner.
                Assert.False(scope.Resolve<ITagService>().UpdateOwners(id, new[] { firstId, 99999 }, "").Success);
            }
            using (var scope = _fixture.BeginScope())
            {
                // the failed update kept the owner; an empty selection (the form's 0) drops him everywhere
                Assert.Equal(secondId, scope.Resolve<ITagService>().GetOwnerList(id).Data.Owners.Single().Id);
                Assert.True(scope.Resolve<ITagService>().UpdateOwners(id, new[] { 0 }, "").Success);
            }
            using (var scope = _fixture.BeginScope())
            {
                Assert.Empty(scope.Resolve<ITagService>().GetOwnerList(id).Data.Owners);
                Assert.Empty(scope.Resolve<IRobotRepository>().First(r => r.Id == robotId).Owners);
            }
        }

        /// <summary>
        /// Deleting a parent that has a live child is refused with the asserted message, and the
        /// parent stays undeleted. Once the child is deleted, the parent can be deleted too.
        /// Deletion sets IsDeleted on the row, and GetTags stops listing it.
        /// </summary>
        [Fact]
        public void Delete_IsRefusedWhileALiveChildExists()
        {
            int parent, child;
            using (var scope = _fixture.BeginScope())
            {
                var tags = scope.Resolve<ITagService>();
                parent = Insert(tags, "Parent");
                child = Insert(tags, "Child", parent);

                var refused = tags.Delete(parent);

                Assert.Equal((false, "Alt etiketi olan bir etiket silinemez."), (refused.Success, refused.Message));
            }
            using (var scope = _fixture.BeginScope())
            {
                var tags = scope.Resolve<ITagService>();
                Assert.False(scope.Resolve<ITagRepository>().First(t => t.Id == parent).IsDeleted);
                Assert.True(tags.Delete(child).Success);
                Assert.True(tags.Delete(parent).Success);
            }
            using (var scope = _fixture.BeginScope())
            {
                Assert.DoesNotContain(scope.Resolve<ITagService>().GetTags(1).Data, t => t.Id == parent);
                Assert.True(scope.Resolve<ITagRepository>().First(t => t.Id == parent).IsDeleted);
            }
        }
    }
}
