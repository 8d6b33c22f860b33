/*
 * Manages roles and their permission links, mapping role entities to and from the create, update,
 * list and dictionary models. Each public method does its work inside a try block and reports
 * through a Result object. On success it sets Success and usually a localized message. On an
 * exception it sets Success to false, copies the exception text into Message and logs the error,
 * so exceptions from the work itself do not reach the caller. Writes go through the repositories
 * and are saved only when the shared unit of work commits. Deletion is a soft delete, and the list
 * and dictionary queries leave out rows flagged as deleted.
 */
using Ghost.Core;
using Ghost.Core.Data;
using Ghost.Core.Helpers;
using Ghost.Core.Logging;
using Ghost.Core.Types;
using Ghost.Entity.Membership;
using Ghost.Model.Membership;
using Ghost.Model.Membership.Role;
using Ghost.Repository.Membership;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Ghost.Service.Membership
{
    public class RoleService : IRoleService
    {
        private readonly IRoleRepository _roleRepository;
        private readonly IPermissionRepository _permissionRepository;
        /// <summary>
        /// Saves the changes staged through the role and permission repositories. Each write method
        /// calls Commit after staging its changes.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogManager _logManager;
        /// <summary>
        /// Used only by GetRolesDictionary, which checks the current user's role membership to
        /// decide which roles to return.
        /// </summary>
        private readonly IWorkContext _workContext;

        /// <summary>
        /// Stores the injected dependencies without checking them, so a null dependency only fails
        /// when a method first uses it.
        /// </summary>
        public RoleService(IRoleRepository roleRepository, IPermissionRepository permissionRepository, IUnitOfWork unitOfWork, ILogManager logManager, IWorkContext workContext)
        {
            _roleRepository = roleRepository;
            _unitOfWork = unitOfWork;
            _logManager = logManager;
            _workContext = workContext;
            _permissionRepository = permissionRepository;
        }

        public Result Insert(RoleCreateModel model)
        {
            var result = new Result();
            try
            {
                var entity = new Role
                {
                    Name = model.Name,
                    IsActive = model.IsActive
                };
                _roleRepository.Add(entity);
                _unitOfWork.Commit();
                // The first resource value is used as a format pattern, and the localized entity
                // name fills its placeholder. The other write methods build their messages the
                // same way with their own pattern keys.
                result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("CreateSuccess"), CultureHelper.GetCurrentCultureResourceValueByName("Role"));
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Rol eklenirken bir hata alındı.", ex);
            }
            return result;
        }

        public Result Update(RoleUpdateModel model)
        {
            var result = new Result();
            try
            {
                // A missing id makes First return null; the null access below is reported as a
                // failure with the exception message.
                var entity = _roleRepository.First(p => p.Id.Equals(model.Id));
                entity.Name = model.Name;
                entity.IsActive = model.IsActive;
                _roleRepository.Update(entity);
                _unitOfWork.Commit();
                result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("UpdateSuccess"), CultureHelper.GetCurrentCultureResourceValueByName("Role"));
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Rol güncellenirken bir hata alındı.", ex);
            }
            return result;
        }

        public Result Delete(int id)
        {
            var result = new Result();
            try
            {
                var entity = _roleRepository.First(role => role.Id == id);
                // The row is never removed. Setting IsDeleted hides it from GetRoles and
                // GetRolesDictionary, and clearing IsActive also drops it from the dictionary.
                entity.IsActive = false;
                entity.IsDeleted = true;
                _roleRepository.Update(entity);
                _unitOfWork.Commit();
                result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("DeleteSuccess"), CultureHelper.GetCurrentCultureResourceValueByName("Role"));
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Rol silinirken bir hata alındı.", ex);
            }
            return result;
        }

        public Result<IEnumerable<RoleListModel>> GetRoles(int pageNumber)
        {
            var result = new Result<IEnumerable<RoleListModel>>();
            try
            {
                // Only deleted roles are filtered out, so inactive roles still appear with their
                // flag. ToList materializes the rows before the Result is returned.
                result.Data = _roleRepository.GetAll().Where(p => p.IsDeleted.Equals(false)).Select(role => new RoleListModel
                {
                    Id = role.Id,
                    Name = role.Name,
                    IsActive = role.IsActive
                }).ToList();
                result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("GetSuccessAll"), CultureHelper.GetCurrentCultureResourceValueByName("Roles"));
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Roller bulunurken bir hata alındı.", ex);
            }

            return result;
        }

        public Result<RoleUpdateModel> GetRole(int id)
        {
            var result = new Result<RoleUpdateModel>();
            try
            {
                // Matches on id alone without checking IsDeleted, so a soft-deleted role is still
                // returned here.
                var entity = _roleRepository.First(x => x.Id == id);
                var model = new RoleUpdateModel
                {
                    Id = entity.Id,
                    Name = entity.Name,
                    IsActive = entity.IsActive
                };
                result.Data = model;
                result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("GetSuccess"), CultureHelper.GetCurrentCultureResourceValueByName("Role"));
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Rol bulunurken bir hata alındı.", ex);
            }
            return result;
        }

        public Result<Dictionary<string, string>> GetRolesDictionary()
        {
            var result = new Result<Dictionary<string, string>>();
            try
            {
                // GetAll has already loaded every role, so the filter and the key building run in
                // memory. Keys are role ids as strings and values are role names, limited to roles
                // that are active and not deleted.
                var dictionary = _roleRepository.GetAll().Where(p => !p.IsDeleted && p.IsActive).AsEnumerable()
                    .ToDictionary(p => p.Id.ToString(), p => p.Name);
                // Users in either named role get every active, non-deleted role. Everyone else
                // gets the result of the second query, which replaces the dictionary built above.
                if (!(_workContext.CurrentUser.IsInRole("Super User") || _workContext.CurrentUser.IsInRole("Admin")))
                {
                    // The names are matched by substring with Contains, not by equality. For
                    // example, a role named "Site Admin" is also hidden from a user outside both
                    // roles, while one named "Editor" stays in the dictionary.
                    dictionary = _roleRepository.GetAll().Where(p => !p.IsDeleted && p.IsActive && !(p.Name.Contains("Admin") || p.Name.Contains("Super User"))).AsEnumerable()
                        .ToDictionary(p => p.Id.ToString(), p => p.Name);
                }
                result.Data = dictionary;
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                // Unlike the other methods, a successful call leaves Message unset. Only this
                // failure path writes a message, and it adds a fixed prefix to the exception text.
                result.Message = "Roller alınırken bir hata oluştu. Hata : " + ex.Message;
                _logManager.Error("Roller bulunurken bir hata alındı.", ex);
            }

            return result;
        }

        public Result UpdateRolePermissions(RolePermissionModel rolePermissionModel)
        {
            var result = new Result();
            try
            {
                // First returns null when no role has this id; the null access below throws, and
                // the catch turns that into a failed Result.
                var role = _roleRepository.First(x => x.Id == rolePermissionModel.RoleId);
                // The existing links are removed and committed before the new set is added. This
                // makes the call a full replacement rather than a merge. If the later step fails,
                // the cleared state has already been saved.
                role.Permissions.Clear();
                _unitOfWork.Commit();
                // An empty selection skips the lookup, so the role ends up with no permissions. A
                // null list throws on Count, and the catch reports it as a failure.
                if (rolePermissionModel.SelectedPermissionIds.Count > 0)
                {
                    // Only ids that match a non-deleted permission are linked; unknown or deleted
                    // ids are skipped without an error. For example, a selection of 3, 7 and 9
                    // where 7 is deleted links only 3 and 9.
                    _permissionRepository.GetQueryable().Include(p => p.Roles)
                        .Where(p => p.IsDeleted.Equals(false) && rolePermissionModel.SelectedPermissionIds.Contains(p.Id)).ToList()
                        .ForEach(p => role.Permissions.Add(p));
                    _unitOfWork.Commit();
                }
                // Builds the success message from the GetSuccessAll and Roles resource keys.
                result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("GetSuccessAll"), CultureHelper.GetCurrentCultureResourceValueByName("Roles"));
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
    }
}
