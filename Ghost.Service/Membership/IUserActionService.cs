/*
 * Declares an audit-logged Create for a user action and ControlRunTresholdCounter: synchronous
 * members with the same names as IUserActionClient's.
 */
using Ghost.Core.Attributes;
using Ghost.Core.Types;
using Ghost.Model.Membership;

namespace Ghost.Service.Membership
{
    public interface IUserActionService
    {
        [AuditLog]
        Result Create(UserActionCreateModel model);
        Result ControlRunTresholdCounter();
    }
}
