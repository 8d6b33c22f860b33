/*
 * Tests the configuration and announcement services on a ServiceFixture tenant. Changes saved in
 * one scope are checked in a new scope, so they are read back from the database. All tests in the
 * class share the tenant: the values changed here stay changed for later tests, and the
 * announcement tests use unique titles or filter down to their own.
 */
using Autofac;
using Ghost.Core.Data;
using Ghost.Core.Enums;
using Ghost.Core.Security;
using Ghost.IoC;
using Ghost.Model.Common;
using Ghost.Model.Infrastructure;
using Ghost.Repository.Infrastructure;
using Ghost.Service.Infrastructure;
using Ghost.Tests.Service;
using System;
using System.Linq;
using Xunit;

namespace Ghost.Tests.Membership
{
    /// <summary>
    /// Configuration and announcements.
    /// </summary>
    public class InfrastructureServiceTests : IClassFixture<ServiceFixture>
    {
        private readonly ServiceFixture _fixture;

        public InfrastructureServiceTests(ServiceFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void Configuration_SetByNameAndUpdateById_AreSaved()
        {
            using (var scope = _fixture.BeginScope())
            {
                var configuration = scope.Resolve<IConfigurationService>();
                // The seed value of PageSize is 15.
                var pageSize = configuration.Get("PageSize").Data;
                Assert.Equal("15", pageSize.Value);
                // An unknown name gives an unsuccessful result, not an exception.
                Assert.False(configuration.Get("NoSuchSetting").Success);

                // Set finds the setting by Id alone. No name is passed.
                Assert.True(configuration.Set(new NameValueModel { Id = pageSize.Id, Value = "25" }).Success);
                var ldap = configuration.GetAll().Data.Single(c => c.Name == "LdapAddress");
                // Update saves both the value and IsActive.
                Assert.True(configuration.Update(new ConfigurationListModel { Id = ldap.Id, Value = "127.0.0.1", IsActive = false }).Success);
            }
            using (var scope = _fixture.BeginScope())
            {
                var configuration = scope.Resolve<IConfigurationService>();
                Assert.Equal("25", configuration.Get("PageSize").Data.Value);
                var saved = configuration.GetAll().Data.Single(c => c.Name == "LdapAddress");
                // Get also takes an id and returns the saved value and IsActive.
                Assert.Equal(("127.0.0.1", false), (configuration.Get(saved.Id).Data.Value, configuration.Get(saved.Id).Data.IsActive));
            }
        }

        [Fact]
        public void GetAllForClients_GivesOnlyTheClientKeys()
        {
            using (var scope = _fixture.BeginScope())
            {
                // These rows go in through the repository without the service. Nothing reaches the
                // database until the Commit below.
                scope.Resolve<IConfigurationRepository>().Add(new Ghost.Entity.Infrastructure.Configuration { Name = "SMTP_ADDRESS", Label = "SMTP", Value = "127.0.0.1" });
                // the mail account's password is not a client setting
                scope.Resolve<IConfigurationRepository>().Add(new Ghost.Entity.Infrastructure.Configuration { Name = "MAIL_PASSWORD", Label = "Mail", Value = "Mail#1" });
                // Without this Commit, GetAllForClients would not see the two new rows.
                scope.Resolve<IUnitOfWork>().Commit();

                var settings = scope.Resolve<IConfigurationService>().GetAllForClients(ClientType.Studio).Data;
                // Only SMTP_ADDRESS is returned for Studio. The seeded PageSize and LdapAddress
                // and the new MAIL_PASSWORD are all left out.
                Assert.Equal("SMTP_ADDRESS=127.0.0.1", string.Join(";", settings.Select(s => s.Name + "=" + s.Value)));
            }
        }

        [Fact]
        public void Announcement_AdminCreates_ListedAndLoaded()
        {
            using (var scope = _fixture.BeginScope())
            {
                var announcements = scope.Resolve<IAnnouncementService>();
                // The fixture's scope acts as the Admin, so Create succeeds.
                Assert.True(announcements.Create(new AnnouncementCreateModel { Title = "Bakım", Content = "Cumartesi bakım var.", IsActive = true }).Success);

                // GetAnnouncementsWithPagination is called with its default arguments and must
                // list the new title.
                var listed = announcements.GetAnnouncementsWithPagination().Data.Items.Single(a => a.Title == "Bakım");
                Assert.Equal("Cumartesi bakım var.", announcements.GetAnnouncement(listed.Id).Data.Content);
                Assert.Contains(announcements.GetAnnouncements(1).Data, a => a.Id == listed.Id);
            }
        }

        [Fact]
        public void Announcement_CreateRefusedForNonAdminAndForATitleInUse()
        {
            // User 2 has only the Report role, so it is not an admin.
            var user = new CustomIdentity { UserId = 2, Name = "clerk", Roles = new[] { "Report" }, IsAuthenticated = true };
            using (var scope = AutofacBootstrapper.BeginScope(_fixture.TenantName, user))
            {
                // Create is refused for this non-admin user.
                Assert.False(scope.Resolve<IAnnouncementService>().Create(new AnnouncementCreateModel { Title = "Yeni sürüm", Content = "x", IsActive = true }).Success);
            }
            using (var scope = _fixture.BeginScope())
            {
                var announcements = scope.Resolve<IAnnouncementService>();
                // The refused announcement was not saved in any form.
                Assert.DoesNotContain(announcements.GetAnnouncements(1).Data, a => a.Title == "Yeni sürüm");
                Assert.True(announcements.Create(new AnnouncementCreateModel { Title = "Tatil", Content = "x", IsActive = true }).Success);
                // A second announcement with the same title is refused, even though its content
                // differs.
                Assert.False(announcements.Create(new AnnouncementCreateModel { Title = "Tatil", Content = "y", IsActive = true }).Success);
            }
        }

        [Fact]
        public void ActiveAnnouncements_LeaveOutInactiveAndDeleted()
        {
            using (var scope = _fixture.BeginScope())
            {
                var announcements = scope.Resolve<IAnnouncementService>();
                // Guid titles keep announcements from other tests in the shared tenant out of the
                // check.
                string[] titles = { "A" + Guid.NewGuid().ToString("N"), "B" + Guid.NewGuid().ToString("N"), "C" + Guid.NewGuid().ToString("N") };
                foreach (var title in titles)
                    Assert.True(announcements.Create(new AnnouncementCreateModel { Title = title, Content = title, IsActive = true }).Success);
                var ids = announcements.GetAnnouncements(1).Data.Where(a => titles.Contains(a.Title)).ToDictionary(a => a.Title, a => a.Id);
                // B is kept but set inactive.
                Assert.True(announcements.Update(new AnnouncementUpdateModel { Id = ids[titles[1]], Title = titles[1], Content = "off", IsActive = false }).Success);
                // C is deleted.
                Assert.True(announcements.Delete(ids[titles[2]]).Success);

                // The list is narrowed to this test's titles, since announcements from other tests
                // may also be active.
                var active = announcements.GetActiveAnnouncements().Data.Select(a => a.Title).Where(titles.Contains);
                // Only A, active and not deleted, remains.
                Assert.Equal(new[] { titles[0] }, active);
            }
        }
    }
}
