/*
 * Input for one audit entry: the acting service and method, plus the affected content's id and
 * text.
 */
namespace Ghost.Model.Logging
{
    public class AuditLogInsertModel
    {
        public string ServiceName { get; set; }

        public string MethodName { get; set; }

        public int ContentId { get; set; }

        public string Content { get; set; }
    }
}
