/*
 * Marker attribute for methods; it carries no data or behavior.
 */
using System;

namespace Ghost.Core.Attributes
{
    [AttributeUsage(AttributeTargets.Method)]
    public class AuditLogAttribute : Attribute
    {
        public AuditLogAttribute() { }
    }
}
