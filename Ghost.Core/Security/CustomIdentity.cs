using System.Linq;
using Newtonsoft.Json;

namespace Ghost.Core.Security
{
    /// <summary>
    /// Identity of a signed-in Ghost user. It travels as JSON (forms ticket, API answers).
    /// </summary>
    public class CustomIdentity : ICustomIdentity
    {
        public int UserId { get; set; }
        public string Token { get; set; }
        public string Name { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmailAddress { get; set; }
        public string IntegrationUserName { get; set; }
        public string TenantName { get; set; }
        public string[] Roles { get; set; }
        public bool IsAuthenticated { get; set; }

        public string AuthenticationType
        {
            get { return "Ghost"; }
        }

        /// <summary>
        /// Exact, case-sensitive match against Roles; no roles means false.
        /// </summary>
        public bool IsInRole(string role)
        {
            return Roles != null && Roles.Contains(role);
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        public static ICustomIdentity FromJson(string json)
        {
            return JsonConvert.DeserializeObject<CustomIdentity>(json);
        }
    }
}
