using Ghost.Core.Data;

namespace Ghost.Repository.Base
{
    /// <summary>
    /// Saves the GhostContext that the repositories of the same scope share.
    /// </summary>
    public class UnitOfWork : IUnitOfWork
    {
        private readonly IGhostContext _ghostContext;

        public UnitOfWork(IGhostContext ghostContext)
        {
            _ghostContext = ghostContext;
        }

        public void Commit()
        {
            _ghostContext.Context.SaveChanges();
        }

        /// <summary>
        /// The shared context belongs to the scope, which disposes it.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
