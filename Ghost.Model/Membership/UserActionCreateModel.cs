/*
 * Input for recording one user action: who and where (user, IP, domain, NT user, machine, MAC
 * address) and what (scenario, method, activity title, description and type, and GhwName).
 */
using System.ComponentModel.DataAnnotations;

namespace Ghost.Model.Membership
{
    public class UserActionCreateModel
    {
        /// <summary>
        /// The three ids are plain ints and read 0 when not set.
        /// </summary>
        public int UserId { get; set; }

        public int ScenarioId { get; set; }

        public int MethodId { get; set; }

        /// <summary>
        /// MaxLength is checked only on validation and lets null pass, so each of these fields is
        /// optional.
        /// </summary>
        [MaxLength(16, ErrorMessage = "IpAdress alanı maksimum 16 karakter olmalıdır.")]
        public string IpAddress { get; set; }

        [MaxLength(50, ErrorMessage = "Domain alanı maksimum 50 karakter olmalıdır.")]
        public string Domain { get; set; }

        [MaxLength(100, ErrorMessage = "Kullanıcı ismi alanı maksimum 100 karakter olmalıdır.")]
        public string NtUser { get; set; }

        [MaxLength(100, ErrorMessage = "Makine ismi alanı maksimum 100 karakter olmalıdır.")]
        public string Machine { get; set; }

        [MaxLength(100, ErrorMessage = "Aktivite başlığı alanı maksimum 100 karakter olmalıdır.")]
        public string ActivityTitle { get; set; }

        /// <summary>
        /// ActivityDescription has no length limit here.
        /// </summary>
        public string ActivityDescription { get; set; }

        [MaxLength(255, ErrorMessage = "Ghw ismi alanı maksimum 50 karakter olmalıdır.")]
        public string GhwName { get; set; }

        [MaxLength(30, ErrorMessage = "MacAddress alanı maksimum 50 karakter olmalıdır.")]
        public string MacAddress { get; set; }

        [MaxLength(50, ErrorMessage = "Aktivite tipi alanı maksimum 50 karakter olmalıdır.")]
        public string ActivityType { get; set; }

    }
}
