using Ghost.Entity.Base;

namespace Ghost.Entity.Robotic
{
    /// <summary>
    /// A copy of a method version, kept in Method.OldVersions (column Method_Id).
    /// </summary>
    public class ArchivedMethod : BaseEntity
    {
        public string Name { get; set; }

        public string Content { get; set; }

        public string Description { get; set; }

        public int ActiveVersion { get; set; }

        public int Version { get; set; }
    }
}
