/*
 * Declares authorization checks against one role name or an array of role names.
 */
namespace Ghost.Service.Security
{
    public interface IPermissionService
    {
        bool Authorize(string roleName);
        bool Authorize(string[] roleNames);
    }
}
