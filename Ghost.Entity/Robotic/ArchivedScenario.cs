using Ghost.Core.Enums;
using Ghost.Entity.Base;

namespace Ghost.Entity.Robotic
{
    /// <summary>
    /// A copy of a scenario version, kept in Scenario.OldVersions (column Scenario_Id).
    /// </summary>
    public class ArchivedScenario : BaseEntity
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public string Content { get; set; }

        public ScenarioChargeType ChargeType { get; set; }

        public double Price { get; set; }

        public int ActiveVersion { get; set; }

        public int Version { get; set; }
    }
}
