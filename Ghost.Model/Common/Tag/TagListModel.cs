/*
 * List-row view of a tag, where MainTag nests the parent tag as another TagListModel.
 */
namespace Ghost.Model.Common.Tag;

public class TagListModel
{
    public int Id { get; set; }
    public string Name { get; set; }
    [DisplayName("Aktif mi?")]
    public bool IsActive { get; set; }
    public TagListModel MainTag { get; set; }
}
