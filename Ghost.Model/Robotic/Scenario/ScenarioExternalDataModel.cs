/*
 * One named string value for a scenario, with its id.
 */
namespace Ghost.Model.Robotic.Scenario
{
    public class ScenarioExternalDataModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
