/*
 * Tests IQueueDataItemService on the WorkFixture database. Queues come from NewQueue, and each
 * test uses its own queue name so the tests share one database without clashing. Items hold
 * ";"-separated values under the queue's ";"-separated column names. They go in through create
 * models or robot-facing calls and are checked through GetList, GetQueueItems and the queue
 * counters. Robot is the label expected wherever the fixture robot is named as processing robot.
 */
using Autofac;
using Ghost.Core.Enums;
using Ghost.Model.Work;
using Ghost.Service.Work;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Ghost.Tests.Work
{
    public class QueueDataItemServiceTests : IClassFixture<WorkFixture>
    {
        private readonly WorkFixture _fixture;

        public QueueDataItemServiceTests(WorkFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// With RobotId 5, for example, this gives "Robot-5-R1".
        /// </summary>
        private string Robot => "Robot-" + _fixture.RobotId + "-R1";

        /// <summary>
        /// Adds by queue name with the fixture robot as processing robot, and Low priority unless
        /// another is given.
        /// </summary>
        private void Add(IQueueDataItemService items, string queue, string values, Priority priority = Priority.Low)
        {
            Assert.True(items.AddDataItem(new QueueDataItemCreateModel { QueueName = queue, ColumnName = "No;Amount", ColumnValues = values, Priority = priority, ProcessingRobotId = _fixture.RobotId }).Success);
        }

        [Fact]
        public void Items_AreCreatedListedReadAndEdited()
        {
            using (var scope = _fixture.BeginScope())
            {
                int queueId = _fixture.NewQueue(scope, "Orders");
                var items = scope.Resolve<IQueueDataItemService>();
                // Added by queue id with no robot, the items get row numbers 1 and 2, Low priority
                // and the label "Orchestrator-admin".
                Assert.True(items.CreateQueueDataItem(new List<QueueDataItemCreateModel>
                {
                    new QueueDataItemCreateModel { QueueDataId = queueId, ColumnValues = "1;10" },
                    new QueueDataItemCreateModel { QueueDataId = queueId, ColumnValues = "2;20" }
                }).Success);
                var second = items.GetList(queueId).Data.Single(i => i.RowNumber == 2);
                Assert.Equal(("No;Amount", "2;20", Priority.Low, "Orchestrator-admin"), (second.Column, second.Row, second.Priority, second.ProcessingRobot));

                // the second item is not the queue's first one
                var model = items.Get(second.Id).Data;
                Assert.Equal(queueId, model.QueueID);
                // Raising the second item to High puts it first in GetList, so priority comes
                // before row number there.
                model.Priority = Priority.High;
                Assert.True(items.Update(model).Success);
                Assert.Equal(second.Id, items.GetList(queueId).Data.First().Id);
                // Joins the item's values with its queue's column names.
                var withQueue = items.GetItemAndQueue(second.Id, queueId).Data;
                Assert.Equal(("2;20", "No;Amount"), (withQueue.ColumnValue, withQueue.ColumnName));
            }
        }

        [Fact]
        public void AddDataItem_FirstItemSetsTheColumns_LaterItemsAreFittedToThem()
        {
            using (var scope = _fixture.BeginScope())
            {
                // The queue starts without columns. The first AddDataItem sets them to "A;B;C".
                // Later values are placed by column name, so "3;1" under "C;A" becomes "1; ;3",
                // with a blank for the missing B.
                _fixture.NewQueue(scope, "Payments", columns: null);
                var items = scope.Resolve<IQueueDataItemService>();
                Assert.True(items.AddDataItem(new QueueDataItemCreateModel { QueueName = "Payments", ColumnName = "A;B;C", ColumnValues = "1;2;3" }).Success);
                Assert.True(items.AddDataItem(new QueueDataItemCreateModel { QueueName = "Payments", ColumnName = "C;A", ColumnValues = "3;1" }).Success);
                var rows = items.GetQueueItems("Payments", "New", "All").Data.OrderBy(i => i.RowNumber);
                Assert.Equal(new[] { "1;2;3", "1; ;3" }, rows.Select(i => i.Row));
                Assert.Equal("A;B;C", rows.First().Column);
            }
        }

        [Fact]
        public void CollectionAddQueueItem_AddsRowsInOrder_LabelledByRobotOrStudio()
        {
            using (var scope = _fixture.BeginScope())
            {
                int queueId = _fixture.NewQueue(scope, "Batch");
                var items = scope.Resolve<IQueueDataItemService>();
                // Row numbers follow list order. The item with a robot id is labelled Robot, and
                // the one without is labelled "Studio-admin".
                Assert.True(items.CollectionAddQueueItem(new List<QueueDataItemListModel>
                {
                    new QueueDataItemListModel { QueueName = "Batch", Row = "1;10", ProcessingRobotId = _fixture.RobotId },
                    new QueueDataItemListModel { QueueName = "Batch", Row = "2;20" }
                }).Success);
                var list = items.GetList(queueId).Data.OrderBy(i => i.RowNumber).ToList();
                Assert.Equal(new[] { 1, 2 }, list.Select(i => i.RowNumber));
                Assert.Equal(new[] { Robot, "Studio-admin" }, list.Select(i => i.InsertedUserProfile));
            }
        }

        [Fact]
        public void GetQueueItems_ListsTheGivenStatuses_ByPriorityOrOfOnePriority()
        {
            using (var scope = _fixture.BeginScope())
            {
                _fixture.NewQueue(scope, "Reads");
                var items = scope.Resolve<IQueueDataItemService>();
                Add(items, "Reads", "1;10");
                Add(items, "Reads", "2;20", Priority.High);
                Add(items, "Reads", "3;30", Priority.Normal);
                // Arguments are queue, row number, status, message and robot id, all as text. Row
                // 3 becomes Success here.
                Assert.True(items.SetTransactionStatus("Reads", "3", "Success", "", "0").Success);

                // Status "New" with priority "All" gives High before Low, and the Success row is
                // left out.
                Assert.Equal(new[] { "2;20", "1;10" }, items.GetQueueItems("Reads", "New", "All").Data.Select(i => i.Row));
                // Statuses are ";"-separated, and "Normal" keeps only that priority.
                Assert.Equal(new[] { "3;30" }, items.GetQueueItems("Reads", "New;Success", "Normal").Data.Select(i => i.Row));
            }
        }

        [Fact]
        public void GetTransactionItem_HandsOutTheHighestPriorityNewItemFirst_AndMarksItInprocess()
        {
            using (var scope = _fixture.BeginScope())
            {
                _fixture.NewQueue(scope, "Jobs");
                var items = scope.Resolve<IQueueDataItemService>();
                Add(items, "Jobs", "1;low");
                Add(items, "Jobs", "2;high", Priority.High);
                Add(items, "Jobs", "3;normal", Priority.Normal);

                // Three calls hand out high, normal, then low. A fourth finds no New item and
                // returns null Data. All three are left Inprocess.
                Assert.Equal(new[] { "2;high", "3;normal", "1;low" }, Enumerable.Range(0, 3).Select(_ => items.GetTransactionItem("Jobs").Data.Row).ToArray());
                Assert.Null(items.GetTransactionItem("Jobs").Data);
                Assert.Equal(3, items.GetQueueItems("Jobs", "Inprocess", "All").Data.Count);
            }
        }

        [Fact]
        public void SetTransactionStatus_RecordsTheOutcome_AndTheQueueCountsIt()
        {
            using (var scope = _fixture.BeginScope())
            {
                int queueId = _fixture.NewQueue(scope, "Mail");
                var items = scope.Resolve<IQueueDataItemService>();
                Add(items, "Mail", "1;10");
                Add(items, "Mail", "2;20");
                var item = items.GetTransactionItem("Mail").Data;

                // The handed-out item is closed by its row number with the fixture robot's id.
                Assert.True(items.SetTransactionStatus("Mail", item.RowNumber.ToString(), "Success", "", _fixture.RobotId.ToString()).Success);
                var done = items.GetList(queueId).Data.Single(i => i.Id == item.Id);
                Assert.Equal((QueueDataStatus.Success, Robot), (done.Status, done.ProcessingRobot));
                var queue = scope.Resolve<IQueueDataService>().GetAll().Data.Single(q => q.ID == queueId);
                // One item Success, one still New, none failed.
                Assert.Equal((1, 1, 0), (queue.ComplatedItems, queue.RemainingItems, queue.ErrorItems));
            }
        }

        [Fact]
        public void FailedItem_IsCopiedForRetry_OnlyWhileAttemptsRemain()
        {
            using (var scope = _fixture.BeginScope())
            {
                // One retry is allowed, so a failed item is copied once.
                int queueId = _fixture.NewQueue(scope, "Retry", retries: 1);
                var items = scope.Resolve<IQueueDataItemService>();
                Add(items, "Retry", "1;10", Priority.High);

                // The failure adds a copy as row 2 with the same values and priority. Failing the
                // copy adds nothing more, because no attempts remain.
                Assert.True(items.SetTransactionStatus("Retry", "1", "Fail", "timeout", "0").Success);
                var copy = items.GetTransactionItem("Retry").Data;
                Assert.Equal((2, "1;10", Priority.High), (copy.RowNumber, copy.Row, copy.Priority));
                items.SetTransactionStatus("Retry", "2", "Fail", "timeout again", "0");

                var list = items.GetList(queueId).Data.OrderBy(i => i.RowNumber).ToList();
                // The original keeps ErrorCount 0 and the copy has 1. Both failed items count
                // towards ErrorItems.
                Assert.Equal(new[] { (1, QueueDataStatus.Fail, 0), (2, QueueDataStatus.Fail, 1) }, list.Select(i => (i.RowNumber, i.Status, i.ErrorCount)));
                Assert.Equal("timeout", items.GetItemAndQueue(list[0].Id, queueId).Data.ErrorMessage);
                Assert.Equal(2, scope.Resolve<IQueueDataService>().GetAll().Data.Single(q => q.ID == queueId).ErrorItems);
            }
        }

        [Fact]
        public void UnknownQueueOrRow_GivesAFailedResult()
        {
            using (var scope = _fixture.BeginScope())
            {
                _fixture.NewQueue(scope, "Known");
                var items = scope.Resolve<IQueueDataItemService>();
                // An unknown queue, or row 7 in a known queue, comes back as a result with Success
                // false.
                Assert.False(items.AddDataItem(new QueueDataItemCreateModel { QueueName = "Unknown", ColumnName = "No;Amount", ColumnValues = "1;10" }).Success);
                Assert.False(items.CollectionAddQueueItem(new List<QueueDataItemListModel> { new QueueDataItemListModel { QueueName = "Unknown", Row = "1;10" } }).Success);
                Assert.False(items.SetTransactionStatus("Unknown", "1", "Success", "", "0").Success);
                Assert.False(items.SetTransactionStatus("Known", "7", "Success", "", "0").Success);
            }
        }

        [Fact]
        public void Items_AreDeletedOneByRowsOrAll_DeletedAndFailedItemsAreLeftAlone()
        {
            using (var scope = _fixture.BeginScope())
            {
                int queueId = _fixture.NewQueue(scope, "Cleanup");
                var items = scope.Resolve<IQueueDataItemService>();
                for (int i = 1; i <= 4; i++)
                {
                    Add(items, "Cleanup", i + ";0");
                }
                // Row 4 fails before any deletion, and the deletions below must leave it as Fail.
                items.SetTransactionStatus("Cleanup", "4", "Fail", "x", "0");
                int third = items.GetList(queueId).Data.Single(i => i.RowNumber == 3).Id;

                Assert.True(items.Delete(third).Success);
                // The item is already Deleted, so a second Delete fails.
                Assert.False(items.Delete(third).Success);
                Assert.True(items.DeleteItems(new QueueDataItemDeleteModel { QueueName = "Cleanup", RowNumbers = "1", ProcessingRobotId = _fixture.RobotId }).Success);
                // Deleted items stay listed with status Deleted.
                Assert.True(items.DeleteAllQueueItem(queueId).Success);

                var list = items.GetList(queueId).Data.OrderBy(i => i.RowNumber).ToList();
                Assert.Equal("Deleted Deleted Deleted Fail", string.Join(" ", list.Select(i => i.Status)));
                // ProcessingRobot shows who acted last. DeleteItems with the robot id gives Robot.
                // Delete and DeleteAllQueueItem give "Orchestrator-admin". The failure reported
                // with robot id "0" gives "Studio-admin".
                Assert.Equal(new[] { Robot, "Orchestrator-admin", "Orchestrator-admin", "Studio-admin" }, list.Select(i => i.ProcessingRobot));
            }
        }
    }
}
