/*
 * One robot action row: title, description, free-text type and creation time.
 */
using System;

namespace Ghost.Model.Robotic
{
    public class RobotActionListModel
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string Type { get; set; }
        public DateTime CreateDate { get; set; }
    }
}
