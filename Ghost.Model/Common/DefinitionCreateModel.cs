/*
 * Validates a new definition's name and value and turns encryption on by default. It carries both
 * the tag options to choose from and the chosen tag ids.
 */
using Ghost.Model.Common.Tag;

namespace Ghost.Model.Common;

public class DefinitionCreateModel
{
    [Required(ErrorMessage = "Tanım ismi alanı zorunludur.")]
    [MaxLength(255, ErrorMessage = "Tanım ismi alanı maksimum 255 karakter olmalıdır.")]
    [DisplayName("Tanım İsmi")]
    [RegularExpression(@"[a-zA-Z0-9_]+$", ErrorMessage = "Geçersiz tanım ismi. (Lütfen Türkçe karakter ve özel karakter kullanmayınız.)")]
    public string Name { get; set; }

    [Required(ErrorMessage = "Tanım değer alanı zorunludur.")]
    [DisplayName("Tanım Değeri")]
    public string Value { get; set; }

    [DisplayName("Aktif mi?")]
    public bool IsActive { get; set; }

    [DisplayName("Şifrelensin mi?")]
    public bool IsEncrypted { get; set; } = true;

    public List<TagListModel> TagListModel { get; set; }
    public List<int> TagIds { get; set; }
}
