/*
 * Input for creating a permission, with a required name and description and an active flag.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Ghost.Model.Membership
{
    public class PermissionCreateModel
    {
        /// <summary>
        /// MaxLength counts the string's characters; Required also rejects empty or whitespace-only
        /// text.
        /// </summary>
        [Required(ErrorMessage = "Permission ismi alanı zorunludur.")]
        [MaxLength(400, ErrorMessage = "Permission ismi alanı maksimum 50 karakter olmalıdır.")]
        [DisplayName("Permission İsmi")]
        public string Name { get; set; }

        [Required(ErrorMessage = "Permission açıklama alanı zorunludur.")]
        [DisplayName("Permission Açıklama")]
        public string Description { get; set; }

        [DisplayName("Aktif mi?")]
        public bool IsActive { get; set; }

    }
}
