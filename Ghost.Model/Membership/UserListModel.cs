/*
 * One user as listed. Roles come both as a list of role names and as a single string, Password is
 * carried too, and the last-login fields are nullable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Ghost.Model.Membership
{
    public class UserListModel
    {
        public int Id { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string UserName { get; set; }

        public string IntegrationUserName { get; set; }

        public string EmailAddress { get; set; }

        public string Password { get; set; }

        [DisplayName("Aktif mi?")]
        public bool IsActive { get; set; }

        public bool IsLdapLogin { get; set; }

        /// <summary>
        /// Not initialized, so null until set.
        /// </summary>
        public List<string> RoleNameList { get; set; }

        public string Roles { get; set; }


        public DateTime? LastLoginDate { get; set; }
        public string LastLoginIpInfo { get; set; }
        public string LastLoginBrowserInfo { get; set; }

    }
}
