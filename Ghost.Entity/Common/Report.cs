using Ghost.Core.Enums;
using Ghost.Entity.Base;

namespace Ghost.Entity.Common
{
    /// <summary>
    /// A stored report query. DbType says where GenericQueryHelper runs it; RequiredProperties lists
    /// its parameter names, comma separated.
    /// </summary>
    public class Report : BaseEntity
    {
        public string Name { get; set; }

        public string Query { get; set; }

        public DatabaseType DbType { get; set; }

        public PathType Path { get; set; }

        public string RequiredProperties { get; set; }
    }
}
