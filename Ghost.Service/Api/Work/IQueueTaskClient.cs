/*
 * Declares create, update, delete and read calls for queue tasks. A robot's tasks come back as a
 * DataTable.
 */
using System.Data;
using Ghost.Core.Attributes;
using Ghost.Core.Types;
using Ghost.Model.Work;

namespace Ghost.Service.Api.Work
{
    public interface IQueueTaskClient
    {
        Result Create(string name, string message, int robotId);
        /// <summary>
        /// status is a plain int here.
        /// </summary>
        Result Update(int taskId, int status);
        Result Delete(int id);
        Result<DataTable> Get(int robotId);
    }
}
