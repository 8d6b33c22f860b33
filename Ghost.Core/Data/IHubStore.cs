using Microsoft.AspNet.SignalR.Client;

namespace Ghost.Core.Data
{
    /// <summary>
    /// GetHubProxy reuses an existing connection when there is one, so repeated calls share it.
    /// </summary>
    public interface IHubStore
    {
        /// <summary>
        /// Creates a new hub connection or return exists.
        /// </summary>
        /// <returns></returns>
        IHubProxy GetHubProxy();
    }
}
