/*
 * Input for logging an action against a robot: type, title and description, the robot id, and a
 * scenario id that can be null.
 */
using System.ComponentModel;

namespace Ghost.Model.Robotic.Robot
{
    public class RobotActionCreateModel
    {
        [DisplayName("Aksiyon Tipi")]
        public string Type { get; set; }
        [DisplayName("Aksiyon Başlığı")]
        public string Title { get; set; }
        [DisplayName("Aksiyon Açıklaması")]
        public string Description { get; set; }
        public int RobotId { get; set; }
        public int? ScenarioId { get; set; }
    }
}
