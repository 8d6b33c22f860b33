/*
 * New-password form: both entries must pass the same strength pattern and match each other, and a
 * verification code is required.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Ghost.Model.Security
{
    [Serializable]
    public class ResetPasswordModel
    {
        public string UserName { get; set; }

        public string TenantName { get; set; }

        /// <summary>
        /// The lookaheads demand an A-Z capital, one listed symbol, a digit and an a-z letter
        /// within at least 8 characters. "Abcdef1!" passes, "abcdef1!" fails for lacking a capital,
        /// and Turkish capitals such as "Ş" do not count.
        /// </summary>
        [DataType(DataType.Password)]
        [DisplayName("Yeni Şifre")]
        [Required(ErrorMessage = "Şifre alanı zorunludur!")]
        [RegularExpression("^(?=.*[A-Z])(?=.*[!@#$&*<>,.?:;%_~`'+=^])(?=.*[0-9])(?=.*[a-z]).{8,}$", ErrorMessage = "Zayıf şifre! Şifreniz en az 8 karakterden oluşmalıdır ve en az bir büyük, bir küçük, bir özel karakter, bir rakam içermelidir.")]
        public string Password { get; set; }


        /// <summary>
        /// Compare finds Password by its property name, so renaming Password means this string must
        /// change too.
        /// </summary>
        [Compare("Password", ErrorMessage = "Girdiğiniz şifreler eşleşmiyor!")]
        [DataType(DataType.Password)]
        [DisplayName("Yeni Şifre Tekrar")]
        [Required(ErrorMessage = "Şifre alanı zorunludur!")]
        [RegularExpression("^(?=.*[A-Z])(?=.*[!@#$&*<>,.?:;%_~`'+=^])(?=.*[0-9])(?=.*[a-z]).{8,}$", ErrorMessage = "Zayıf şifre! Şifreniz en az 8 karakterden oluşmalıdır ve en az bir büyük, bir küçük, bir özel karakter, bir rakam içermelidir.")]
        public string ConfirmPassword { get; set; }

        [DisplayName("Doğrulama Kodu")]
        [Required(ErrorMessage = "Doğrulama kodu alanı boş geçilemez!")]
        public int? VerificationCode { get; set; }
    }
}
