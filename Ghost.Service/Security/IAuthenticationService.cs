/*
 * Declares sign-in by user name and password, by user name alone, or by token, plus sign-out.
 */
using Ghost.Core.Types;

namespace Ghost.Service.Security
{
    public interface IAuthenticationService
    {
        Result<string> SignIn(string userName, string password, bool rememberMe);
        Result<string> SignIn(string userName, bool rememberMe);
        /// <summary>
        /// Only the token overload returns a plain bool instead of a Result&lt;string&gt;.
        /// </summary>
        bool SignIn(string token);
        void SignOut();
    }
}
