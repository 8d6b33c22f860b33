/*
 * Ties a robot's scenario run start time to its WorkingThreshold and info mail recipients; here
 * the threshold is a non-nullable int, so an absent value reads as 0.
 */
using System;

namespace Ghost.Model.Robotic
{
    public class RobotWorkingThresholdModel
    {
        public int Id { get; set; }
        public int RobotId { get; set; }
        public string RobotName { get; set; }
        public string  RobotDescription { get; set; }
        public DateTime StartDate { get; set; }
        public int ScenarioId { get; set; }
        public string ScenarioName { get; set; }
        public string InfoMailSendTo { get; set; }
        public int WorkingThreshold { get; set; }
    }
}
