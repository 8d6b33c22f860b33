/*
 * Reads and writes permission records for roles through Entity Framework queryables, using Include
 * to load the many-to-many link between roles and permissions. It can list every non-deleted
 * permission with a flag for one role, list the permission names that a set of roles grants, or
 * add permissions from a list of create models. Additions are staged in the permission repository
 * and saved by a single unit-of-work commit. Each public method catches any exception, logs it,
 * and returns a Result with Success false and the exception text as Message; on success, Message
 * is built from localized resource strings.
 */
using Ghost.Core;
using Ghost.Core.Data;
using Ghost.Core.Helpers;
using Ghost.Core.Logging;
using Ghost.Core.Types;
using Ghost.Entity.Membership;
using Ghost.Model.Membership;
using Ghost.Repository.Membership;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Ghost.Service.Membership
{
    public class PermissionService : IPermissionService
    {
        private readonly IPermissionRepository _permissionRepository;
        private readonly IRoleRepository _roleRepository;
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogManager _logManager;
        private readonly IWorkContext _workContext;

        /// <summary>
        /// The five dependencies are stored as given, with no null checks, so a missing one fails
        /// only when a method first uses it.
        /// </summary>
        public PermissionService(
            IPermissionRepository permissionRepository, IRoleRepository roleRepository,
            IUnitOfWork unitOfWork, ILogManager logManager, IWorkContext workContext)
        {
            _permissionRepository = permissionRepository;
            _unitOfWork = unitOfWork;
            _logManager = logManager;
            _workContext = workContext;
            _roleRepository = roleRepository;
        }

        #region IPermissionService member
        public Result<IEnumerable<PermissionListByOwnershipOfRoleIdModel>> GetPermissionsWithOwnershipOfGivenRoleId(int roleId)
        {
            var result = new Result<IEnumerable<PermissionListByOwnershipOfRoleIdModel>>();
            try
            {
                // Soft-deleted permissions are excluded, and Include loads each permission's Roles
                // so ownership can be tested in the projection below.
                var list = _permissionRepository.GetQueryable().Include(p => p.Roles).Where(p => p.IsDeleted.Equals(false));

                // HasGivenRoleId is true when any linked role has the requested id, and ToList
                // runs the query before grouping in memory.
                var permissions = list.Select(permission => new PermissionListByOwnershipOfRoleIdModel()
                {
                    Id = permission.Id,
                    Name = permission.Name,
                    Description = permission.Description,
                    IsActive = permission.IsActive,
                    HasGivenRoleId = permission.Roles.Any(p => p.Id.Equals(roleId)),
                }).ToList();

                // Only the first row for each name is kept, so if two non-deleted rows share the
                // name "Users.Index" and only the second belongs to roleId, the HasGivenRoleId
                // reported for that name depends on which row the query returned first.
                result.Data = permissions.GroupBy(p => p.Name).Select(p => p.First()).ToList();

                result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("GetSuccessAll"), CultureHelper.GetCurrentCultureResourceValueByName("Permission"));
                result.Success = true;
            }
            catch (Exception ex)
            {
                // On failure, Data keeps its default value and the caller gets only the exception
                // message.
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Permissionlar bulunurken bir hata alındı.", ex);
            }
            return result;
        }

        public Result<IEnumerable<PermissionListModel>> GetPermissionsByGivenRoleIds(int[] roleIds)
        {
            var result = new Result<IEnumerable<PermissionListModel>>();
            try
            {
                // roleIds must not be null; an empty array matches no roles, and the query yields
                // one permission collection per matching non-deleted role.
                var list = _roleRepository.GetQueryable().Include(p => p.Permissions).Where(p => p.IsDeleted.Equals(false) && roleIds.Contains(p.Id)).Select(p => p.Permissions).ToList();

                result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("GetSuccessAll"), CultureHelper.GetCurrentCultureResourceValueByName("Permission"));
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Permissionlar bulunurken bir hata alındı.", ex);
            }
            return result;
        }

        public Result InsertOrUpdateAll(IEnumerable<PermissionCreateModel> controllerInfos)
        {
            var result = new Result();
            try
            {
                foreach (var controllerInfo in controllerInfos)
                {
                    // The lookup matches only active permissions by exact name, so a name that
                    // exists only as an inactive row is added again as a new permission.
                    var permission = _permissionRepository.GetQueryable().FirstOrDefault(p => p.Name.Equals(controllerInfo.Name) && p.IsActive);
                    if (permission == null)
                    {
                        permission = new Permission()
                        {
                            Name = controllerInfo.Name,
                            Description = controllerInfo.Description
                        };
                        // IsActive is copied from the model, so a permission added as inactive is
                        // not matched by the active-only lookup on a later call.
                        permission.IsActive = controllerInfo.IsActive;

                        _permissionRepository.Add(permission);
                    }
                }
                // All staged additions are saved together after the loop, so a failure here adds
                // none of them and the result reports the error.
                _unitOfWork.Commit();

                result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("CreateSuccess"),
                    CultureHelper.GetCurrentCultureResourceValueByName("Permission"));
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Permission eklenirken bir hata alındı.", ex);
            }
            return result;
        }

        public Result<string[]> GetPermissionNameListByRoleIds(int[] roleIds)
        {
            var result = new Result<string[]>();
            try
            {
                // Deleted roles and deleted or inactive permissions grant nothing.
                var list = _roleRepository.GetQueryable().Include(p => p.Permissions).Where(p => p.IsDeleted.Equals(false) && roleIds.Contains(p.Id)).Select(p => p.Permissions).ToList();

                var permissionNames = new List<string>();

                // Names are flattened across roles, so a permission shared by two of the given
                // roles appears twice in the result.
                foreach (var permissions in list)
                {
                    permissionNames.AddRange(permissions.Where(permission => !permission.IsDeleted && permission.IsActive).Select(permission => permission.Name));
                }

                // When no role matches, Data is an empty array rather than null.
                result.Data = permissionNames.ToArray();

                result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("CreateSuccess"), CultureHelper.GetCurrentCultureResourceValueByName("Permission"));
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Permission adları isimlere göre getirilirken bir hata alındı.", ex);
            }
            return result;
        }
        #endregion
    }
}
