/*
 * Extends MethodCreateModel with an Id and an active flag, inheriting all of its validation
 * attributes.
 */
using System.ComponentModel;

namespace Ghost.Model.Robotic
{
    public class MethodUpdateModel: MethodCreateModel
    {
        public int Id { get; set; }

        [DisplayName("Aktif mi?")]
        public bool IsActive { get; set; }
    }
}
