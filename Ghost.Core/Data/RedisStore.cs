using System;
using System.Configuration;
using System.Linq;
using StackExchange.Redis;

namespace Ghost.Core.Data
{
    /// <summary>
    /// One ConnectionMultiplexer for the process, connected on first use to the appSetting
    /// RedisConnection (e.g. 127.0.0.1:6379), shared by every instance.
    /// </summary>
    public class RedisStore : IRedisStore
    {
        private static readonly Lazy<ConnectionMultiplexer> Connection = new Lazy<ConnectionMultiplexer>(() =>
        {
            // A server that is down at the first use does not break the store for good: the
            // multiplexer keeps reconnecting and the calls fail until the server is back.
            var options = ConfigurationOptions.Parse(ConfigurationManager.AppSettings["RedisConnection"]);
            options.AbortOnConnectFail = false;
            return ConnectionMultiplexer.Connect(options);
        });

        public IDatabase GetDatabase()
        {
            return Connection.Value.GetDatabase();
        }

        public IServer GetServer()
        {
            return Connection.Value.GetServer(Connection.Value.GetEndPoints().First());
        }
    }
}
