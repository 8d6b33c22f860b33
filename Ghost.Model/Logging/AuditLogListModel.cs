/*
 * One audit-log row as listed, adding to the insert fields an id, a detail text and who inserted
 * it and when.
 */
using System;

namespace Ghost.Model.Logging
{
    public class AuditLogListModel
    {
        public int Id { get; set; }

        public string ServiceName { get; set; }

        public string MethodName { get; set; }

        public int ContentId { get; set; }

        public string Content { get; set; }

        public string Detail { get; set; }

        public DateTime InsertedDate { get; set; }

        public string InsertedUser { get; set; }
    }
}
