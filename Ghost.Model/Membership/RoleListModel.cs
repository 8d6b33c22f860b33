/*
 * One role as listed: id, name and active flag.
 */
using System.ComponentModel;

namespace Ghost.Model.Membership
{
    public class RoleListModel
    {
        public int Id { get; set; }

        public string Name { get; set; }

        [DisplayName("Aktif mi?")]
        public bool IsActive { get; set; }

    }
}
