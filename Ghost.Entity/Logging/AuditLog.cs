using Ghost.Entity.Base;

namespace Ghost.Entity.Logging
{
    /// <summary>
    /// One call of a service member marked [AuditLog]: the service, the method, the id the call is
    /// about and its arguments; who and when are the Inserted* fields.
    /// </summary>
    public class AuditLog : BaseEntity
    {
        public string ServiceName { get; set; }

        public string MethodName { get; set; }

        public int ContentId { get; set; }

        public string Content { get; set; }

        public string Detail { get; set; }
    }
}
