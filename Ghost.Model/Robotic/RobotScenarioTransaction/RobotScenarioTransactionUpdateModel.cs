/*
 * Adds an Id and a free-text Message to the create model's robot, scenario and times.
 */
using System.ComponentModel;

namespace Ghost.Model.Robotic.RobotScenarioTransaction
{
    public class RobotScenarioTransactionUpdateModel : RobotScenarioTransactionCreateModel
    {
        [DisplayName("Id")]
        public int Id { get; set; }
        public string Message { get; set; }
    }

}
