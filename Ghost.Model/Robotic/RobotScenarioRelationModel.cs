/*
 * Places the Robots and Scenarios lists next to OwnerRobots and OwnerScenarios; all four start
 * null.
 */
using System.Collections.Generic;

namespace Ghost.Model.Robotic
{
    public class RobotScenarioRelationModel
    {
        public List<RobotListModel> Robots { get; set; }

        public List<RobotListModel> OwnerRobots { get; set; }

        public List<ScenarioListModel> Scenarios { get; set; }

        public List<ScenarioListModel> OwnerScenarios { get; set; }
    }

}
