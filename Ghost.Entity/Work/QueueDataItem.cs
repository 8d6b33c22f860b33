/*
 * Describes one queued item: row number, reference, processing robot and inserting profile as
 * text, column values in one string, priority, status, error count and message, and its latest
 * work start and end, which stay null until set.
 */
using Ghost.Core.Enums;
using Ghost.Entity.Base;
using System;

namespace Ghost.Entity.Work
{
    /// <summary>
    /// An item of a work queue (QueueData.QueueDataItems, column QueueData_Id).
    /// </summary>
    public class QueueDataItem : BaseEntity
    {
        public int RowNumber { get; set; }

        public string Reference { get; set; }

        public string ProcessingRobot { get; set; }

        public string InsertedUserProfile { get; set; }

        public string ColumnValues { get; set; }

        public Priority Priority { get; set; }

        public QueueDataStatus Status { get; set; }

        public int ErrorCount { get; set; }

        public string ErrorMessage { get; set; }

        public DateTime? LastWorkStart { get; set; }

        public DateTime? LastWorkEnd { get; set; }
    }
}
