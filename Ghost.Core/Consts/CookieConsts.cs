/*
 * Defines a single constant string used as a cookie name.
 */
namespace Ghost.Core.Consts
{
    public static class CookieConsts
    {
        public const string RolePermissionCookieName = "GHOST.RP";
    }
}
