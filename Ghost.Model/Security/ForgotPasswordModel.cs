/*
 * Password-recovery form that needs an organization name and a well-formed e-mail address, plus
 * two captcha flags.
 */
using System.ComponentModel;

namespace Ghost.Model.Security
{
    public class ForgotPasswordModel
    {
        [DisplayName("Organizasyon Adı")]
        [System.ComponentModel.DataAnnotations.Required(ErrorMessage = "Organizasyon adı alanı boş geçilemez!")]
        public string TenantName { get; set; }

        /// <summary>
        /// Required is needed next to EmailAddress because EmailAddress accepts null; a value such
        /// as "abc" fails the format check.
        /// </summary>
        [DisplayName("E-mail Adresi")]
        [System.ComponentModel.DataAnnotations.Required(ErrorMessage = "E-mail adresi alanı boş geçilemez!")]
        [System.ComponentModel.DataAnnotations.EmailAddress(ErrorMessage = "Girdiğiniz e-mail adresi geçersiz!")]
        public string EmailAddress { get; set; }

        public bool CaptchaRequired { get; set; }

        public bool CaptchaFlag { get; set; }
    }
}
