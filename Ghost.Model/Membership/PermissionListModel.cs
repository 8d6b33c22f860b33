/*
 * One permission as listed: id, name, description and active flag; Name has no display label,
 * unlike Description and IsActive.
 */
using System.ComponentModel;

namespace Ghost.Model.Membership
{
    public class PermissionListModel
    {
        public int Id { get; set; }
        public string Name { get; set; }

        [DisplayName("Permission Açıklama")]
        public string Description { get; set; }

        [DisplayName("Aktif mi?")]
        public bool IsActive { get; set; }

    }
}
