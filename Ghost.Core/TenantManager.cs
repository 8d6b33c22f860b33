namespace Ghost.Core
{
    /// <summary>
    /// Holds the tenant name on the instance. Register it once per lifetime scope: the Windows
    /// service sets it once for the whole process, a web request sets it in its own scope.
    /// </summary>
    public class TenantManager : ITenantManager
    {
        private string _tenantName;

        public string GetTenantName()
        {
            return _tenantName;
        }

        public void SetTenantName(string tenantName)
        {
            _tenantName = tenantName;
        }
    }
}
