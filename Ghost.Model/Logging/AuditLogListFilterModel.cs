/*
 * Pairs audit-log search criteria (page, text, date range) with the rows found for one page.
 */
using System;
using System.Collections.Generic;

namespace Ghost.Model.Logging
{
    public class AuditLogListFilterModel
    {
        /// <summary>
        /// AuditLogs starts as an empty list, so it is not null on a new instance.
        /// </summary>
        public AuditLogListFilterModel()
        {
            AuditLogs = new List<AuditLogListModel>();
        }

        public int PageNumber { get; set; }

        public string SearchText { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public IEnumerable<AuditLogListModel> AuditLogs { get; set; }
    }
}
