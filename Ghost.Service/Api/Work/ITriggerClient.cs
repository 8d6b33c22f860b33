/*
 * Declares calls that update a trigger from a TriggerRobotUpdateModel and read a trigger, either
 * by its id or as the next one for a robot id.
 */
using Ghost.Core.Attributes;
using Ghost.Core.Types;
using Ghost.Model.Job;

#pragma warning disable CS1591
namespace Ghost.Service.Api.Work
{
    public interface ITriggerClient
    {
        Result Update(TriggerRobotUpdateModel model);

        Result<TriggerUpdateModel> Get(int triggerId);
        
        Result<TriggerUpdateModel> GetNext(int robotId);
    }
}
