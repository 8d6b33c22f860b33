namespace Ghost.Model.Robotic
{
    /// <summary>
    /// Credentials that failed LDAP, stamped with the time they were checked.
    /// </summary>
    public class UserLdapAuthentication
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public DateTime Date { get; set; }
    }
}
