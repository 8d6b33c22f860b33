/*
 * Validates the name, description and active flag for a new notification category.
 */
namespace Ghost.Model.Common.Notification
{
    public class NotificationCategoryCreateModel
    {
        [Required(ErrorMessage = "Notification Kategori ismi alanı zorunludur.")]
        [MaxLength(50, ErrorMessage = "Notification Kategori ismi alanı maksimum 50 karakter olmalıdır.")]
        [DisplayName("Notification Kategori İsmi")]
        [RegularExpression(@"^[a-zA-Z0-9 /?:%_.ğüşöçıİĞÜŞÖÇ\-]*$", ErrorMessage = "Geçersiz Notification Kategori ismi.")]
        public string Name { get; set; }
        [Required(ErrorMessage = "Notification kategori açıklama alanı zorunludur.")]
        [DisplayName("Notification Kategori Açıklama")]
        public string Description { get; set; }
        [DisplayName("Aktif mi?")]
        public bool IsActive { get; set; }
    }
}
