/*
 * Declares the robot scenario transaction service. It creates and updates transactions, reads
 * those not ended, with a threshold variant, and reads all. It also writes the error status and
 * writes or reads the success process count.
 */
using Ghost.Core.Attributes;
using Ghost.Core.Types;
using Ghost.Model.Robotic;
using Ghost.Model.Robotic.RobotScenarioTransaction;
using System.Collections.Generic;

#pragma warning disable CS1591
namespace Ghost.Service.Robotic
{
    public interface IRobotScenarioTransactionService
    {
        Result Update(RobotScenarioTransactionUpdateModel model);

        Result<int> Create(RobotScenarioTransactionCreateModel model);

        Result<List<RobotScenarioTransactionListModel>> GetNotEndTransactions();

        Result UpdateErrorStatus(RobotScenarioTransactionManipulationModel model);

        /// <summary>
        /// Takes a RobotScenarioTransactionManipulationModel, while IRobotScenarioTransactionClient
        /// passes the robot, scenario and transaction ids as three ints.
        /// </summary>
        Result UpdateSuccessProcessCount(RobotScenarioTransactionManipulationModel model);

        Result<List<RobotScenarioTransactionLicenceModel>> GetAll();

        /// <summary>
        /// Returns RobotWorkingThresholdModel items, unlike GetNotEndTransactions, which returns
        /// RobotScenarioTransactionListModel items.
        /// </summary>
        Result<List<RobotWorkingThresholdModel>> GetNotEndTransactionsForCheckThreshold();


        Result<int> GetSuccessProcessCount(RobotScenarioTransactionManipulationModel model);
    }
}
