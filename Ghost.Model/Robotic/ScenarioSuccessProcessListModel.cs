/*
 * Successful process count for one robot, given by its id and name.
 */
namespace Ghost.Model.Robotic
{
    public class ScenarioSuccessProcessListModel
    {
        public int RobotId { get; set; }
        public string RobotName { get; set; }
        public int SuccessProcessCount { get; set; }
    }
}
