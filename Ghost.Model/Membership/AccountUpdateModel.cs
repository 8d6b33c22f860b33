/*
 * Holds edits to an account's name and mail-notification settings.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Ghost.Model.Membership
{
    public class AccountUpdateModel
    {
        public int Id { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public bool SendNotificationsByMail { get; set; }

        /// <summary>
        /// Required rejects only a null array here; an empty array still passes validation.
        /// </summary>
        [DisplayName("NotificationCategory")]
        [Required(ErrorMessage = "NotificationCategory alanı zorunludur!")]
        public int[] SelectedNotificationCategoryIds { get; set; }

        /// <summary>
        /// Starts as an empty dictionary and carries no Required rule.
        /// </summary>
        [DisplayName("NotificationCategory")]
        public Dictionary<string, string> NotificationCategories { get; set; } = new Dictionary<string, string>();
    }
}
