/*
 * API login request in which both fields are Required; DataType.Password only marks Password for
 * masked display and adds no check.
 */
using System.ComponentModel.DataAnnotations;

namespace Ghost.Model.Security
{
    public class ApiLoginModel
    {
        [Required(ErrorMessage = "Kullanıcı adı alanı boş geçilemez.")]
        public string UserName { get; set; }

        [Required(ErrorMessage = "Şifre alanı boş geçilemez."), DataType(DataType.Password)]
        public string Password { get; set; }
    }
}
