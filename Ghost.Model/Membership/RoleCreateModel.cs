/*
 * Input for creating a role: a validated name and an active flag.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Ghost.Model.Membership
{
    public class RoleCreateModel
    {
        /// <summary>
        /// The pattern must match the whole name and allows letters, including the listed Turkish
        /// ones, digits, spaces and / ? : % _ . -; "Admin-2" passes, "Admin!" fails.
        /// </summary>
        [Required(ErrorMessage = "Rol ismi alanı zorunludur.")]
        [MaxLength(50, ErrorMessage = "Rol ismi alanı maksimum 50 karakter olmalıdır.")]
        [DisplayName("Rol İsmi")]
        [RegularExpression(@"^[a-zA-Z0-9 /?:%_.ğüşöçıİĞÜŞÖÇ\-]*$", ErrorMessage="Geçersiz rol ismi.")]
        public string Name { get; set; }

        [DisplayName("Aktif mi?")]
        public bool IsActive { get; set; }

    }
}
