/*
 * Inherits every definition create field and rule, and adds the id of the record being edited.
 */
namespace Ghost.Model.Common;

public class DefinitionUpdateModel : DefinitionCreateModel
{
    public int Id { get; set; }
}
