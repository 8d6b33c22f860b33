/*
 * Pairs the full scenario list with the scenarios related to a tag.
 */
using Ghost.Model.Robotic;

namespace Ghost.Model.Common.Tag
{
    public class TagScenarioModel
    {
        public List<ScenarioListModel> Scenarios { get; set; }
        public List<ScenarioListModel> RelatedScenarios { get; set; }
    }
}
