/*
 * Walks one notification category through insert, lookup, update and delete. Each step runs in its
 * own scope, so every step reads what the previous one saved.
 */
using Autofac;
using Ghost.Model.Common.Notification;
using Ghost.Service.Membership;
using Ghost.Tests.Service;
using System.Linq;
using Xunit;

namespace Ghost.Tests.Membership
{
    public class NotificationCategoryServiceTests : IClassFixture<ServiceFixture>
    {
        private readonly ServiceFixture _fixture;

        public NotificationCategoryServiceTests(ServiceFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void Category_IsInsertedFoundUpdatedAndDeleted()
        {
            var model = new NotificationCategoryCreateModel { Name = "Queue Alerts", Description = "Failed queue items", IsActive = true };
            int id;
            using (var scope = _fixture.BeginScope())
            {
                var categories = scope.Resolve<INotificationCategoryService>();
                // The existence check takes the whole model and is false before the insert.
                Assert.False(categories.IsNotificationCategoryExist(model));
                Assert.True(categories.Insert(model).Success);
            }
            using (var scope = _fixture.BeginScope())
            {
                var categories = scope.Resolve<INotificationCategoryService>();
                Assert.True(categories.IsNotificationCategoryExist(model));
                // Searching "ALERTS" finds "Queue Alerts", so the search ignores case.
                id = categories.GetNotificationCategoriesWithPagination(1, 10, "ALERTS").Data.Items.Single().Id;
                // The dictionary is keyed by the id as a string and maps it to the name.
                Assert.Equal("Queue Alerts", categories.GetNotificationCategoiesDictionary().Data[id.ToString()]);
                // The tenant is seeded with five categories, as GhostContextTests counts, so
                // adding this one gives 6.
                Assert.Equal(6, categories.GetNotificationCategories(1).Data.Count());

                // The model returned by GetNotificationCategory is edited and passed straight to
                // Update.
                var update = categories.GetNotificationCategory(id).Data;
                update.Description = "Failed items";
                Assert.True(categories.Update(update).Success);
            }
            using (var scope = _fixture.BeginScope())
            {
                var categories = scope.Resolve<INotificationCategoryService>();
                // Reading in a new scope shows the new description was saved.
                Assert.Equal("Failed items", categories.GetNotificationCategory(id).Data.Description);
                Assert.True(categories.Delete(id).Success);
            }
            using (var scope = _fixture.BeginScope())
            {
                var categories = scope.Resolve<INotificationCategoryService>();
                Assert.DoesNotContain(categories.GetNotificationCategories(1).Data, c => c.Id == id);
                // After Delete, the category is missing from the list and loading it by id fails.
                Assert.False(categories.GetNotificationCategory(id).Success);
            }
        }
    }
}
