using Ghost.Core.Enums;
using Ghost.Entity.Base;

namespace Ghost.Entity.Infrastructure
{
    /// <summary>
    /// A named setting of the tenant; the seed adds PageSize and LdapAddress.
    /// </summary>
    public class Configuration : BaseEntity
    {
        public string Name { get; set; }

        public string Label { get; set; }

        public string Value { get; set; }

        public ClientType ClientType { get; set; }

        public bool IsEncrypted { get; set; }
    }
}
