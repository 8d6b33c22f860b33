using System.Security.Principal;

namespace Ghost.Core.Security
{
    /// <summary>
    /// Identity of a signed-in Ghost user.
    /// </summary>
    public interface ICustomIdentity : IIdentity
    {
        bool IsInRole(string role);
    }
}
