/*
 * List-row view of a trigger. It holds the cron text and its detail, the scenario, the robots as
 * both id and name lists and as single strings, the creator, the last start and end, the active
 * flag and the last status.
 */
namespace Ghost.Model.Job;

public class TriggerListModel
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string Cron { get; set; }
    public string CronDetail { get; set; }
    public DateTime? TriggerTime { get; set; }
    public List<int> RobotIdList { get; set; }
    public List<string> RobotNameList { get; set; }
    public string RobotIds { get; set; }
    public string RobotNames { get; set; }
    public int ScenarioId { get; set; }
    public string ScenarioName { get; set; }
    public string InsertedUser { get; set; }
    public DateTime InsertedDate { get; set; }
    public DateTime? LastStartDate { get; set; }
    public DateTime? LastEndDate { get; set; }
    [DisplayName("Aktif mi?")] public bool IsActive { get; set; }
    [DisplayName("Son Statü")] public string LastStatus { get; set; }
}
