/*
 * Holds an integer Id together with a JWT string, with no validation attached.
 */
namespace Ghost.Model.Robot
{
    public class RobotLocalInformationModel
    {
        public int Id { get; set; }
        public string JwtToken { get; set; }
    }
}
