/*
 * Validates a new tag's name and active flag, and links the tag to a parent through MainTagId.
 */
namespace Ghost.Model.Common.Tag
{
    public class TagCreateModel
    {
        [Required(ErrorMessage = "Tag ismi alanı zorunludur.")]
        [MaxLength(50, ErrorMessage = "Tag ismi alanı maksimum 70 karakter olmalıdır.")]
        [DisplayName("Tag İsmi")]
        public string Name { get; set; }
        [DisplayName("Aktif mi?")]
        public bool IsActive { get; set; }
        [DisplayName("Üst Etiket")]
        public int MainTagId { get; set; }
    }
}
