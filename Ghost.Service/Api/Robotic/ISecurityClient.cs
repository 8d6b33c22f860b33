/*
 * Declares two token calls. One gets a token string from a username and password, and the other
 * checks a token and returns a CustomIdentity in the Result.
 */
using Ghost.Core.Attributes;
using Ghost.Core.Security;
using Ghost.Core.Types;

#pragma warning disable CS1591
namespace Ghost.Service.Api.Robotic
{
    public interface ISecurityClient
    {
        Result<string> GetToken(string username, string password);
        Result<CustomIdentity> IsTokenValid(string token);
    }
}
