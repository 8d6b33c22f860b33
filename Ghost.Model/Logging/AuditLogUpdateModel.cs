/*
 * Same shape as AuditLogListModel; it adds no members.
 */
namespace Ghost.Model.Logging
{
    public class AuditLogUpdateModel : AuditLogListModel
    {

    }
}
