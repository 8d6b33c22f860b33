using Ghost.Core.Security;

namespace Ghost.Core
{
    /// <summary>
    /// Work context from Ghost
    /// </summary>
    public interface IWorkContext
    {
        /// <summary>
        /// Current user
        /// </summary>
        CustomIdentity CurrentUser { get; }
    }
}
