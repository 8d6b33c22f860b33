/*
 * Keeps every trigger create field and rule, and adds the trigger id and a status string.
 */
namespace Ghost.Model.Job;

public class TriggerUpdateModel : TriggerCreateModel
{
    public int Id { get; set; }
    public string Status { get; set; }
}
