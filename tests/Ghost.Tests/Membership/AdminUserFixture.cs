using Autofac;
using Ghost.Model.Membership;
using Ghost.Service.Membership;
using Ghost.Tests.Service;

namespace Ghost.Tests.Membership
{
    /// <summary>
    /// A fresh tenant whose first user (id 1) is the fixture's signed-in Admin, with a mail address
    /// and notifications by mail, for the services that load the current user's row.
    /// </summary>
    public class AdminUserFixture : ServiceFixture
    {
        public const string Email = "ada.admin@ghost.test";

        public AdminUserFixture()
        {
            using (var scope = BeginScope())
            {
                var users = scope.Resolve<IUserService>();
                users.Create(new UserCreateModel { FirstName = "Ada", LastName = "Admin", UserName = "admin", EmailAddress = Email, Password = "Secret#1", SendInvitation = false, SelectedRoleIds = new[] { 1 } });
                var account = users.GetUserAccount(1).Data;
                account.SendNotificationsByMail = true;
                users.UpdateAccount(account);
            }
        }
    }
}
