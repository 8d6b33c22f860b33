/*
 * Gets and sets the current tenant name as a plain string.
 */
namespace Ghost.Core
{
    public interface ITenantManager
    {
        string GetTenantName();
        void SetTenantName(string tenantName);
    }
}
