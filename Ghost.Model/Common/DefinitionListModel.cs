/*
 * List-row view of a definition holding its id, name, value and active flag.
 */
namespace Ghost.Model.Common;

public class DefinitionListModel
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string Value { get; set; }

    [DisplayName("Aktif mi?")]
    public bool IsActive { get; set; }
}
