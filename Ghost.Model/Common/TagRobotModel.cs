/*
 * Pairs the full robot list with the robots related to a tag.
 */
using Ghost.Model.Robotic;
using System.Collections.Generic;

namespace Ghost.Model.Common
{
    public class TagRobotModel
    {
        public List<RobotListModel> Robots { get; set; }
        public List<RobotListModel> RelatedRobots { get; set; }
    }
}
