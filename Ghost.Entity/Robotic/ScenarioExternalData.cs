using Ghost.Entity.Base;

namespace Ghost.Entity.Robotic
{
    /// <summary>
    /// A name/value pair of a scenario (Scenario.ScenarioExternalDatas, column Scenario_Id).
    /// </summary>
    public class ScenarioExternalData : BaseEntity
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
