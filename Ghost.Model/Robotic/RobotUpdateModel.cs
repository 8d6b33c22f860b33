/*
 * Adds the robot's Id to everything RobotCreateModel carries.
 */
namespace Ghost.Model.Robotic
{
    public class RobotUpdateModel : RobotCreateModel
    { 
        public int Id { get; set; }
    }
}
