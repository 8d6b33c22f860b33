/*
 * Input for creating a scenario: required name and description, optional content, and flags for a
 * local scenario and for overriding.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Ghost.Model.Robotic
{
    public class ScenarioCreateModel
    {
        /// <summary>
        /// Required rejects null, empty and whitespace-only text, for Name and Description alike.
        /// </summary>
        [Required(ErrorMessage = "Senaryo ismi alanı zorunludur.")]
        [DisplayName("Senaryo İsmi")]
        public string Name { get; set; }
        [Required(ErrorMessage = "Açıklama alanı zorunludur.")]
        [DisplayName("Açıklama")]
        public string Description { get; set; }
        [DisplayName("Senaryo İçeriği")]
        public string Content { get; set; }
        [DisplayName("Lokal senaryo mu?")]
        public bool IsLocalScenario { get; set; }
        [DisplayName("Üzerine yazsın mı?")]
        public bool Override { get; set; }
    }
}
