/*
 * Collects an activation code and an email address for organization recovery, along with two
 * captcha flags.
 */
using DataType = System.ComponentModel.DataAnnotations.DataType;

namespace Ghost.Model.Common.Organization
{
    public class ForgotOrganizationModel
    {
        /// <summary>
        /// A bare Required uses the framework's default error message, unlike the custom messages
        /// on EmailAddress.
        /// </summary>
        [Required]
        [DisplayName("Aktivasyon Kodu")]
        public string RegistrationCode { get; set; }

        [Required(ErrorMessage = "E-mail adresi alanı boş geçilemez!")]
        [EmailAddress(ErrorMessage = "Girdiğiniz e-mail adresi geçersiz!")]
        [DisplayName("E-mail Adresi")]
        public string EmailAddress { get; set; }

        public bool CaptchaRequired { get; set; }
        public bool CaptchaFlag { get; set; }
    }
}
