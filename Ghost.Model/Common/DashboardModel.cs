/*
 * Aggregates robot status counts, run totals and the lists the dashboard draws, together with the
 * tag and date filters that scope them. DashboardRobotSavingModel pairs one saving amount with a
 * date held as text.
 */
using Ghost.Model.Robotic;

namespace Ghost.Model.Common;

public class DashboardRobotSavingModel
{
    public decimal Saving { get; set; }
    public string Date { get; set; }
}

public class DashboardModel
{
    public int TotalRobots { get; set; }
    public int ActiveRobots { get; set; }
    public int ReadyRobots { get; set; }
    public int BusyRobots { get; set; }
    public int CrashedRobots { get; set; }
    public int TotalRunCount { get; set; }
    public int TotalSuccessProcessCount { get; set; }
    public int TotalErrorCount { get; set; }
    public List<RobotListModel> RobotListModel { get; set; }
    public List<ScenarioListModel> ScenarioListModel { get; set; }
    public List<DashboardRobotSavingModel> DashboardRobotSavingModel { get; set; }
    public List<RobotScenarioTransactionListModel> RobotScenarioTransactionListModel { get; set; }
    /// <summary>
    /// Three lists share the transaction model type and differ only by property name.
    /// </summary>
    public List<RobotScenarioTransactionListModel> ScenarioSolvedTaskListModel { get; set; }
    public List<RobotScenarioTransactionListModel> RobotScenarioTransactionHourModel { get; set; }
    public List<int> SelectedTags { get; set; }
    /// <summary>
    /// Both dates are nullable, so a request can leave either end of the range unset.
    /// </summary>
    public DateTime? StartDate { get; set; }
    public DateTime? EndDate { get; set; }
}
