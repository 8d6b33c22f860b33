using Ghost.Entity.Base;
using System;

namespace Ghost.Entity.Robotic
{
    /// <summary>
    /// A file of a method (Method.Files, column Method_Id).
    /// </summary>
    public class MethodFile : BaseEntity
    {
        public Guid FileId { get; set; }

        public string FileName { get; set; }

        public string FilePath { get; set; }
    }
}
