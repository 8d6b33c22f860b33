/*
 * Stored queue file: Guid id, file name and path.
 */
using System;

namespace Ghost.Model.Work
{
    public class QueueDataFileListModel
    {
        public Guid FileId { get; set; }

        public string FileName { get; set; }

        public string FilePath { get; set; }
    }
}
