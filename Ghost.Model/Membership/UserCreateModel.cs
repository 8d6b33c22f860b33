/*
 * Form model for creating a user, also inherited by UserUpdateModel. Names, email and roles are
 * checked by data annotations; the Selected*Ids arrays carry the chosen ids, while the matching
 * dictionaries start empty and carry key-value pairs alongside them. A new instance is active and
 * set to send an invitation. Schema and UrlAuthority carry no annotations.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Ghost.Model.Membership
{
    public class UserCreateModel
    {
        /// <summary>
        /// The pattern checks only the first character, an ASCII or listed Turkish letter, and lets
        /// anything but a line break follow: "Ali" passes, "_ali" fails.
        /// </summary>
        [Required(ErrorMessage = "Kullanıcının adı alanı zorunludur.")]
        [DisplayName("Adı")]
        [RegularExpression(@"^[şŞüÜçÇöÖıİa-zA-Z].*", ErrorMessage = "Kullanıcının adı alanı özel karakter ile başlayamaz!")]
        public string FirstName { get; set; }

        [Required(ErrorMessage = "Kullanıcının soyadı alanı zorunludur.")]
        [DisplayName("Soyadı")]
        [RegularExpression(@"^[şŞüÜçÇöÖıİa-zA-Z].*", ErrorMessage = "Kullanıcının soyadı alanı özel karakter ile başlayamaz!")]
        public string LastName { get; set; }

        [Required(ErrorMessage = "Kullanıcı adı alanı zorunludur.")]
        [DisplayName("Kullanıcı Adı")]
        [RegularExpression(@"^[şŞüÜçÇöÖıİa-zA-Z].*", ErrorMessage = "Kullanıcı adı alanı özel karakter ile başlayamaz!")]
        public string UserName { get; set; }

        public string IntegrationUserName { get; set; }

        [Required(ErrorMessage = "Email alanı zorunludur.")]
        [DisplayName("Email")]
        [RegularExpression(@"^[şŞüÜçÇöÖıİa-zA-Z].*", ErrorMessage = "Email alanı özel karakter ile başlayamaz!")]
        public string EmailAddress { get; set; }

        /// <summary>
        /// Carries no Required or pattern rule, so an empty password passes validation here.
        /// </summary>
        [DataType(DataType.Password)]
        [DisplayName("Şifre")]
        public string Password { get; set; }

        [DisplayName("Aktif mi?")]
        public bool IsActive { get; set; } = true;

        [DisplayName("Ldap ile mi Giriş Yapacak?")]
        public bool IsLdapLogin { get; set; }
        
        /// <summary>
        /// The last-login fields carry no annotations and stay null until set.
        /// </summary>
        public DateTime? LastLoginDate { get; set; }
        public string LastLoginIpInfo { get; set; }
        public string LastLoginBrowserInfo { get; set; }


        /// <summary>
        /// Nullable, so an unset threshold can be told apart from zero.
        /// </summary>
        [DisplayName("Studio Run Eşik Değeri")]
        public int? StudioRunThreshold { get; set; }

        [DisplayName("Studio Hareketleri Alarm Durumu")]
        public bool GenerateThresholdAlarm { get; set; }

        [DisplayName("Bilgi Maillerini Alacak Mı?")]
        public bool SendAlarmMail { get; set; }

        /// <summary>
        /// Required rejects only a null array; an empty one passes.
        /// </summary>
        [DisplayName("Roller")]
        [Required(ErrorMessage = "Rol alanı zorunludur!")]
        public int[] SelectedRoleIds { get; set; }

        [DisplayName("Senaryolar")]
        public int[] SelectedScenarioIds { get; set; }

        [DisplayName("Etiketler")]
        public int[] SelectedTagIds { get; set; }

        [DisplayName("Robotlar")]
        public int[] SelectedRobotIds { get; set; }

        [DisplayName("Roller")]
        public Dictionary<string, string> Roles { get; set; } = new Dictionary<string, string>();

        [DisplayName("Senaryolar")]
        public Dictionary<string, string> Scenarios { get; set; } = new Dictionary<string, string>();

        [DisplayName("Etiketler")]
        public Dictionary<string, string> Tags { get; set; } = new Dictionary<string, string>();

        [DisplayName("Robotlar")]
        public Dictionary<string, string> Robots { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// Defaults to true, as IsActive does; the other flags default to false.
        /// </summary>
        public bool SendInvitation { get; set; } = true;


        public string Schema { get; set; }
        public string UrlAuthority { get; set; }
    }
}
