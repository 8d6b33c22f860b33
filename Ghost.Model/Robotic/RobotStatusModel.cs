/*
 * Reports a robot's status as free text, along with its current activity and running scenario id.
 */
namespace Ghost.Model.Robotic
{
    public class RobotStatusModel
    {
        public int RobotId { get; set; }
        public string Status { get; set; }
        public string CurrentActivityName { get; set; }
        public int RunningScenarioId { get; set; }
    }
}
