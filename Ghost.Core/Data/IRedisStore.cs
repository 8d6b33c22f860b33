using StackExchange.Redis;

namespace Ghost.Core.Data
{
    /// <summary>
    /// Holds a ConnectionMultiplexer
    /// All referances to ConnectionMultiplexer removed in the whole project
    /// All database / server actions must be called from GetDatabase() / GetServer()
    /// </summary>
    public interface IRedisStore
    {
        /// <summary>
        /// Gets Redis connect database to make operations.
        /// </summary>
        /// <returns></returns>
        IDatabase GetDatabase();

        /// <summary>
        /// Gets Redis connect server to make operations.
        /// </summary>
        /// <returns></returns>
        IServer GetServer();
    }
}
