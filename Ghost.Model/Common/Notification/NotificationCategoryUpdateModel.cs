/*
 * Keeps every create field and rule, and adds the id of the category being edited.
 */
namespace Ghost.Model.Common.Notification
{
    public class NotificationCategoryUpdateModel : NotificationCategoryCreateModel
    {
        public int Id { get; set; }
    }
}
