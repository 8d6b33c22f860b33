using Ghost.Entity.Base;
using System;

namespace Ghost.Entity.Common
{
    /// <summary>
    /// A row of Organizations in the organization database, written with plain ADO; it is not part
    /// of GhostContext.
    /// </summary>
    public class Organization : BaseEntity
    {
        public string Name { get; set; }

        public string Username { get; set; }

        public string Email { get; set; }

        public string Password { get; set; }

        public bool EmailVerified { get; set; }

        public Guid RegistrationCode { get; set; }
    }
}
