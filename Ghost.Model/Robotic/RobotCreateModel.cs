/*
 * Robot form model whose checks all come from attributes: Name, Machine and RobotType are
 * required, several text fields must start with a letter, WorkingThreshold is a nullable minute
 * count limited to 0 or more, and Description is capped at 200 characters. The three dates are
 * nullable, so a robot can be saved without them. Tags are carried twice, as display models and as
 * bare ids.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Ghost.Core.Enums;

namespace Ghost.Model.Robotic
{
    /// <summary>
    /// Robot form model. Its DataAnnotations attributes are written with fully qualified names.
    /// </summary>
    public class RobotCreateModel
    {
        /// <summary>
        /// Required rejects null, empty or whitespace-only input, which the pattern alone would let
        /// through; after that, "Robot1" passes while "1Robot" and " Robot" fail.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required(ErrorMessage = "Robot ismi alanı zorunludur.")]
        [DisplayName("Robot İsmi")]
        [System.ComponentModel.DataAnnotations.RegularExpression("^[şŞüÜçÇöÖıİa-zA-Z].*", ErrorMessage = "Robot ismi özel karakter ile başlayamaz!")]
        public string Name { get; set; }


        /// <example>2018-01-01T00:59:00</example>
        [DisplayName("Robot Aktivasyon Tarihi")]
        public DateTime? ActivationDate { get; set; }


        /// <example>PC-1</example>
        [System.ComponentModel.DataAnnotations.Required(ErrorMessage = "Makine alanı zorunludur.")]
        [DisplayName("Makine")]
        public string Machine { get; set; }


        /// <example>2018-05-01T00:50:00</example>
        [DisplayName("Sıradaki Çalışma Zamanı")]
        public DateTime? NextRunTime { get; set; }


        /// <example>2019-07-10T01:28:00</example>
        [DisplayName("Son Çalışma Zamanı")]
        public DateTime? LastRunTime { get; set; }

        /// <summary>
        /// Only the first character is checked, so any separator or address format after that
        /// letter passes, and an empty field is allowed.
        /// </summary>
        [System.ComponentModel.DataAnnotations.RegularExpression("^[şŞüÜçÇöÖıİa-zA-Z].*", ErrorMessage = "Bilgi maili alanı özel karakter ile başlayamaz!")]
        [DisplayName("Bilgi Maili Gönderilecek Kişiler")]
        public string InfoMailSendTo { get; set; }


        [System.ComponentModel.DataAnnotations.RegularExpression("^[şŞüÜçÇöÖıİa-zA-Z].*", ErrorMessage = "Hata maili alanı özel karakter ile başlayamaz!")]
        [DisplayName("Hata Maili Gönderilecek Kişiler")]
        public string ErrorMailSendTo { get; set; }


        /// <example>10</example>
        [DisplayName("Çalışma Eşik Değeri (dakika)")]
        [System.ComponentModel.DataAnnotations.Range(0, int.MaxValue, ErrorMessage = "Girilen değer geçersiz.")]
        public int? WorkingThreshold { get; set; }

        /// <summary>
        /// MaxLength rejects 201 characters even when the pattern passes, and because the pattern
        /// has no multiline option, a line break makes the whole-value match fail.
        /// </summary>
        [System.ComponentModel.DataAnnotations.MaxLength(200, ErrorMessage = "Açıklama alanı maksimum 200 karakter olmalıdır.")]
        [DisplayName("Açıklama")]
        [System.ComponentModel.DataAnnotations.RegularExpression("^[şŞüÜçÇöÖıİa-zA-Z].*", ErrorMessage = "Açıklama alanı özel karakter ile başlayamaz!")]
        public string Description { get; set; }

        /// <example>true</example>
        [DisplayName("Aktif mi?")]
        public bool IsActive { get; set; }

        public string MacAddress { get; set; }

        [DisplayName("Robot Tipi"), System.ComponentModel.DataAnnotations.Required(ErrorMessage = "Robot tipi alanı zorunludur.")]
        public RobotType RobotType { get; set; }

        public string Domain { get; set; }

        public string NtUser { get; set; }

        /// <summary>
        /// DataType.Password only hints that the field is shown as a masked input; it adds no
        /// validation.
        /// </summary>
        [System.ComponentModel.DataAnnotations.DataType(System.ComponentModel.DataAnnotations.DataType.Password)]
        public string NtPassword { get; set; }

        public List<Common.Tag.TagListModel> TagListModel { get; set; }

        public List<int> TagIds { get; set; }

        [DisplayName("Robot Ürün Anahtarı")]
        public string LicenseKey { get; set; }
    }
}
