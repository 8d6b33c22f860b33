/*
 * Drives the report selection page. It carries the chosen robot, scenario and report ids, the
 * option lists to pick them from, and a date range, tags and report type.
 */
using Ghost.Model.Robotic;

namespace Ghost.Model.Common;

public class ReportIndexModel
{
    [DisplayName("Robot")] public int RobotId { get; set; }

    [DisplayName("Senaryo")] public int ScenarioId { get; set; }

    [DisplayName("Rapor")] public int ReportId { get; set; }

    public string ReportName { get; set; }

    public List<RobotListModel> RobotListModel { get; set; }
    public List<ScenarioListModel> ScenarioListModel { get; set; }
    public List<ReportListModel> ReportListModel { get; set; }
    /// <summary>
    /// Unlike the dashboard filters, these dates are non-nullable, so the range always has both
    /// ends set.
    /// </summary>
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public List<int> SelectedTags { get; set; }
    public string ReportType { get; set; }
}
