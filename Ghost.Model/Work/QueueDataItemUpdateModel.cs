/*
 * Updates one queue item's status, priority and a single column value, with an ErrorMessage; it
 * has no validation attributes.
 */
using Ghost.Core.Enums;

namespace Ghost.Model.Work
{
    public class QueueDataItemUpdateModel
    {
        public int ID { get; set; }

        public QueueDataStatus Status { get; set; }

        public Priority Priority { get; set; }

        public int QueueID { get; set; }

        public string ColumnValue { get; set; }

        public string ColumnName { get; set; }

        public string ErrorMessage { get; set; }
    }
}
