/*
 * Holds a method's content and description with its version numbers, its owning users, archived
 * versions and files. The constructor starts all three collections empty, so a new method can take
 * owners, old versions and files before it is saved.
 */
using Ghost.Entity.Base;
using Ghost.Entity.Membership;
using System.Collections.Generic;

namespace Ghost.Entity.Robotic
{
    /// <summary>
    /// A reusable method. Old versions and files are removed with the method.
    /// </summary>
    public class Method : BaseEntity
    {
        public Method()
        {
            Owners = new List<User>();
            OldVersions = new List<ArchivedMethod>();
            Files = new List<MethodFile>();
        }

        public string Name { get; set; }

        public string Content { get; set; }

        public string Description { get; set; }

        public int Version { get; set; }

        public int ActiveVersion { get; set; }

        public virtual ICollection<User> Owners { get; set; }

        public virtual ICollection<ArchivedMethod> OldVersions { get; set; }

        public virtual ICollection<MethodFile> Files { get; set; }
    }
}
