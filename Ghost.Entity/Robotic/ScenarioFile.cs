using Ghost.Entity.Base;
using System;

namespace Ghost.Entity.Robotic
{
    /// <summary>
    /// A file of a scenario (Scenario.Files, column Scenario_Id).
    /// </summary>
    public class ScenarioFile : BaseEntity
    {
        public Guid FileId { get; set; }

        public string FileName { get; set; }

        public string FilePath { get; set; }
    }
}
