/*
 * Carries the fields needed to create a license; unlike License, attributes arrive as a
 * string-to-string dictionary and there are no status flags or insertion date.
 */
using Ghost.Core.Enums;
using System;
using System.Collections.Generic;

namespace Ghost.Model.Licensing
{
    public class LicenseCreateModel
    {
        public string ComputerId { get; set; }

        public string NtUser { get; set; }

        public string PrivateKey { get; set; }

        public string PublickKey { get; set; }

        public Guid LicenseId { get; set; }

        public string LicenseKey { get; set; }

        public LicenseType LicenseType { get; set; }

        public string Product { get; set; }

        public DateTime? ExpiredDate { get; set; }

        /// <summary>
        /// Starts as an empty dictionary, so entries can be added without a null check.
        /// </summary>
        public Dictionary<string, string> Attributes { get; set; } = new Dictionary<string, string>();
    }
}
