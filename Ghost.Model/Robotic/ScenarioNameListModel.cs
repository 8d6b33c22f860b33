/*
 * List row with a scenario's id, name, active version and version numbers.
 */
using System;

namespace Ghost.Model.Robotic
{
    public class ScenarioNameListModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int ActiveVersion { get; set; }
        public int Version { get; set; }
    }
}
