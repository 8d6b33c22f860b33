/*
 * Pairs the full definition list with the definitions related to a tag.
 */
namespace Ghost.Model.Common.Tag;

public class TagDefinitionModel
{
    public List<DefinitionListModel> Definitions { get; set; }
    public List<DefinitionListModel> RelatedDefinitions { get; set; }
}
