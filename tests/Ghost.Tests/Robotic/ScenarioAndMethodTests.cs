/*
 * Drives the scenario and method services through publishing, versioning, restoring, editing,
 * ownership, files, flow parsing and access checks, all on the shared ServiceFixture database.
 * Content is a two-node designer page built by Flow and encrypted with the scope's ICryptography,
 * and GetNodeModel and the dashboard metrics read it back. Publishing an existing name again, with
 * Override for scenarios or without IsNewMethod for methods, creates a new version and archives
 * the previous one. To check what other users may do, tests set up data in a fixture scope,
 * dispose it, and then reopen the tenant through RoboticData.StrangerScope with a roleless
 * identity.
 */
using Autofac;
using Ghost.Core.Data;
using Ghost.Core.Enums;
using Ghost.Core.Security;
using Ghost.Model.Robotic;
using Ghost.Service.Robotic;
using Ghost.Tests.Membership;
using Ghost.Tests.Service;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Ghost.Tests.Robotic
{
    public class ScenarioAndMethodTests : IClassFixture<ServiceFixture>
    {
        /// <summary>
        /// Node ids shared by every page Flow builds, so tests can compare the parsed NextNodeId
        /// and ErrorPortId with known values. Fail is only a port target: no node in the page
        /// carries that id.
        /// </summary>
        private static readonly Guid Start = Guid.NewGuid(), Click = Guid.NewGuid(), Fail = Guid.NewGuid();

        private readonly ServiceFixture _fixture;

        public ScenarioAndMethodTests(ServiceFixture fixture)
        {
            _fixture = fixture;
            // Ensures user 1 exists; publishing makes that signed-in user the owner, as the first
            // test asserts.
            RoboticData.Admin(fixture);
        }

        /// <summary>
        /// A designer page of two nodes, encrypted as the Studio stores it; ports are the xsi:type names given.
        /// </summary>
        private static string Flow(ILifetimeScope scope, string description, string nextPort = "Next", string errorPort = "Error")
        {
            // Start links to Click through a port of type nextPort, and Click links to Fail
            // through a port of type errorPort. Scenario tests keep the defaults "Next" and
            // "Error", while two method tests pass "NextPort" and "ErrorPort", and both sets of
            // ports parse to the same ids. The bounds 10,20 and 30,40 are the node locations the
            // flow view test checks.
            return scope.Resolve<ICryptography>().Encrypt("<Page xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" Description=\"" + description + "\"><Nodes>"
                + $"<Node Id=\"{Start}\" Name=\"Start\" xsi:type=\"StartNode\"><Bounds X=\"10\" Y=\"20\" /><Activity Type=\"Start\" /><Ports><Port xsi:type=\"{nextPort}\">{Click}</Port></Ports></Node>"
                + $"<Node Id=\"{Click}\" Name=\"Click\" xsi:type=\"ActivityNode\"><Bounds X=\"30\" Y=\"40\" /><Activity Type=\"Click\" /><Ports><Port xsi:type=\"{errorPort}\">{Fail}</Port></Ports></Node>"
                + "</Nodes></Page>");
        }

        /// <summary>
        /// Publishes version 1 of a scenario and returns its id.
        /// </summary>
        private static int Publish(ILifetimeScope scope, string name)
        {
            var scenarios = scope.Resolve<IScenarioService>();
            Assert.True(scenarios.Create(new ScenarioCreateModel { Name = name, Description = "v1", Content = Flow(scope, "v1"), IsLocalScenario = true }).Success);
            // Finds the id by name, so each test publishes under a name no other test in the class
            // uses.
            return scenarios.GetScenarioNames().Data.Single(s => s.Name == name).Id;
        }

        /// <summary>
        /// A first publish returns the new-scenario message and lands with Version 1 and
        /// ActiveVersion 1 but inactive, with user 1 as its only owner.
        /// </summary>
        [Fact]
        public void Publish_NewScenario_IsAnInactiveFirstVersionOwnedByThePublisher()
        {
            using (var scope = _fixture.BeginScope())
            {
                var scenarios = scope.Resolve<IScenarioService>();

                var result = scenarios.Create(new ScenarioCreateModel { Name = "Invoices", Description = "v1", Content = Flow(scope, "v1"), IsLocalScenario = true });

                Assert.Equal("New scenario published!", result.Message);
                var scenario = scenarios.GetScenarios(1, null, null).Data.Single(s => s.Name == "Invoices");
                Assert.Equal((1, 1, false), (scenario.Version, scenario.ActiveVersion, scenario.IsActive));
                Assert.Equal(1, scenarios.GetOwnerList(scenario.Id).Data.Owners.Single().Id);
            }
        }

        /// <summary>
        /// Sets a version-mail address, then republishes with Override. v1 moves to the archive
        /// with its own description, the live row becomes Version 2 with description "v2", and
        /// exactly one mail sent to that address carries the version notice text.
        /// </summary>
        [Fact]
        public void NewVersion_ArchivesTheOldOne_AndMailsTheVersionList()
        {
            using (var scope = _fixture.BeginScope())
            {
                var scenarios = scope.Resolve<IScenarioService>();
                int id = Publish(scope, "Payments");
                // A unique address, so Single finds only the mail sent in this test.
                string mailTo = "version-" + Guid.NewGuid().ToString("N") + "@ghost.test";
                var model = scenarios.Get(id).Data;
                model.VersionMailSendTo = mailTo;
                Assert.True(scenarios.Update(model).Success);

                var result = scenarios.Create(new ScenarioCreateModel { Name = "Payments", Description = "v2", Content = Flow(scope, "v2"), IsLocalScenario = true, Override = true });

                Assert.Equal("Version 2 published and activated!", result.Message);
                var archived = scenarios.GetArchivedScenarios(1, id).Data.Single();
                Assert.Equal((1, 1, "v1"), (archived.Version, archived.ActiveVersion, archived.Description));
                Assert.Equal((2, "v2"), (scenarios.Get(id).Data.Version, scenarios.Get(id).Data.Description));
                Assert.Contains("Senaryo Versiyon Bilgilendirme", Mails.All().Single(t => t.Contains(mailTo)));
            }
        }

        /// <summary>
        /// Restoring the archived v1 after publishing v2 sets ActiveVersion back to 1 while Version
        /// stays 2 and makes the scenario active. GetScenarioByName returns v1's content again, and
        /// v2 takes v1's place as the only archived row.
        /// </summary>
        [Fact]
        public void RestoreVersion_BringsBackTheArchivedContent_AndArchivesTheCurrentOne()
        {
            using (var scope = _fixture.BeginScope())
            {
                var scenarios = scope.Resolve<IScenarioService>();
                int id = Publish(scope, "Refunds");
                // Captures v1's stored content to compare with after the restore.
                string v1 = scenarios.GetScenarioByName("Refunds").Data;
                Assert.True(scenarios.Create(new ScenarioCreateModel { Name = "Refunds", Description = "v2", Content = Flow(scope, "v2"), IsLocalScenario = true, Override = true }).Success);

                Assert.True(scenarios.UpdateActiveScenario(scenarios.GetArchivedScenarios(1, id).Data.Single().Id).Success);

                var scenario = scenarios.GetScenarios(1, null, null).Data.Single(s => s.Id == id);
                Assert.Equal((1, 2, true), (scenario.ActiveVersion, scenario.Version, scenario.IsActive));
                Assert.Equal(v1, scenarios.GetScenarioByName("Refunds").Data);
                Assert.Equal("v2", scenarios.GetArchivedScenarios(1, id).Data.Single().Description);
            }
        }

        /// <summary>
        /// Edits one scenario's name, active flag, price, tag and external data, then checks the
        /// saved values and the filtered, paged, full and dictionary views. It ends with a soft
        /// delete that hides the scenario from Get and GetScenarioNames.
        /// </summary>
        [Fact]
        public void Scenario_IsUpdatedListedPagedAndSoftDeleted()
        {
            using (var scope = _fixture.BeginScope())
            {
                var scenarios = scope.Resolve<IScenarioService>();
                int id = Publish(scope, "Orders");
                // The tag is added straight through the repository so the update has an existing
                // tag id to link.
                var tag = new Ghost.Entity.Common.Tag { Name = "Sales", IsActive = true };
                scope.Resolve<Ghost.Repository.Common.ITagRepository>().Add(tag);
                scope.Resolve<IUnitOfWork>().Commit();
                var model = scenarios.Get(id).Data;
                model.Name = "Orders2";
                model.IsActive = true;
                // A negative price, which the assertion below expects to be stored as 0.
                model.Price = -3;
                model.TagIds = new List<int> { tag.Id };
                model.ScenarioExternalDatas.Add(new Ghost.Model.Robotic.Scenario.ScenarioExternalDataModel { Name = "Url", Value = "http://127.0.0.1" });

                Assert.True(scenarios.Update(model).Success);

                var saved = scenarios.Get(id).Data;
                Assert.Equal((0d, tag.Id, "Url"), (saved.Price, saved.TagIds.Single(), saved.ScenarioExternalDatas.Single().Name));
                Assert.Contains(scenarios.GetScenarios(1, null, new List<int?> { tag.Id }).Data, s => s.Id == id);
                // The lower-case search "orders2" is expected to find the renamed "Orders2".
                Assert.Single(scenarios.GetScenariosWithPagination(1, 10, "orders2", null, null).Data.Items);
                Assert.True(scenarios.GetScenariosWithPagination(1, 10, null, null, null).Success);
                Assert.Contains(scenarios.GetAll().Data, s => s.Id == id);
                // Keys are ids as strings, and values take the form "(id) Name"; for id 7 the
                // entry is "7" mapped to "(7) Orders2".
                Assert.Equal($"({id}) Orders2", scenarios.GetScenariosDictionary().Data[id.ToString()]);

                Assert.True(scenarios.Delete(id).Success);
                // After the delete, Get reports a failure instead of returning the row.
                Assert.False(scenarios.Get(id).Success);
                Assert.DoesNotContain(scenarios.GetScenarioNames().Data, s => s.Id == id);
            }
        }

        /// <summary>
        /// Replaces the scenario's owners with one new user and links one robot. It then checks the
        /// owner list, the orchestrator user list and the lookups from the robot side, including
        /// after the robot is deactivated and a tag with a deleted user is linked to the scenario.
        /// </summary>
        [Fact]
        public void OwnersAndRobotLinks_AreReplacedAndListed()
        {
            using (var scope = _fixture.BeginScope())
            {
                var scenarios = scope.Resolve<IScenarioService>();
                int id = Publish(scope, "Shipping");
                var model = scenarios.Get(id).Data;
                model.IsActive = true;
                Assert.True(scenarios.Update(model).Success);
                var owner = RoboticData.AddUser(scope, "shipper");
                var robot = RoboticData.AddRobot(scope, "ShipBot");

                // Passing one id leaves that user as the only owner, so user 1, set by publishing,
                // is dropped.
                Assert.True(scenarios.UpdateOwners(id, new[] { owner.Id }, "").Success);
                Assert.Equal(owner.Id, scenarios.GetOwnerList(id).Data.Owners.Single().Id);
                // The new owner is expected to be absent from the orchestrator's user list.
                Assert.DoesNotContain(scenarios.GetOwnerListForOrchestrator(id).Data.Users, u => u.Id == owner.Id);

                Assert.True(scenarios.UpdateRobotOwners(id, new[] { robot.Id }).Success);
                Assert.Equal("ShipBot", scenarios.GetRobotOwnerList(id).Data.OwnerRobots.Single().Name);
                // The robot is tracked in this scope, so the commit below saves its IsActive =
                // false along with the new tag. The robot owner list still names it afterwards.
                robot.IsActive = false;
                var tag = new Ghost.Entity.Common.Tag { Name = "Shipping", IsActive = true };
                tag.Users.Add(RoboticData.AddUser(scope, "goneshipper"));
                // Marks the tag's only user as deleted before the commit, so the orchestrator list
                // below is built with a deleted user reachable through the scenario's tag.
                tag.Users.Single().IsDeleted = true;
                tag.Scenarios.Add(scope.Resolve<Ghost.Repository.Robotic.IScenarioRepository>().First(s => s.Id == id));
                scope.Resolve<Ghost.Repository.Common.ITagRepository>().Add(tag);
                scope.Resolve<IUnitOfWork>().Commit();
                Assert.Equal("ShipBot", scenarios.GetRobotOwnerList(id).Data.OwnerRobots.Single().Name);
                Assert.True(scenarios.GetOwnerListForOrchestrator(id).Success);
                Assert.Equal(id, scenarios.GetScenariosForRobot(robot.Id, false).Data.Single().Id);
                // Takes the robot ids as a comma-separated string with a trailing comma, for
                // example "12,".
                Assert.Equal(id, scenarios.GetScenariosForRobots(robot.Id + ",", false).Data.Single().Id);
                Assert.Equal(id, scenarios.GetScenarioNamesByRobot(robot.Id).Data.Single().Id);
            }
        }

        /// <summary>
        /// Registers a temp file for a scenario and reads it back by scenario and by file id.
        /// Deleting it removes both the record and the file on disk.
        /// </summary>
        [Fact]
        public void Files_AreAddedListedAndDeletedFromDisk()
        {
            using (var scope = _fixture.BeginScope())
            {
                var scenarios = scope.Resolve<IScenarioService>();
                int id = Publish(scope, "Archive");
                // GetTempFileName creates an empty file, so File.Exists stays true until
                // DeleteScenarioFile runs.
                string path = Path.GetTempFileName();
                var file = new ScenarioFileListModel { FileId = Guid.NewGuid(), FileName = "input.xlsx", FilePath = path };

                Assert.True(scenarios.CreateScenarioFile(id, new List<ScenarioFileListModel> { file }).Success);
                Assert.Equal(file.FileId, scenarios.GetScenarioFiles(id).Data.Single().FileId);
                Assert.Equal("input.xlsx", scenarios.GetFileDetails(file.FileId).Data.FileName);

                Assert.True(scenarios.DeleteScenarioFile(file.FileId).Success);
                Assert.False(File.Exists(path));
                Assert.Empty(scenarios.GetScenarioFiles(id).Data);
            }
        }

        /// <summary>
        /// GetNodeModel decrypts the stored page and maps its nodes in page order. The Start node
        /// keeps its bounds 10,20 and its Next port target Click as NextNodeId, and the Click node
        /// gets its Error port target Fail as ErrorPortId.
        /// </summary>
        [Fact]
        public void FlowView_ReadsTheNodesOfTheEncryptedContent()
        {
            using (var scope = _fixture.BeginScope())
            {
                int id = Publish(scope, "Flow");

                var nodes = scope.Resolve<IScenarioService>().GetNodeModel(id, false).Data;

                Assert.Equal((NodeType.StartNode, 10, 20, Click), (nodes[0].NodeType, nodes[0].LocationX, nodes[0].LocationY, nodes[0].NextNodeId));
                Assert.Equal((NodeType.ActivityNode, "Click", Fail), (nodes[1].NodeType, nodes[1].Name, nodes[1].ErrorPortId));
            }
        }

        /// <summary>
        /// Activities are counted by each node's Activity Type. The flow has one Start and one
        /// Click, so the dictionary is exactly those two entries with 1 each. Across all scenarios,
        /// Click only needs to be at least 1 because other tests publish Click nodes too.
        /// </summary>
        [Fact]
        public void DashboardMetrics_CountTheActivitiesOfTheFlow()
        {
            using (var scope = _fixture.BeginScope())
            {
                var scenarios = scope.Resolve<IScenarioService>();
                int id = Publish(scope, "Metrics");

                var metrics = scenarios.GetScenarioDashboardMetrics(id).Data;

                Assert.Equal("Metrics", metrics.Name);
                Assert.Equal(new Dictionary<string, int> { ["Start"] = 1, ["Click"] = 1 }, metrics.UsageOfActivities);
                Assert.True(scenarios.GetAllScenarioDashboardMetrics().Data.UsageOfActivities["Click"] >= 1);
            }
        }

        /// <summary>
        /// User 1 publishes "Guarded" and a second version of it. A roleless user who owns nothing
        /// then tries to use it: the Override publish returns the name-clash message, and the plain
        /// publish fails. Get, Update, Delete, the flow view and restoring the archived row are all
        /// refused.
        /// </summary>
        [Fact]
        public void Stranger_CannotPublishOverOrOpenSomeoneElsesScenario()
        {
            int id, strangerId, archivedId;
            using (var scope = _fixture.BeginScope())
            {
                id = Publish(scope, "Guarded");
                strangerId = RoboticData.AddUser(scope, "scenariostranger").Id;
                Assert.True(scope.Resolve<IScenarioService>().Create(new ScenarioCreateModel { Name = "Guarded", Content = Flow(scope, "v2"), IsLocalScenario = true, Override = true }).Success);
                archivedId = scope.Resolve<IScenarioService>().GetArchivedScenarios(1, id).Data.Single().Id;
            }
            // The ids are carried out in locals because the setup scope is disposed before the
            // stranger's scope opens.
            using (var scope = RoboticData.StrangerScope(_fixture, strangerId))
            {
                var scenarios = scope.Resolve<IScenarioService>();

                var result = scenarios.Create(new ScenarioCreateModel { Name = "Guarded", Content = Flow(scope, "x"), IsLocalScenario = true, Override = true });
                Assert.False(scenarios.Create(new ScenarioCreateModel { Name = "Guarded", Content = Flow(scope, "x") }).Success);

                Assert.Equal("There is another scenario with the entered name. You don't have to permission for this process!", result.Message);
                Assert.False(scenarios.Get(id).Success);
                Assert.False(scenarios.Update(new ScenarioUpdateModel { Id = id, Name = "Taken", ScenarioExternalDatas = new List<Ghost.Model.Robotic.Scenario.ScenarioExternalDataModel>() }).Success);
                Assert.False(scenarios.Delete(id).Success);
                Assert.False(scenarios.GetNodeModel(id, false).Success);
                Assert.False(scenarios.UpdateActiveScenario(archivedId).Success);
            }
        }

        /// <summary>
        /// Three publishes leave two archived rows. After archiveowner is made a co-owner, each
        /// archived flow opens for that user under a roleless scope, so ownership alone grants
        /// access.
        /// </summary>
        [Fact]
        public void ArchivedFlows_OpenForTheScenariosOwner()
        {
            int id, ownerId;
            int[] archived;
            using (var scope = _fixture.BeginScope())
            {
                var scenarios = scope.Resolve<IScenarioService>();
                id = Publish(scope, "Archived");
                for (int v = 2; v <= 3; v++)
                    Assert.True(scenarios.Create(new ScenarioCreateModel { Name = "Archived", Description = "v" + v, Content = Flow(scope, "v" + v), IsLocalScenario = true, Override = true }).Success);
                ownerId = RoboticData.AddUser(scope, "archiveowner").Id;
                // UpdateOwners replaces the whole set, so user 1 is passed again to stay an owner
                // next to the new user.
                Assert.True(scenarios.UpdateOwners(id, new[] { 1, ownerId }, "").Success);
                archived = scenarios.GetArchivedScenarios(1, id).Data.Select(a => a.Id).ToArray();
            }
            using (var scope = RoboticData.StrangerScope(_fixture, ownerId))
            {
                Assert.Equal(2, archived.Length);
                // GetNodeModel is called with true and the id of an archived row, not the id of
                // the live scenario.
                Assert.All(archived, a => Assert.True(scope.Resolve<IScenarioService>().GetNodeModel(a, true).Success));
            }
        }

        /// <summary>
        /// Publishes method "Login" and activates it, then publishes again without IsNewMethod,
        /// which archives v1 and makes v2 live with the version message. Restoring the archive
        /// brings back v1's exact content as ActiveVersion 1 while Version stays 2.
        /// </summary>
        [Fact]
        public void Method_IsPublishedVersionedAndRestored()
        {
            using (var scope = _fixture.BeginScope())
            {
                var methods = scope.Resolve<IMethodService>();
                // This flow uses the NextPort and ErrorPort port types; the restore compares the
                // method's content with this exact encrypted string.
                string v1 = Flow(scope, "m1", "NextPort", "ErrorPort");
                Assert.True(methods.Create(new MethodCreateModel { Name = "Login", Description = "v1", Content = v1, IsNewMethod = true }).Success);
                int id = methods.GetMethods(1).Data.Single(m => m.Name == "Login").Id;
                var model = methods.Get(id).Data;
                model.IsActive = true;
                Assert.True(methods.Update(model).Success);

                Assert.Equal("Version 2 published and activated!", methods.Create(new MethodCreateModel { Name = "Login", Description = "v2", Content = Flow(scope, "m2") }).Message);
                var archived = methods.GetArchivedMethods(1, id).Data.Single();
                Assert.Equal((1, "v1"), (archived.Version, archived.Description));

                Assert.True(methods.UpdateActiveMethod(archived.Id).Success);
                var method = methods.GetAll().Data.Single(m => m.Id == id);
                Assert.Equal((1, 2, v1), (method.ActiveVersion, method.Version, method.Content));
            }
        }

        /// <summary>
        /// Takes one method through paged search, read by name, owners, files, flow parsing and
        /// delete in one scope.
        /// </summary>
        [Fact]
        public void Method_IsListedOwnedFiledFlowedAndDeleted()
        {
            using (var scope = _fixture.BeginScope())
            {
                var methods = scope.Resolve<IMethodService>();
                string content = Flow(scope, "m1", "NextPort", "ErrorPort");
                Assert.True(methods.Create(new MethodCreateModel { Name = "Logout", Content = content, IsNewMethod = true }).Success);
                int id = methods.GetMethodsWithPagination(1, 10, "logout").Data.Items.Single().Id;
                var owner = RoboticData.AddUser(scope, "methodowner");
                var file = new MethodFileListModel { FileId = Guid.NewGuid(), FileName = "m.txt", FilePath = Path.GetTempFileName() };

                // GetMethodByName returns the stored content, which equals the encrypted string
                // that was published.
                Assert.Equal(content, methods.GetMethodByName("Logout").Data);
                Assert.True(methods.UpdateOwners(id, new[] { 1, owner.Id }).Success);
                // Both ids passed to UpdateOwners are listed as owners.
                Assert.Equal(2, methods.GetOwnerList(id).Data.Owners.Count);
                Assert.True(methods.CreateMethodFile(id, new List<MethodFileListModel> { file }).Success);
                Assert.Equal("m.txt", methods.GetMethodFiles(id).Data.Single().FileName);
                Assert.Equal(file.FilePath, methods.GetFileDetails(file.FileId).Data.FilePath);
                Assert.True(methods.DeleteMethodFile(file.FileId).Success);
                // Deleting the file record also removes the temp file from disk.
                Assert.False(File.Exists(file.FilePath));
                var nodes = methods.GetNodeModel(id, false).Data;
                // With NextPort and ErrorPort ports, the parsed links are the same Click and Fail
                // ids as in the scenario flow test.
                Assert.Equal((Click, Fail), (nodes[0].NextNodeId, nodes[1].ErrorPortId));

                Assert.True(methods.Delete(id).Success);
                Assert.False(methods.Get(id).Success);
            }
        }

        /// <summary>
        /// An inactive method gets two archived versions. A stranger can neither republish it nor
        /// restore an archived version. A co-owner can open every archived flow and restore one,
        /// yet the fresh read still shows the method inactive with description "v3".
        /// </summary>
        [Fact]
        public void InactiveMethod_IsRestoredAndItsArchiveOpenedByTheOwner_ButNotByAStranger()
        {
            int id, ownerId, strangerId;
            int[] archived;
            using (var scope = _fixture.BeginScope())
            {
                var methods = scope.Resolve<IMethodService>();
                Assert.True(methods.Create(new MethodCreateModel { Name = "Archive", Description = "v1", Content = Flow(scope, "m1"), IsNewMethod = true }).Success);
                id = methods.GetMethodsWithPagination(1, 10, "archive").Data.Items.Single().Id;
                for (int v = 2; v <= 3; v++)
                    Assert.True(methods.Create(new MethodCreateModel { Name = "Archive", Description = "v" + v, Content = Flow(scope, "m" + v) }).Success);
                (ownerId, strangerId) = (RoboticData.AddUser(scope, "methodarchiver").Id, RoboticData.AddUser(scope, "methodstranger").Id);
                Assert.True(methods.UpdateOwners(id, new[] { 1, ownerId }).Success);
                archived = methods.GetArchivedMethods(1, id).Data.Select(a => a.Id).ToArray();
                Assert.Equal(2, archived.Length);
            }
            using (var scope = RoboticData.StrangerScope(_fixture, strangerId))
            {
                var methods = scope.Resolve<IMethodService>();
                // Without IsNewMethod this is a republish of a method the stranger does not own,
                // and it fails.
                Assert.False(methods.Create(new MethodCreateModel { Name = "Archive", Description = "x", Content = Flow(scope, "x") }).Success);
                Assert.False(methods.UpdateActiveMethod(archived[0]).Success);
            }
            using (var scope = RoboticData.StrangerScope(_fixture, ownerId))
            {
                var methods = scope.Resolve<IMethodService>();
                Assert.All(archived, a => Assert.True(methods.GetNodeModel(a, true).Success));
                Assert.True(methods.UpdateActiveMethod(archived[0]).Success);
            }
            // A new fixture scope reads the state left by the owner's restore.
            using (var scope = _fixture.BeginScope())
            {
                var method = scope.Resolve<IMethodService>().Get(id).Data;
                Assert.Equal((false, "v3"), (method.IsActive, method.Description));
            }
        }
    }
}
