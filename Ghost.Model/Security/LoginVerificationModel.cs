/*
 * Serializable login fields and e-mail placed beside a numeric code.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Ghost.Model.Security
{
    [Serializable]
    public class LoginVerificationModel
    {
        public string UserName { get; set; }

        [DataType(DataType.Password)]
        public string Password { get; set; }

        public string TenantName { get; set; }

        /// <summary>
        /// Code is an int?, so an empty box binds to null and Required can reject it; a plain int
        /// would default to 0 and always pass.
        /// </summary>
        [DisplayName("Doğrulama Kodu")]
        [Required(ErrorMessage = "Doğrulama kodu alanı boş geçilemez!")]
        public int? Code { get; set; }

        public string EmailAddress { get; set; }
    }
}
