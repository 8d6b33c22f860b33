/*
 * Declares create, update and delete for queue tasks, each marked AuditLog, plus a Get whose
 * single parameter is a robot id.
 */
using Ghost.Core.Attributes;
using Ghost.Core.Types;
using Ghost.Model.Work;

namespace Ghost.Service.Work
{
    public interface IQueueTaskService
    {
        [AuditLog]
        Result Create(QueueTaskCreateModel model);

        [AuditLog]
        Result Update(QueueTaskUpdateModel model);

        [AuditLog]
        Result Delete(int id);

        Result<QueueTaskModel> Get(int robotId);
	}
}
