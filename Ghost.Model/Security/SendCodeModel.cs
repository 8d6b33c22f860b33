/*
 * Serializable user, password and tenant fields, with the password marked for masked display only.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Ghost.Model.Security
{
    [Serializable]
    public class SendCodeModel
    {
        public string UserName { get; set; }

        [DataType(DataType.Password)]
        public string Password { get; set; }

        public string TenantName { get; set; }
    }
}
