/*
 * Carries the title, body and active flag entered when creating an announcement, with validation
 * rules and display labels on the fields.
 */
namespace Ghost.Model.Common;

public class AnnouncementCreateModel
{
    /// <summary>
    /// Required rejects a missing or empty title, and MaxLength caps it at 100 characters.
    /// </summary>
    [Required(ErrorMessage = "Duyuru başlığı alanı zorunludur.")]
    [MaxLength(100, ErrorMessage = "Duyuru başlığı alanı maksimum 100 karakter olmalıdır.")]
    [DisplayName("Duyuru Başlığı")]
    public string Title { get; set; }

    [Required(ErrorMessage = "Duyuru içeriği alanı zorunludur.")]
    [DisplayName("Duyuru İçeriği")]
    public string Content { get; set; }

    [DisplayName("Aktif mi?")] public bool IsActive { get; set; }
}
