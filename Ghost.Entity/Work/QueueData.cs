/*
 * Describes a work queue: name, description, retry settings with an optional attempt cap, a
 * column-name string, a stored remaining-item count, and its tags, items and files.
 */
using Ghost.Entity.Base;
using Ghost.Entity.Common;
using System.Collections.Generic;

namespace Ghost.Entity.Work
{
    /// <summary>
    /// A work queue with its items and files.
    /// </summary>
    public class QueueData : BaseEntity
    {
        /// <summary>
        /// The three collections start empty, so a new queue can take items, files and tags without
        /// a null check.
        /// </summary>
        public QueueData()
        {
            Tags = new List<Tag>();
            QueueDataItems = new List<QueueDataItem>();
            QueueDataFiles = new List<QueueDataFile>();
        }

        public string Name { get; set; }

        public string Description { get; set; }

        public bool AutoRetry { get; set; }

        public int? MaxAttemptNumber { get; set; }

        public string ColumnName { get; set; }

        public int RemainingItems { get; set; }

        public virtual ICollection<Tag> Tags { get; set; }

        public virtual ICollection<QueueDataItem> QueueDataItems { get; set; }

        public virtual ICollection<QueueDataFile> QueueDataFiles { get; set; }
    }
}
