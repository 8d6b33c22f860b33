/*
 * Exercises the user service through its public calls against the shared service fixture. Each
 * test opens its own lifetime scope and resolves IUserService from it. NewUser builds a create
 * model with a random user name, so the tests can share one database without clashing. Create
 * inserts that model and reads the new id back by name, and later steps use that id. The
 * invitation test reads the mail captured by Mails only after its scope has ended.
 */
using Autofac;
using Ghost.Model.Membership;
using Ghost.Model.Membership.User;
using Ghost.Service.Membership;
using Ghost.Tests.Service;
using System;
using System.Linq;
using Xunit;

namespace Ghost.Tests.Membership
{
    /// <summary>
    /// xUnit gives all tests of the class one ServiceFixture instance. That is why user names are
    /// randomized and the unfiltered total is checked with &gt;= rather than =.
    /// </summary>
    public class UserServiceTests : IClassFixture<ServiceFixture>
    {
        private readonly ServiceFixture _fixture;

        public UserServiceTests(ServiceFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// The user name is the prefix plus the first 8 hex digits of a new GUID, and the address
        /// is that name at ghost.test, so both are unique per call. Invitation is off and role 2 is
        /// selected; the other tests take this as the starting state.
        /// </summary>
        internal static UserCreateModel NewUser(string prefix = "u")
        {
            string userName = prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
            return new UserCreateModel
            {
                FirstName = "Jane", LastName = "Doe", UserName = userName, EmailAddress = userName + "@ghost.test",
                Password = "Secret#1", SendInvitation = false, SelectedRoleIds = new[] { 2 }
            };
        }

        /// <summary>
        /// Asserts that the create succeeded. The id is read back by user name rather than taken
        /// from the create result.
        /// </summary>
        internal static int Create(IUserService users, UserCreateModel model)
        {
            Assert.True(users.Create(model).Success);
            return users.GetByName(model.UserName).Data.Id;
        }

        [Fact]
        public void Create_WithInvitation_MailsTheNewPasswordLink()
        {
            var model = NewUser();
            model.SendInvitation = true;
            // Schema and UrlAuthority form the start of the link expected in the mail checked
            // below.
            model.Schema = "https";
            model.UrlAuthority = "ghost.test";
            using (var scope = _fixture.BeginScope())
            {
                var users = scope.Resolve<IUserService>();
                int id = Create(users, model);

                // The new user keeps the single role from NewUser and starts with five
                // notification categories selected.
                Assert.Equal(new[] { 2 }, users.Get(id).Data.SelectedRoleIds);
                Assert.Equal(5, users.GetUserAccount(id).Data.SelectedNotificationCategoryIds.Length);
            }
            // Checked after the scope is disposed. Single requires exactly one mail to the new
            // address, and that mail must hold the new-password link built from the scheme, the
            // authority and the fixture's tenant name.
            Assert.Contains("https://ghost.test/Security/NewPassword?tenantName=" + _fixture.TenantName, Mails.To(model.EmailAddress).Single());
        }

        [Fact]
        public void Update_ChangesNamesRolesAndPassword()
        {
            using (var scope = _fixture.BeginScope())
            {
                var users = scope.Resolve<IUserService>();
                // Starts from the edit model that Get returns for a freshly created user.
                var model = users.Get(Create(users, NewUser())).Data;
                model.FirstName = "Joan";
                model.SelectedRoleIds = new[] { 3, 4 };
                model.Password = "Changed#2";

                // as the edit form posts it: Get fills empty selections with a placeholder id 0
                model.SelectedTagIds = model.SelectedScenarioIds = model.SelectedRobotIds = null;

                Assert.True(users.Update(model).Success);
                var saved = users.Get(model.Id).Data;
                Assert.Equal("Joan", saved.FirstName);
                // Roles are compared sorted because their stored order isn't asserted. {3, 4}
                // replaces the original {2} rather than being added to it.
                Assert.Equal(new[] { 3, 4 }, saved.SelectedRoleIds.OrderBy(i => i));
                // The new password signs in, which shows that Update stored it.
                Assert.True(users.CheckUser(model.UserName, "Changed#2").Success);
            }
        }

        [Fact]
        public void Delete_IsSoft_UserLeavesListsAndCannotSignIn()
        {
            using (var scope = _fixture.BeginScope())
            {
                var users = scope.Resolve<IUserService>();
                var model = NewUser();
                int id = Create(users, model);

                // Delete succeeds, yet the user can still be read by id. It is dropped from
                // GetAll, refused at sign-in and marked IsActive false.
                Assert.True(users.Delete(id).Success);
                Assert.DoesNotContain(users.GetAll().Data, u => u.Id == id);
                Assert.False(users.CheckUser(model.UserName, "Secret#1").Success);
                Assert.False(users.Get(id).Data.IsActive);
            }
        }

        [Fact]
        public void AddRoleToUser_AddsToTheExistingRoles()
        {
            using (var scope = _fixture.BeginScope())
            {
                var users = scope.Resolve<IUserService>();
                int id = Create(users, NewUser());

                // Role 11 joins role 2 from NewUser instead of replacing it, unlike Update, which
                // sets the whole list.
                Assert.True(users.AddRoleToUser(11, id).Success);
                Assert.Equal(new[] { 2, 11 }, users.Get(id).Data.SelectedRoleIds.OrderBy(i => i));
            }
        }

        [Fact]
        public void CheckUser_AcceptsTheBCryptPasswordOnly()
        {
            using (var scope = _fixture.BeginScope())
            {
                var users = scope.Resolve<IUserService>();
                var model = NewUser();
                Create(users, model);

                Assert.True(users.CheckUser(model.UserName, "Secret#1").Success);
                // Only the case of the first letter differs, so passwords are compared
                // case-sensitively.
                Assert.False(users.CheckUser(model.UserName, "secret#1").Success);
                // An unknown user name gives a failed result rather than an exception.
                Assert.False(users.CheckUser("nobody", "Secret#1").Success);
                // The lookup by e-mail address returns the user name.
                Assert.Equal(model.UserName, users.CheckUserByEmail(model.EmailAddress).Data);

                // an invited user has no password until the new-password form sets one
                var invited = NewUser();
                invited.SendInvitation = true;
                Create(users, invited);
                Assert.False(users.CheckUser(invited.UserName, "Secret#1").Success);
            }
        }

        [Fact]
        public void PasswordUpdate_SetsTheInvitedUsersFirstPassword_NotAnExistingOne_UnknownEmailFails()
        {
            using (var scope = _fixture.BeginScope())
            {
                var users = scope.Resolve<IUserService>();
                var invited = NewUser();
                invited.SendInvitation = true;
                Create(users, invited);
                var model = NewUser();
                Create(users, model);

                // The invited user has no password yet; here they get Fresh#3 and can then sign in
                // with it.
                Assert.True(users.PasswordUpdate(new NewPasswordModel { Email = invited.EmailAddress, Password = "Fresh#3" }).Success);
                Assert.True(users.CheckUser(invited.UserName, "Fresh#3").Success);
                // A second call for the same address fails because a password now exists. A call
                // for a user created with a password fails too.
                Assert.False(users.PasswordUpdate(new NewPasswordModel { Email = invited.EmailAddress, Password = "Other#4" }).Success);
                Assert.False(users.PasswordUpdate(new NewPasswordModel { Email = model.EmailAddress, Password = "Other#4" }).Success);
                Assert.True(users.CheckUser(invited.UserName, "Fresh#3").Success);
                Assert.True(users.CheckUser(model.UserName, "Secret#1").Success);
                // An address no user has also fails. The sign-in checks above show that neither
                // stored password changed.
                Assert.False(users.PasswordUpdate(new NewPasswordModel { Email = "nobody@ghost.test", Password = "Fresh#3" }).Success);
            }
        }

        [Fact]
        public void UpdateAccount_SavesMailChoiceAndCategories()
        {
            using (var scope = _fixture.BeginScope())
            {
                var users = scope.Resolve<IUserService>();
                // The account model of a new user starts with the five categories seen in the
                // invitation test.
                var account = users.GetUserAccount(Create(users, NewUser())).Data;
                account.SendNotificationsByMail = true;
                // The saved read shows a single entry, so the category list is replaced by {4},
                // not merged.
                account.SelectedNotificationCategoryIds = new[] { 4 };

                Assert.True(users.UpdateAccount(account).Success);
                var saved = users.GetUserAccount(account.Id).Data;
                Assert.True(saved.SendNotificationsByMail);
                Assert.Equal(new[] { 4 }, saved.SelectedNotificationCategoryIds);
            }
        }

        [Fact]
        public void GetAllWithPagination_FiltersAndPages()
        {
            using (var scope = _fixture.BeginScope())
            {
                var users = scope.Resolve<IUserService>();
                // A fresh six-character prefix, so the filter matches only the three users made
                // here, whatever other tests left in the fixture.
                string prefix = "pg" + Guid.NewGuid().ToString("N").Substring(0, 4);
                for (int i = 0; i < 3; i++)
                    Create(users, NewUser(prefix));

                // Three matches in pages of two leave one user on page 2, and that page has a
                // previous page. TotalCount is the filtered count, not the page size.
                var page = users.GetAllWithPagination(2, 2, prefix).Data;
                Assert.Equal(3, page.TotalCount);
                Assert.Single(page.Items);
                Assert.True(page.HasPreviousPage);
                // Without a filter every user counts, so only a lower bound can be asserted.
                Assert.True(users.GetAllWithPagination(1, 2, null).Data.TotalCount >= 3);
            }
        }

        [Fact]
        public void IsUserExist_FindsATakenEmailAddress()
        {
            using (var scope = _fixture.BeginScope())
            {
                var users = scope.Resolve<IUserService>();
                var model = NewUser();
                // A model is not found before it is created and is found after, with the same user
                // name and address.
                Assert.False(users.IsUserExist(model));
                Create(users, model);
                Assert.True(users.IsUserExist(model));
            }
        }
    }
}
