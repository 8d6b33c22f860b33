/*
 * Registers an organization with a name of at most 30 characters, a required email, a strong
 * password entered twice, and a registration code.
 */
namespace Ghost.Model.Common.Organization
{
    public class OrganizationCreateModel
    {
        [Required(ErrorMessage = "Organizasyon ismi zorunludur!")]
        [DisplayName("Organizasyon Adı")]
        [MaxLength(30, ErrorMessage = "Organizasyon ismi maksimum 30 karakter olmalıdır!")]
        public string Name { get; set; }

        [EmailAddress(ErrorMessage = "Girdiğiniz e-mail adresi geçersiz!")]
        [Required(ErrorMessage = "E-mail adresi zorunludur!")]
        public string Email { get; set; }

        [DataType(DataType.Password)]
        [DisplayName("Şifre")]
        [Required(ErrorMessage = "Şifre alanı zorunludur!")]
        [RegularExpression(@"^(?=.*[A-Z])(?=.*[!@#$&*<>,.?:;%_~`'+=^])(?=.*[0-9])(?=.*[a-z]).{8,}$",
            ErrorMessage = "Zayıf şifre! Şifreniz en az 8 karakterden oluşmalıdır ve en az bir büyük, bir küçük, bir özel karakter, bir rakam içermelidir.")]
        public string Password { get; set; }

        /// <summary>
        /// Compare requires this value to equal Password. The same strength pattern also runs here,
        /// so both a mismatch and a weak value can be reported.
        /// </summary>
        [Compare("Password", ErrorMessage = "Girdiğiniz şifreler eşleşmiyor!")]
        [DataType(DataType.Password)]
        [DisplayName("Şifre Tekrar")]
        [Required(ErrorMessage = "Şifre alanı zorunludur!")]
        [RegularExpression(@"^(?=.*[A-Z])(?=.*[!@#$&*<>,.?:;%_~`'+=^])(?=.*[0-9])(?=.*[a-z]).{8,}$",
            ErrorMessage = "Zayıf şifre! Şifreniz en az 8 karakterden oluşmalıdır ve en az bir büyük, bir küçük, bir özel karakter, bir rakam içermelidir.")]
        public string ConfirmPassword { get; set; }

        public Guid RegistrationCode { get; set; }
    }
}
