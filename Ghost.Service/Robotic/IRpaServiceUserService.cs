/*
 * Declares create, read, update and delete for RPA service users, plus a full list and a paged
 * list that takes a search text. Create and Update use separate models, and Get returns the update
 * model. No member carries AuditLog.
 */
using Ghost.Core.Types;
using Ghost.Model.Robotic;
using Ghost.Model.Common;
using System.Collections.Generic;

namespace Ghost.Service.Robotic
{
    public interface IRpaServiceUserService
    {
        Result<List<RpaServiceUserListModel>> GetAll();
        Result<PageableModel<RpaServiceUserListModel>> GetAllWithPagination(int pageNumber, int pageSize, string searchText);
        Result Create(RpaServiceUserCreateModel model);
        Result Update(RpaServiceUserUpdateModel model);
        Result<RpaServiceUserUpdateModel> Get(int id);
        Result Delete(int id);
    }
}
