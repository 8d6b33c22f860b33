/*
 * Names one transaction by id together with its robot and scenario ids.
 */
using System.ComponentModel;

namespace Ghost.Model.Robotic.RobotScenarioTransaction
{
    public class RobotScenarioTransactionManipulationModel
    {
        [DisplayName("RobotId")]
        public int RobotId { get; set; }
        [DisplayName("ScenarioId")]
        public int ScenarioId { get; set; }
        public int TransactionId { get; set; }
    }
}
