/*
 * Tests INotificationService on the AdminUserFixture tenant, where user 1 takes notifications by
 * mail. The Notify helper creates a notification for user 1 and returns its id. The tests cover
 * storing and mailing, the inbox lists and search, removal through the status updates, and the
 * Excel export. The tests share the fixture's notifications, so they rely on unique descriptions,
 * Contains, or counts taken from the same list at assertion time, not on fixed totals.
 */
using Autofac;
using Ghost.Core.Enums;
using Ghost.Model.Common.Notification;
using Ghost.Service.Common;
using OfficeOpenXml;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Ghost.Tests.Membership
{
    /// <summary>
    /// Notifications to the fixture's Admin (user 1), who takes every category and notifications by mail.
    /// </summary>
    public class NotificationServiceTests : IClassFixture<AdminUserFixture>
    {
        private readonly AdminUserFixture _fixture;

        public NotificationServiceTests(AdminUserFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// The default category "Etiketler" is one the admin takes. Data is the new id, or 0 when
        /// nothing is created.
        /// </summary>
        private static int Notify(INotificationService notifications, string description, string category = "Etiketler")
        {
            return notifications.Create(new NotificationCreateUpdateModel { Title = "Etiketler", Description = description, Type = NotifyType.Update, UserId = 1, NotificationCategoryName = category }).Data;
        }

        [Fact]
        public void Create_StoresAndMailsForATakenCategoryOnly()
        {
            string description = "tag-" + Guid.NewGuid().ToString("N");
            int id;
            using (var scope = _fixture.BeginScope())
            {
                var notifications = scope.Resolve<INotificationService>();
                id = Notify(notifications, description);

                Assert.True(id > 0);
                Assert.Equal(description, notifications.GetUserNotification(id).Data.Description);
                // For the category "Yok", Create returns 0 and stores nothing.
                Assert.Equal(0, Notify(notifications, "other", "Yok"));
            }
            // In the scope from StrangerScope with 999, the same id gives null Data.
            using (var scope = Ghost.Tests.Robotic.RoboticData.StrangerScope(_fixture, 999))
            {
                Assert.Null(scope.Resolve<INotificationService>().GetUserNotification(id).Data);
            }
            // Exactly one mail to the admin has a decoded body ending in " - " and the unique
            // description. No mail was sent for the "Yok" call.
            Assert.Single(Mails.To(AdminUserFixture.Email), body => body.EndsWith(" - " + description));
        }

        [Fact]
        public void InboxLists_GiveTheUsersNewNotifications()
        {
            using (var scope = _fixture.BeginScope())
            {
                var notifications = scope.Resolve<INotificationService>();
                int id = Notify(notifications, "inbox-" + Guid.NewGuid().ToString("N"));

                // An empty search, a null search and an upper-case "INBOX-" search all find the
                // notification. Empty and null act as no filter, and matching ignores case.
                Assert.Contains(notifications.GetNotifications(1, 1, 100, "").Data.Items, n => n.Id == id);
                Assert.Contains(notifications.GetNotifications(1, 1, 100, null).Data.Items, n => n.Id == id);
                Assert.Contains(notifications.GetNotifications(1, 1, 100, "INBOX-").Data.Items, n => n.Id == id);
                Assert.Contains(notifications.GetUserNotifications(1, NotificationStatusType.NewNotification).Data, n => n.Id == id);
                // No notification of user 1 has the Unread status.
                Assert.Empty(notifications.GetUserNotifications(1, NotificationStatusType.Unread).Data);
                // The header list for new notifications holds one entry: the one just created. Its
                // TotalRecords equals the number of all new notifications.
                var header = notifications.GetUserHeaderNotifications(NotificationStatusType.NewNotification, 1).Data.Single();
                Assert.Equal(id, header.Id);
                Assert.Equal(notifications.GetUserNotifications(1, NotificationStatusType.NewNotification).Data.Count, header.TotalRecords);
            }
        }

        [Fact]
        public void UpdateNotificationStatus_DeletesTheSelectedOnes()
        {
            using (var scope = _fixture.BeginScope())
            {
                var notifications = scope.Resolve<INotificationService>();
                int read = Notify(notifications, "read"), kept = Notify(notifications, "kept");

                // Updating the status of the given ids removes them from the new list, and the
                // other notifications stay.
                Assert.True(notifications.UpdateNotificationStatus(new[] { read }).Success);
                var ids = notifications.GetUserNotifications(1, NotificationStatusType.NewNotification).Data.Select(n => n.Id).ToList();
                Assert.DoesNotContain(read, ids);
                Assert.Contains(kept, ids);
                // A null id list is refused.
                Assert.False(notifications.UpdateNotificationStatus(null).Success);
            }
        }

        [Fact]
        public void UpdateAllNotificationStatus_DeletesEveryNotificationOfTheSignedInUserOnly()
        {
            using (var scope = _fixture.BeginScope())
            {
                var notifications = scope.Resolve<INotificationService>();
                Notify(notifications, "all-1");
                Notify(notifications, "all-2");
            }
            using (var scope = Ghost.Tests.Robotic.RoboticData.StrangerScope(_fixture, 999))
            {
                // The call in the StrangerScope scope succeeds, yet user 1's notifications are
                // still there afterwards.
                Assert.True(scope.Resolve<INotificationService>().UpdateAllNotificationStatus().Success);
            }
            using (var scope = _fixture.BeginScope())
            {
                var notifications = scope.Resolve<INotificationService>();
                Assert.Contains(notifications.GetUserNotifications(1, NotificationStatusType.NewNotification).Data, n => n.Description == "all-2");
                // Run as user 1, this removes every one of its new notifications.
                Assert.True(notifications.UpdateAllNotificationStatus().Success);
            }
            using (var scope = _fixture.BeginScope())
            {
                Assert.Empty(scope.Resolve<INotificationService>().GetUserNotifications(1, NotificationStatusType.NewNotification).Data);
            }
        }

        [Fact]
        public void ExcelExport_HasARowPerNotification()
        {
            using (var scope = _fixture.BeginScope())
            {
                var notifications = scope.Resolve<INotificationService>();
                string description = "excel-" + Guid.NewGuid().ToString("N");
                Notify(notifications, description);

                var result = notifications.GetNotificationExcelData();
                // On failure, the service's message is shown as the assertion text.
                Assert.True(result.Success, result.Message);
                using (var package = new ExcelPackage(new MemoryStream(result.Data)))
                {
                    var sheet = package.Workbook.Worksheets.Single();
                    var cells = sheet.Cells.Select(c => c.Text).ToList();
                    Assert.Contains(description, cells);
                    // The sheet has one header row plus one row per new notification of user 1.
                    Assert.Equal(notifications.GetUserNotifications(1, NotificationStatusType.NewNotification).Data.Count + 1, sheet.Dimension.Rows);
                }
            }
        }
    }
}
