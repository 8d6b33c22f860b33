/*
 * Holds Robots and RelatedRobots as RobotListModel lists, both starting null.
 */
using Ghost.Model.Robotic;
using System.Collections.Generic;

namespace Ghost.Model.Work
{
    public class QueueDataRobotModel
    {
        public List<RobotListModel> Robots { get; set; }

        public List<RobotListModel> RelatedRobots { get; set; }
    }
}
