/*
 * Tests of the queue data service, run against the shared WorkFixture, which supplies the tag
 * "Ops" with the user "admin" and the robots R1 and R2. Each test opens its own Autofac lifetime
 * scope and resolves the service from it. Queues are made through the fixture's NewQueue, which
 * asserts the create succeeded and reads the id back by name. Each test uses its own queue name,
 * because a taken name is refused. Where a test must prove what was stored, rather than what an
 * in-memory model holds, it reads the data back in a second scope.
 */
using Autofac;
using Ghost.Core.Data;
using Ghost.Entity.Membership;
using Ghost.Model.Work;
using Ghost.Repository.Membership;
using Ghost.Repository.Robotic;
using Ghost.Service.Work;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Ghost.Tests.Work
{
    public class QueueDataServiceTests : IClassFixture<WorkFixture>
    {
        private readonly WorkFixture _fixture;

        public QueueDataServiceTests(WorkFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void Queue_IsCreatedFoundUpdatedAndDeleted()
        {
            using (var scope = _fixture.BeginScope())
            {
                var service = scope.Resolve<IQueueDataService>();
                // NewQueue turns retries 2 into AutoRetry = (2 > 0) = true and MaxAttemptNumber =
                // 2, which is the tuple checked below.
                int id = _fixture.NewQueue(scope, "Invoices", retries: 2);
                // Given the queue name and its column string, GetQueueInfo returns the queue's id
                // in Data.
                Assert.Equal(id, service.GetQueueInfo("Invoices", "No;Amount").Data);
                Assert.Contains(service.GetAll().Data, q => q.ID == id);

                var model = service.Get(id).Data;
                Assert.Equal((_fixture.TagId, 2, true), (model.TagId, model.MaxAttemptNumber, model.AutoRetry));
                model.Description = "Monthly";
                Assert.True(service.Update(model).Success);
                // Page 1 with size 10 and null search text lists every queue, so the stored
                // description can be checked from the paged list.
                Assert.Equal("Monthly", service.GetAllWithPagination(1, 10, null).Data.Items.Single(q => q.ID == id).Description);

                Assert.True(service.Delete(id).Success);
                // After the delete, a lookup by name reports failure through Success instead of
                // throwing.
                Assert.False(service.GetQueue("Invoices").Success);
                Assert.DoesNotContain(service.GetAll().Data, q => q.ID == id);
            }
        }

        [Fact]
        public void Update_IsRefusedForATagTheUserLacks()
        {
            // This is declared outside the scope so the second scope can reread the same queue.
            int id;
            using (var scope = _fixture.BeginScope())
            {
                id = _fixture.NewQueue(scope, "Moved");
                var other = new Ghost.Entity.Common.Tag { Name = "Other" };
                scope.Resolve<Ghost.Repository.Common.ITagRepository>().Add(other);
                // The commit gives the new tag its Id before it is put on the model.
                scope.Resolve<IUnitOfWork>().Commit();
                var model = scope.Resolve<IQueueDataService>().Get(id).Data;
                model.TagId = other.Id;
                // The admin belongs only to Ops, so moving the queue to "Other" is refused.
                Assert.False(scope.Resolve<IQueueDataService>().Update(model).Success);
            }
            // A fresh scope reads the stored row, so the check does not depend on the model
            // changed above.
            using (var scope = _fixture.BeginScope())
            {
                Assert.Equal(_fixture.TagId, scope.Resolve<IQueueDataService>().Get(id).Data.TagId);
            }
        }

        [Fact]
        public void Create_IsRefused_WithoutTag_ForATagTheUserLacks_AndForATakenName()
        {
            using (var scope = _fixture.BeginScope())
            {
                var service = scope.Resolve<IQueueDataService>();
                _fixture.NewQueue(scope, "Taken");
                // TagId 0 stands for a queue with no tag.
                Assert.False(service.Create(new QueueDataCreateModel { QueueName = "A", TagId = 0 }).Success);
                // Any id other than the Ops tag is a tag the admin is not in.
                Assert.False(service.Create(new QueueDataCreateModel { QueueName = "B", TagId = _fixture.TagId + 1 }).Success);
                Assert.False(service.Create(new QueueDataCreateModel { QueueName = "Taken", TagId = _fixture.TagId }).Success);
                // The refused create with the taken name must not add a second "Taken" queue.
                Assert.Single(service.GetAll().Data, q => q.Name == "Taken");
                // Neither refused create may have left a queue behind.
                Assert.False(service.GetQueue("A").Success || service.GetQueue("B").Success);
            }
        }

        [Fact]
        public void Files_AreAttachedListedAndFound()
        {
            using (var scope = _fixture.BeginScope())
            {
                var service = scope.Resolve<IQueueDataService>();
                int id = _fixture.NewQueue(scope, "Scans");
                var fileId = Guid.NewGuid();
                // Files are attached as a list. FileId is set here so the file can be found by
                // that id afterwards.
                Assert.True(service.CreateQueueDataFile(id, new List<QueueDataFileListModel> { new QueueDataFileListModel { FileId = fileId, FileName = "a.xlsx", FilePath = "files/a.xlsx" } }).Success);
                Assert.Equal(fileId, service.GetQueueDataFiles(id).Data.Single().FileId);
                var details = service.GetFileDetails(fileId);
                // The service message is passed as the assertion text, so it shows why the lookup
                // failed.
                Assert.True(details.Success, details.Message);
                Assert.Equal("files/a.xlsx", details.Data.FilePath);
            }
        }

        [Fact]
        public void RobotsAndOwnersOfTheQueueTag_AreReplaced()
        {
            int id;
            using (var scope = _fixture.BeginScope())
            {
                var service = scope.Resolve<IQueueDataService>();
                id = _fixture.NewQueue(scope, "Robots");
                // R1 becomes the queue's only assigned robot.
                Assert.True(service.UpdateRelatedRobots(id, new[] { _fixture.RobotId }).Success);

                var robots = service.GetRobotList(id).Data;
                Assert.Equal(new[] { "R1" }, robots.RelatedRobots.Select(r => r.Name));
                // RelatedRobots holds the assigned robots and Robots holds the rest, so R2 stays
                // available.
                Assert.Equal(new[] { "R2" }, robots.Robots.Select(r => r.Name));
                // Before any update, the admin is listed as the sole owner, as a member of the
                // queue's tag.
                Assert.Equal("admin", service.GetOwnerList(id).Data.Owners.Single().UserName);
                var clerk = new User { UserName = "clerk", FirstName = "Cem", LastName = "Clerk", EmailAddress = "cem@ghost.test", IsActive = true };
                scope.Resolve<IUserRepository>().Add(clerk);
                scope.Resolve<IUnitOfWork>().Commit();
                // Owner id 1 and the new clerk replace the current owner set.
                Assert.True(service.UpdateOwners(id, new[] { 1, clerk.Id }).Success);
            }
            using (var scope = _fixture.BeginScope())
            {
                var owners = scope.Resolve<IQueueDataService>().GetOwnerList(id).Data;
                Assert.Equal(new[] { "admin", "clerk" }, owners.Owners.Select(u => u.UserName).OrderBy(n => n));
                // Users lists only non-owners, so the clerk leaves it once made an owner.
                Assert.DoesNotContain(owners.Users, u => u.UserName == "clerk");
                // 99999 matches no user, so the whole update is refused.
                Assert.False(scope.Resolve<IQueueDataService>().UpdateOwners(id, new[] { 1, 99999 }).Success);
            }
            using (var scope = _fixture.BeginScope())
            {
                // the failed update kept the owners; a deleted robot of the tag is left out of the lists
                var service = scope.Resolve<IQueueDataService>();
                // Both owners remain, so the refused update changed nothing.
                Assert.Equal(2, service.GetOwnerList(id).Data.Owners.Count);
                // R3 is stored as already deleted, so it can be assigned but must not be listed.
                var gone = new Ghost.Entity.Robotic.Robot { Name = "R3", Machine = "M3", IsDeleted = true };
                scope.Resolve<IRobotRepository>().Add(gone);
                scope.Resolve<IUnitOfWork>().Commit();
                Assert.True(service.UpdateRelatedRobots(id, new[] { _fixture.RobotId, gone.Id }).Success);
                var robots = service.GetRobotList(id);
                Assert.True(robots.Success, robots.Message);
                Assert.Equal(new[] { "R1" }, robots.Data.RelatedRobots.Select(r => r.Name));
            }
        }

        [Fact]
        public void RobotList_CountsTheRobotsThatProcessedTheQueuesItems()
        {
            using (var scope = _fixture.BeginScope())
            {
                int id = _fixture.NewQueue(scope, "Processed");
                int r2 = scope.Resolve<IRobotRepository>().First(r => r.Name == "R2").Id;
                // The item's column names match the queue's "No;Amount", with the values "1;10".
                // R2 is recorded as the robot that processed it.
                Assert.True(scope.Resolve<IQueueDataItemService>().AddDataItem(new QueueDataItemCreateModel { QueueName = "Processed", ColumnName = "No;Amount", ColumnValues = "1;10", ProcessingRobotId = r2 }).Success);

                var robots = scope.Resolve<IQueueDataService>().GetRobotList(id).Data;
                // R2 was never assigned, yet it counts as related because it processed an item of
                // the queue.
                Assert.Contains(robots.RelatedRobots, r => r.Id == r2);
                // Once related, R2 is no longer offered in the list of available robots.
                Assert.DoesNotContain(robots.Robots, r => r.Id == r2);
            }
        }

        [Fact]
        public void Pagination_ListsOnlyTheQueuesMatchingTheSearchText()
        {
            using (var scope = _fixture.BeginScope())
            {
                _fixture.NewQueue(scope, "Receipts");
                _fixture.NewQueue(scope, "Refunds");

                // The upper-case "RECEIPT" still finds "Receipts", so the search ignores case.
                // "Refunds" does not match.
                var page = scope.Resolve<IQueueDataService>().GetAllWithPagination(1, 10, "RECEIPT").Data;
                Assert.Equal(new[] { "Receipts" }, page.Items.Select(q => q.Name));
            }
        }
    }
}
