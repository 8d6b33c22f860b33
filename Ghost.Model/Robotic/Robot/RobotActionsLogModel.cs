/*
 * Query for one robot's action log: a time window and a search text.
 */
using System;

namespace Ghost.Model.Robotic.Robot
{
    public class RobotActionsLogModel
    {
        public int RobotId { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string Search { get; set; }
    }
}
