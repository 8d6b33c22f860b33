/*
 * Minimal definition payload holding an id, a value and an encrypted flag, with no name or tags.
 */
namespace Ghost.Model.Common;

public class DefinitionClientModel
{
    public int Id { get; set; }
    public string Value { get; set; }
    public bool IsEncrypted { get; set; }
}
