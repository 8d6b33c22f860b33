/*
 * Holds an Id and a JWT string, plus a LoginAlready flag that starts false.
 */
namespace Ghost.Model.Studio
{
    public class StudioLocalInformationModel
    {
        public int Id { get; set; }
        public string JwtToken { get; set; }
        public bool LoginAlready { get; set; } = false; 

    }
}
