/*
 * Page model for the robot list: one pageable page of robots, plus the tags offered and those
 * selected for filtering.
 */
using Ghost.Model.Common;
using Ghost.Model.Common.Tag;
using System.Collections.Generic;

namespace Ghost.Model.Robotic.Robot
{
    public class RobotModel
    { 

        public PageableModel<RobotListModel> RobotListModel { get; set; }
        #region Filter

        public List<TagListModel> TagListModel { get; set; }

        public List<int> SelectedTags { get; set; }
        #endregion Filter
    }
}
