/*
 * Serializable carrier of a username, tenant name and e-mail address.
 */
using System;

namespace Ghost.Model.Security
{
    [Serializable]
    public class ForgotToResetPasswordModel
    {
        public string Username { get; set; }
        public string TenantName { get; set; }

        public string EmailAddress { get; set; }
    }
}
