/*
 * Describes one queue row to add, with ColumnValues and ColumnName as text, its RowNumber,
 * priority, QueueTaskStatus, the processing robot by name and id, and non-nullable work start and
 * end times.
 */
using Ghost.Core.Enums;
using System;

namespace Ghost.Model.Work
{
    public class QueueDataItemCreateModel
    {
        public string ColumnValues { get; set; }

        public int RowNumber { get; set; }


        public string Reference { get; set; }

        public string ProcessingRobot { get; set; }

        public Priority Priority { get; set; }

        public QueueTaskStatus Status { get; set; }


        public DateTime LastWorkStart { get; set; }


        public DateTime LastWorkEnd { get; set; }


        public int QueueDataId { get; set; }

        public string QueueName { get; set; }

        public string ColumnName { get; set; }

        public int ProcessingRobotId { get; set; }
    }
}
