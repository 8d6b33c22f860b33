/*
 * Wraps a single Token string, with no validation attached.
 */
namespace Ghost.Model.Security
{
    public class TokenValidationModel
    {
        public string Token { get; set; }
    }
}
