/*
 * Declares the calls a robot uses about itself. The handshake returns a RobotListModel, and last
 * runtime and product key updates take the same HandshakeModel. Other calls add actions, read
 * owners and action lists, and run four bool checks involving a second robot id.
 */
using Ghost.Core.Types;
using Ghost.Model.Robotic;
using Ghost.Model.Robotic.Robot;
using System.Collections.Generic;

#pragma warning disable CS1591
namespace Ghost.Service.Api.Robotic
{
    public interface IRobotClient
    {
        Result<RobotListModel> Handshake(HandshakeModel model);
        Result UpdateLastRuntime(HandshakeModel model);
        Result UpdateProductKey(HandshakeModel model);
        Result AddAction(RobotActionCreateModel model);
        Result<RobotOwnerModel> GetOwnerList(int robotId);
        /// <summary>
        /// The four Check members take either a robot id or a user id first and
        /// gonnaComminucateRobotId second. Each returns a bool inside a Result.
        /// </summary>
        Result<bool> CheckTagsByGivenRobotIds(int robotId, int gonnaComminucateRobotId);
        Result<bool> CheckTagsByGivenUserAndRobotId(int userId, int gonnaComminucateRobotId);
        Result<bool> CheckOwnersByGivenRobotIds(int robotId, int gonnaComminucateRobotId);
        Result<bool> CheckOwnersByGivenUserAndRobotId(int userId, int gonnaComminucateRobotId);
        Result<List<RobotActionListModel>> GetRobotActionListModel(RobotActionsLogModel model);
        /// <summary>
        /// The robot's name and password are used to get the token for this call.
        /// </summary>
        Result<List<WindowsServiceRobotModel>> GetWindowsServiceRobotList(string machineName, string robotName, string robotPass);
    }
}
