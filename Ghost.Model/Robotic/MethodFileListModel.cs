/*
 * Lists one stored file by Guid id, name and path.
 */
using System;

namespace Ghost.Model.Robotic
{
    public class MethodFileListModel
    {
        public Guid FileId { get; set; }

        public string FileName { get; set; }

        public string FilePath { get; set; }
    }
}
