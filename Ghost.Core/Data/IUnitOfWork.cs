using System;

namespace Ghost.Core.Data
{
    /// <summary>
    /// Commit is the point where changes made through the repositories are saved.
    /// </summary>
    public interface IUnitOfWork : IDisposable
    {
        /// <summary>
        /// Save database changes
        /// </summary>
        void Commit();
    }
}
