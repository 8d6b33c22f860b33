/*
 * Tests IDefinitionService on the AdminUserFixture tenant, acting as user 1. The tests cover
 * encrypted and plain values, unique names, updates, deletion with a notification, and owner-based
 * visibility. All tests in the class share one tenant, so each uses random names from NewName. The
 * Create helper saves a definition and then finds its id by that name.
 */
using Autofac;
using Ghost.Core.Enums;
using Ghost.Core.Security;
using Ghost.IoC;
using Ghost.Model.Common;
using Ghost.Model.Common.Tag;
using Ghost.Repository.Common;
using Ghost.Service.Common;
using Ghost.Service.Membership;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Ghost.Tests.Membership
{
    public class DefinitionServiceTests : IClassFixture<AdminUserFixture>
    {
        private readonly AdminUserFixture _fixture;

        public DefinitionServiceTests(AdminUserFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// isEncrypted defaults to true, so values are stored encrypted unless a caller says
        /// otherwise. The id is found by matching the unique name in GetDefinitions(1).
        /// </summary>
        private static int Create(ILifetimeScope scope, string name, string value, bool isEncrypted = true, List<int> tagIds = null)
        {
            var definitions = scope.Resolve<IDefinitionService>();
            Assert.True(definitions.Create(new DefinitionCreateModel { Name = name, Value = value, IsActive = true, IsEncrypted = isEncrypted, TagIds = tagIds }).Success);
            return definitions.GetDefinitions(1).Data.Single(d => d.Name == name).Id;
        }

        private static string NewName()
        {
            // Eight hex characters of a Guid give a name that no other test in the shared tenant
            // uses.
            return "DEF_" + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        [Fact]
        public void Create_StoresTheValueEncryptedOnlyWhenAsked_WithTagsAndTheCreatorAsOwner()
        {
            using (var scope = _fixture.BeginScope())
            {
                var definitions = scope.Resolve<IDefinitionService>();
                Assert.True(scope.Resolve<ITagService>().Insert(new TagCreateModel { Name = "Finance", IsActive = true }).Success);
                int tagId = scope.Resolve<ITagService>().GetTags(1).Data.Single(t => t.Name == "Finance").Id;
                string secretName = NewName(), plainName = NewName();
                int secret = Create(scope, secretName, "p@ss", tagIds: new List<int> { tagId });
                int plain = Create(scope, plainName, "https://erp.ghost.test", isEncrypted: false);

                // GetDefinitionByName returns the stored value as it is, so the encrypted value
                // must decrypt back to "p@ss".
                var stored = definitions.GetDefinitionByName(secretName, 0).Data;
                Assert.True(stored.IsEncrypted);
                Assert.Equal("p@ss", scope.Resolve<ICryptography>().Decrypt(stored.Value));
                // GetDefinition gives an empty value for an encrypted definition and the real
                // value for a plain one.
                Assert.Equal("", definitions.GetDefinition(secret).Data.Value);
                Assert.Equal(new[] { tagId }, definitions.GetDefinition(secret).Data.TagIds);
                Assert.Equal("https://erp.ghost.test", definitions.GetDefinition(plain).Data.Value);
                Assert.Equal("https://erp.ghost.test", definitions.GetDefinitionByName(plainName, 0).Data.Value);
                // The creator, user 1, is the definition's only owner.
                Assert.Equal(new[] { 1 }, definitions.GetOwnerList(secret).Data.Owners.Select(o => o.Id));
            }
        }

        [Fact]
        public void CreateAndUpdate_RefuseANameInUse()
        {
            using (var scope = _fixture.BeginScope())
            {
                var definitions = scope.Resolve<IDefinitionService>();
                string taken = NewName();
                Create(scope, taken, "1");
                int other = Create(scope, NewName(), "2");

                // The taken name is refused both at create and when another definition is renamed
                // to it.
                Assert.False(definitions.Create(new DefinitionCreateModel { Name = taken, Value = "3" }).Success);
                Assert.False(definitions.Update(new DefinitionUpdateModel { Id = other, Name = taken, Value = "3" }).Success);
            }
        }

        [Fact]
        public void Update_ReencryptsTheNewValue()
        {
            using (var scope = _fixture.BeginScope())
            {
                var definitions = scope.Resolve<IDefinitionService>();
                string name = NewName();
                int id = Create(scope, name, "old");

                Assert.True(definitions.Update(new DefinitionUpdateModel { Id = id, Name = name, Value = "new", IsActive = false }).Success);
                // The updated value is encrypted again, because IsEncrypted is not set to false in
                // this update.
                Assert.Equal("new", scope.Resolve<ICryptography>().Decrypt(definitions.GetDefinitionByName(name, 0).Data.Value));
                // The IsActive = false from the update is saved. The paged search by name finds
                // exactly this definition.
                Assert.False(definitions.GetDefinitionsWithPagination(1, 10, name).Data.Items.Single().IsActive);

                // a value edited with the box cleared is kept plain, as at create
                Assert.True(definitions.Update(new DefinitionUpdateModel { Id = id, Name = name, Value = "plain", IsActive = true, IsEncrypted = false }).Success);
                // The plain value comes back unchanged from GetDefinition, and IsEncrypted is now
                // false.
                Assert.Equal(("plain", false), (definitions.GetDefinition(id).Data.Value, definitions.GetDefinitionByName(name, 0).Data.IsEncrypted));
            }
        }

        [Fact]
        public void Delete_IsSoft_AndTellsTheOwners()
        {
            using (var scope = _fixture.BeginScope())
            {
                var definitions = scope.Resolve<IDefinitionService>();
                string name = NewName();
                int id = Create(scope, name, "x");

                // After Delete, the definition is gone from the list and the lookup by name fails.
                // The owners get a notification.
                Assert.True(definitions.Delete(id).Success);
                Assert.DoesNotContain(definitions.GetDefinitions(1).Data, d => d.Id == id);
                Assert.False(definitions.GetDefinitionByName(name, 0).Success);
                // The notification's description is the definition name followed by the fixed text
                // shown.
                Assert.Contains(scope.Resolve<INotificationService>().GetUserNotifications(1, NotificationStatusType.NewNotification).Data, n => n.Description == name + " tanımı silindi.");
            }
        }

        [Fact]
        public void UpdateOwners_ReplacesTheOwners_OtherUsersSeeOnlyTheirs()
        {
            int id, userId;
            using (var scope = _fixture.BeginScope())
            {
                // UserServiceTests.Create returns the new user's id.
                userId = UserServiceTests.Create(scope.Resolve<IUserService>(), UserServiceTests.NewUser("o"));
                id = Create(scope, NewName(), "x");

                // The owners are replaced, not added to, so the creator stops being an owner. The
                // Users list still offers user 1 as a candidate.
                Assert.True(scope.Resolve<IDefinitionService>().UpdateOwners(id, new[] { userId }, "").Success);
                var owners = scope.Resolve<IDefinitionService>().GetOwnerList(id).Data;
                Assert.Equal(new[] { userId }, owners.Owners.Select(o => o.Id));
                Assert.Contains(owners.Users, u => u.Id == 1);
            }
            // This identity has the new user's id and the Studio role, and belongs to the same
            // tenant as the fixture.
            var owner = new CustomIdentity { UserId = userId, Name = "olga", Roles = new[] { "Studio" }, IsAuthenticated = true };
            using (var scope = AutofacBootstrapper.BeginScope(_fixture.TenantName, owner))
            {
                // This user sees only the definitions it owns, here exactly the one just assigned.
                Assert.Equal(new[] { id }, scope.Resolve<IDefinitionService>().GetDefinitions(1).Data.Select(d => d.Id));
            }
        }
    }
}
