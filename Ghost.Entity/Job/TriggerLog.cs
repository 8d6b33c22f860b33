using Ghost.Entity.Base;

namespace Ghost.Entity.Job
{
    /// <summary>
    /// A log line of a trigger (Trigger.Logs, column Trigger_Id).
    /// </summary>
    public class TriggerLog : BaseEntity
    {
        public string Title { get; set; }

        public string Detail { get; set; }
    }
}
