using System.Data.Entity;

namespace Ghost.Core.Data
{
    /// <summary>
    /// Holds a DbContext
    /// All referances to DbContext removed in the whole project
    /// All repository actions must be called from 'Context' proeprty of this interface
    /// </summary>
    public interface IGhostContext
    {
        /// <summary>
        /// Database context instance
        /// </summary>
        DbContext Context { get; }
    }
}
