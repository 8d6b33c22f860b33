using Ghost.Core.Attributes;
using Ghost.Core.Types;
using Ghost.Model.Common;
using System.Collections.Generic;

namespace Ghost.Service.Common
{
    public interface IDefinitionService
    {
        Result Create(DefinitionCreateModel model);
        /// <summary>
        /// A robotId of 0 means the caller is not a robot.
        /// </summary>
        Result Update(DefinitionUpdateModel model, int robotId = 0);
        [AuditLog]
        Result Delete(int id);
        /// <summary>
        /// pageNumber is not used; every definition the user may see is returned.
        /// </summary>
        Result<IEnumerable<DefinitionListModel>> GetDefinitions(int pageNumber);
        Result<PageableModel<DefinitionListModel>> GetDefinitionsWithPagination(int pageNumber, int pageSize, string searchText);
        Result<DefinitionUpdateModel> GetDefinition(int id);
        Result<DefinitionClientModel> GetDefinitionByName(string name, int robotId);
        Result<DefinitionOwnerModel> GetOwnerList(int id);
        /// <summary>
        /// The description is not used.
        /// </summary>
        [AuditLog]
        Result UpdateOwners(int id, int[] selectedIds, string description);
    }
}
