/*
 * Input for setting a new password, checked by data annotations before use.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Ghost.Model.Membership.User
{
    public class NewPasswordModel
    {
        public int UserId { get; set; }
        public string OrganizationName { get; set; }

        /// <summary>
        /// EmailAddress lets null through, so Required is what rejects a missing address.
        /// </summary>
        [EmailAddress(ErrorMessage = "Girdiğiniz e-mail adresi geçersiz!")]
        [Required(ErrorMessage = "E-mail adresi zorunludur!")]
        public string Email { get; set; }

        /// <summary>
        /// The lookaheads demand an uppercase letter, a listed special character, a digit and a
        /// lowercase letter over at least eight characters: "Abcdef1!" passes, "abcdef1!" fails.
        /// </summary>
        [DataType(DataType.Password)]
        [DisplayName("Şifre")]
        [Required(ErrorMessage = "Şifre alanı zorunludur!")]
        [RegularExpression("^(?=.*[A-Z])(?=.*[!@#$&*<>,.?:;%_~`'+=^])(?=.*[0-9])(?=.*[a-z]).{8,}$", ErrorMessage = "Zayıf şifre! Şifreniz en az 8 karakterden oluşmalıdır ve en az bir büyük, bir küçük, bir özel karakter, bir rakam içermelidir.")]
        public string Password { get; set; }

        /// <summary>
        /// Compare fails unless this equals Password exactly.
        /// </summary>
        [Compare("Password", ErrorMessage = "Girdiğiniz şifreler eşleşmiyor!")]
        [DataType(DataType.Password)]
        [DisplayName("Şifre Tekrar")]
        [Required(ErrorMessage = "Şifre alanı zorunludur!")]
        [RegularExpression("^(?=.*[A-Z])(?=.*[!@#$&*<>,.?:;%_~`'+=^])(?=.*[0-9])(?=.*[a-z]).{8,}$", ErrorMessage = "Zayıf şifre! Şifreniz en az 8 karakterden oluşmalıdır ve en az bir büyük, bir küçük, bir özel karakter, bir rakam içermelidir.")]
        public string RepeatPassword { get; set; }
    }
}
