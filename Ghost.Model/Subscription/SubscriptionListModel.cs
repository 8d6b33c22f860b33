/*
 * Subscription row with organization, license type and size, a nullable Quantity beside a
 * non-nullable UsedQuantity, an insert date and an optional update date.
 */
using Ghost.Core.Enums;
using System;

namespace Ghost.Model.Subscription
{
    public class SubscriptionListModel
    {
        public int Id { get; set; }

        public string Organization { get; set; }

        public int? Quantity { get; set; }

        public string Size { get; set; }

        public int UsedQuantity { get; set; }

        public DateTime InsertedDate { get; set; }

        public DateTime? UpdatedDate { get; set; }

        public LicenseType LicenseType { get; set; }

    }
}
