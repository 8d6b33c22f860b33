/*
 * Defines a stored report: its name, query text, database type, the page that uses it, and the
 * parameter names it needs. Every field except IsActive carries Required.
 */
using Ghost.Core.Enums;

namespace Ghost.Model.Common
{
    public class ReportCreateModel
    {
        [Required(ErrorMessage = "Rapor adı alanı zorunludur.")]
        [DisplayName("Adı")]
        public string Name { get; set; }
        [Required(ErrorMessage = "Rapor sorgusu alanı zorunludur.")]
        [DisplayName("Sorgu")]
        public string Query { get; set; }
        [Required(ErrorMessage = "Rapor veri tabanı tipi alanı zorunludur.")]
        [DisplayName("Veritabanı Tipi")]
        public DatabaseType DbType { get; set; }
        [Required(ErrorMessage = "Rapor path tipi alanı zorunludur.")]
        [DisplayName("Kullanılacak Sayfa")]
        public PathType Path { get; set; }
        /// <summary>
        /// The display hint shows the expected form: parameter names joined by commas, such as
        /// SelectedTags,ScenarioId.
        /// </summary>
        [Required(ErrorMessage = "Rapor için gerekli parametreler alanı zorunludur.")]
        [DisplayName("Gerekli Parametreler (Ör: SelectedTags,ScenarioId...)")]
        public string RequiredProperties { get; set; }
        [DisplayName("Aktif mi?")]
        public bool IsActive { get; set; }
    }
}
