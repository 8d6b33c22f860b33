/*
 * List-row view of a notification category holding its id, name, description and active flag.
 */
namespace Ghost.Model.Common.Notification
{
    public class NotificationCategoryListModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        [DisplayName("Aktif mi?")]
        public bool IsActive { get; set; }
    }
}
