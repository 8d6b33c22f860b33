/*
 * Groups a TriggerId and a RobotId with TenanatName, RobotName and the Scenario held as a string.
 */
namespace Ghost.Model.Robot
{
    public class TriggerScenarioModel
    {
        public string TenanatName { get; set; }
        public int TriggerId { get; set; }
        public int RobotId { get; set; }
        public string Scenario { get; set; }
        public string RobotName { get; set; }
    }
}
