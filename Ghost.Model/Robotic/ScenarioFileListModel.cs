/*
 * One stored scenario file, identified by Guid, with its name and path.
 */
using System;

namespace Ghost.Model.Robotic
{
    public class ScenarioFileListModel
    {
        public Guid FileId { get; set; }

        public string FileName { get; set; }

        public string FilePath { get; set; }
    }
}
