/*
 * Reuses every create-model field and validation rule, and adds the id of the announcement being
 * edited.
 */
namespace Ghost.Model.Common;

public class AnnouncementUpdateModel : AnnouncementCreateModel
{
    public int Id { get; set; }
}
