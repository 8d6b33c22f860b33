/*
 * Tests of the queue task service. A task created for a robot is handed out by Get with the
 * robot's id and comes back marked InProgress. A task is handed out only while it is not yet in
 * progress, so setting it back to NotStarted hands it out again. Once deleted, it is no longer
 * handed out.
 */
using Autofac;
using Ghost.Core.Enums;
using Ghost.Model.Work;
using Ghost.Service.Work;
using Xunit;

namespace Ghost.Tests.Work
{
    public class QueueTaskServiceTests : IClassFixture<WorkFixture>
    {
        private readonly WorkFixture _fixture;

        public QueueTaskServiceTests(WorkFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void Task_IsHandedOutOnce_AsInProgress()
        {
            using (var scope = _fixture.BeginScope())
            {
                var service = scope.Resolve<IQueueTaskService>();
                Assert.True(service.Create(new QueueTaskCreateModel { Name = "Restart", Message = "now", RobotId = _fixture.RobotId }).Success);

                // Get takes the robot's id, not a task id.
                var task = service.Get(_fixture.RobotId).Data;
                Assert.Equal(("Restart", "now", QueueTaskStatus.InProgress, _fixture.RobotId), (task.Name, task.Message, task.Status, task.RobotId));
                var again = service.Get(_fixture.RobotId);
                Assert.True(again.Success);
                // With no task waiting, Get still succeeds and returns null Data.
                Assert.Null(again.Data);
            }
        }

        [Fact]
        public void UpdatedTask_IsHandedOutAgain_DeletedTaskIsNot()
        {
            using (var scope = _fixture.BeginScope())
            {
                var service = scope.Resolve<IQueueTaskService>();
                Assert.True(service.Create(new QueueTaskCreateModel { Name = "Sync", RobotId = _fixture.RobotId }).Success);
                int id = service.Get(_fixture.RobotId).Data.Id;

                // Setting the status back to NotStarted makes the task available again.
                Assert.True(service.Update(new QueueTaskUpdateModel { Id = id, Status = QueueTaskStatus.NotStarted }).Success);
                Assert.Equal(id, service.Get(_fixture.RobotId).Data.Id);
                Assert.True(service.Delete(id).Success);
                // The deleted task is not handed out, and Data is null.
                Assert.Null(service.Get(_fixture.RobotId).Data);
            }
        }
    }
}
