using Ghost.Entity.Base;
using System;

namespace Ghost.Entity.Job
{
    /// <summary>
    /// A day on which the trigger does not fire (Trigger.ExcludedDays, column Trigger_Id).
    /// </summary>
    public class TriggerExcludedDay : BaseEntity
    {
        public DateTime Date { get; set; }
    }
}
