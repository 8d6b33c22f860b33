/*
 * List-row view of an announcement that adds its id and insert date.
 */
namespace Ghost.Model.Common;

public class AnnouncementListModel
{
    public int Id { get; set; }
    public string Title { get; set; }
    public string Content { get; set; }

    [DisplayName("Aktif mi?")]
    public bool IsActive { get; set; }
    public DateTime InsertDate { get; set; }
}
