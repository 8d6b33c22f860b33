/*
 * Holds a scenario name, a count for each activity name and success counts for each robot.
 */
using System.Collections.Generic;

namespace Ghost.Model.Robotic
{
    public class ScenarioDashboardModel
    {
        public string Name { get; set; }
        public Dictionary<string, int> UsageOfActivities { get; set; }
        public List<ScenarioSuccessProcessListModel> ScenarioSuccessProcessListModel { get; set; }
    }
}
