/*
 * Login form with required user, tenant and password fields, a redirect target and two captcha
 * flags.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Ghost.Model.Security
{
    public class LoginModel
    {
        [Required(ErrorMessage = "Kullanıcı adı alanı boş geçilemez.")]
        [DisplayName("Kullanıcı Adı")]
        public string UserName { get; set; }


        [Required(ErrorMessage = "Orgnizasyon adı alanı boş geçilemez.")]
        [DisplayName("Organizasyon Adı")]
        public string TenantName { get; set; }


        /// <summary>
        /// Required also rejects whitespace-only input, so a password made of spaces fails;
        /// DataType.Password only affects how the field is rendered.
        /// </summary>
        [Required(ErrorMessage = "Şifre alanı boş geçilemez."), DataType(DataType.Password)]
        [DisplayName("Şifre")]
        public string Password { get; set; }


        /// <example>/Roles/Create</example>
        public string RedirectUrl { get; set; }

        public bool CaptchaRequired { get; set; }

        public bool CaptchaFlag { get; set; }
    }
}
