using Ghost.Core.Enums;
using Ghost.Core.Types;
using Ghost.Model.Common;
using Ghost.Model.Common.Configuration;
using Ghost.Model.Infrastructure;
using System.Collections.Generic;

#pragma warning disable CS1591
namespace Ghost.Service.Infrastructure
{
    public interface IConfigurationService
    {
        Result<List<ConfigurationListModel>> GetAll();
        /// <summary>
        /// Returns the fixed list of settings that clients read; the client type is not used.
        /// </summary>
        Result<List<ConfigurationClientModel>> GetAllForClients(ClientType client);
        /// <summary>
        /// There are two overloads of Get, one taking a name and one taking an id.
        /// </summary>
        Result<NameValueModel> Get(string name);
        Result<ConfigurationListModel> Get(int id);
        Result Set(NameValueModel model);
        /// <summary>
        /// Saves Value and IsActive; no Data is returned.
        /// </summary>
        Result<ConfigurationListModel> Update(ConfigurationListModel model);
    }
}
