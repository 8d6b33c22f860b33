/*
 * Declares setting a robot's status from a string by robot id, and listing robots as
 * RobotListModel entries.
 */
using Ghost.Core.Types;
using Ghost.Model.Robotic;
using System.Collections.Generic;

namespace Ghost.Service.Robotic
{
    public interface IRobotStatusService
    {
        Result SetRobotStatus(int robotId, string robotStatus);
        Result<List<RobotListModel>> GetRobotsIds();

    }
}
