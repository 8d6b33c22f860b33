/*
 * List row for a queue item, covering status, priority, timings, the inserting user, column and
 * row text, and ErrorCount.
 */
using Ghost.Core.Enums;
using System;

namespace Ghost.Model.Work
{
    public class QueueDataItemListModel
    {
        public int Id { get; set; }

        public int RowNumber { get; set; }


        public string Reference { get; set; }

        public string ProcessingRobot { get; set; }

        public Priority Priority { get; set; }

        /// <summary>
        /// Status here is a QueueDataStatus, while the create model uses QueueTaskStatus, so moving
        /// a value between them needs an explicit cast.
        /// </summary>
        public QueueDataStatus Status { get; set; }


        public DateTime ProcessTime { get; set; }

        /// <summary>
        /// Unlike in the create model, the work times are nullable here, so null can stand for no
        /// run yet.
        /// </summary>
        public DateTime? LastWorkStart { get; set; }


        public DateTime? LastWorkEnd { get; set; }


        public string InsertedUser { get; set; }

        public int QueueID { get; set; }

        public string Column { get; set; }
        
        public string Row { get; set; }
        
        public string QueueName { get; set; }

        public string MultiStatus { get; set; }
        
        public int ErrorCount { get; set; }

        public int ProcessingRobotId { get; set; }

        public string InsertedUserProfile { get; set; }
    }
}
