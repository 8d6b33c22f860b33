using Ghost.Entity.Base;
using System;

namespace Ghost.Entity.Work
{
    /// <summary>
    /// A file of a work queue (QueueData.QueueDataFiles, column QueueData_Id).
    /// </summary>
    public class QueueDataFile : BaseEntity
    {
        public Guid FileId { get; set; }

        public string FileName { get; set; }

        public string FilePath { get; set; }
    }
}
