/*
 * Page model for the scenario list: a pageable page of scenarios, robot options as name-value
 * pairs, and selected robot and tag filters.
 */
using Ghost.Model.Common;
using Ghost.Model.Common.Tag;
using System.Collections.Generic;

namespace Ghost.Model.Robotic.Scenario
{
    public class ScenarioModel
    {
        /// <summary>
        /// Only the page and robot list are created here; SelectedRobots, TagListModel and
        /// SelectedTags stay null until set.
        /// </summary>
        public ScenarioModel()
        {
            ScenarioListModel = new PageableModel<ScenarioListModel>();
            RobotListModel = new List<NameValueModel>();
        }
        public PageableModel<ScenarioListModel> ScenarioListModel { get; set; }
        public List<NameValueModel> RobotListModel { get; set; }
        public List<int> SelectedRobots { get; set; }
        #region Filter

        public List<TagListModel> TagListModel { get; set; }

        public List<int> SelectedTags { get; set; }
        #endregion Filter
    }
}
