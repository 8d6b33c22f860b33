/*
 * Form model for a method; Name is required, and each of the three text fields must start with a
 * Latin or listed Turkish letter.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Ghost.Model.Robotic
{
    public class MethodCreateModel
    {
        /// <summary>
        /// The pattern must match the whole value, so "Oku" and "Şube" pass while "_oku" fails.
        /// </summary>
        [Required(ErrorMessage = "Metot ismi alanı zorunludur.")]
        [DisplayName("Metot İsmi")]
        [RegularExpression("^[şŞüÜçÇöÖıİa-zA-Z].*", ErrorMessage = "Metot ismi alanı özel karakter ile başlayamaz!")]
        public string Name { get; set; }

        /// <summary>
        /// Content has no Required, so null or empty passes the pattern check, while "1x" fails
        /// because it starts with a digit.
        /// </summary>
        [DisplayName("Metot İçeriği")]
        [RegularExpression("^[şŞüÜçÇöÖıİa-zA-Z].*", ErrorMessage = "Metot İçeriği alanı özel karakter ile başlayamaz!")]
        public string Content { get; set; }

        [DisplayName("Metot Açıklaması")]
        [RegularExpression("^[şŞüÜçÇöÖıİa-zA-Z].*", ErrorMessage = "Metot Açıklaması alanı özel karakter ile başlayamaz!")]
        public string Description { get; set; }

        [DisplayName("Yeni Metot mu?")]
        public bool IsNewMethod { get; set; }
    }
}
