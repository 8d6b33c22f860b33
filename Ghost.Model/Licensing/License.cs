/*
 * License record binding a computer, organization and NT user to a key pair, license key, type,
 * product, optional expiry and one attribute string, with active, deleted and update flags and an
 * insertion time.
 */
using Ghost.Core.Enums;
using System;

namespace Ghost.Model.Licensing
{
    public class License
    {
        /// <summary>
        /// New instances start active and not deleted; the other flags default to false.
        /// </summary>
        public License()
        {
            IsActive = true;
            IsDeleted = false;
        }
        public string ComputerId { get; set; }

        public string Organization { get; set; }

        public string NtUser { get; set; }

        public string PrivateKey { get; set; }

        public string PublickKey { get; set; }

        public Guid LicenseId { get; set; }

        public string LicenseKey { get; set; }

        public LicenseType LicenseType { get; set; }

        public string Product { get; set; }

        public DateTime? ExpiredDate { get; set; }

        public string Attributes { get; set; }

        public bool IsActive { get; set; }

        public bool IsDeleted { get; set; }

        public bool HasUpdate { get; set; }

        public DateTime InsertedDate { get; set; }
    }
}
