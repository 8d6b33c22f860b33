/*
 * Form model naming a machine and the robots selected for it.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Ghost.Model.Robotic
{
    public class RpaServiceUserCreateModel
    {
        [Required(ErrorMessage = "Makina adı alanı zorunludur.")]
        public string MachineName { get; set; }

        [DisplayName("Robotlar")]
        public int[] SelectedRobotIds { get; set; }

        /// <summary>
        /// Initialized to an empty dictionary, so a new instance never finds it null, whereas
        /// SelectedRobotIds starts null.
        /// </summary>
        [DisplayName("Robotlar")]
        public Dictionary<string, string> Robots { get; set; } = new Dictionary<string, string>();

        public bool IsActive { get; set; }
        
    }
}
