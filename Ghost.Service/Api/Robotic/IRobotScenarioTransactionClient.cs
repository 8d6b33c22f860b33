/*
 * Declares calls that create a robot scenario transaction and get an int back, update it or its
 * error status, and write or read a success process count.
 */
using Ghost.Core.Attributes;
using Ghost.Core.Types;
using Ghost.Model.Robotic.RobotScenarioTransaction;

#pragma warning disable CS1591
namespace Ghost.Service.Api.Robotic
{
    public interface IRobotScenarioTransactionClient
    {
        Result<int> Create(RobotScenarioTransactionCreateModel model);

        Result Update(RobotScenarioTransactionUpdateModel model);
        Result UpdateErrorStatus(RobotScenarioTransactionManipulationModel model);
        /// <summary>
        /// These two take the robot, scenario and transaction ids as three ints. The service
        /// interface takes them as one RobotScenarioTransactionManipulationModel.
        /// </summary>
        Result UpdateSuccessProcessCount(int robotId, int scenarioId, int transactionId);
        Result<int> GetSuccessProcessCount(int robotId, int scenarioId, int transactionId);
    }
}
