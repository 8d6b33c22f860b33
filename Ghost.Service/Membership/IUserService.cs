/*
 * Declares the user service. It lists users, paged or not, and creates, updates and deletes users
 * with AuditLog. It reads a user by id or name, checks credentials or an email, adds a role, and
 * updates an account or password.
 */
using Ghost.Core.Attributes;
using System;
using System.Collections.Generic;
using Ghost.Core.Types;

namespace Ghost.Service.Membership
{
    public interface IUserService
    {
        Result<List<Ghost.Model.Membership.UserListModel>> GetAll();
        /// <summary>
        /// Model types are written with full namespaces because only Ghost.Core namespaces are
        /// imported.
        /// </summary>
        Result<Ghost.Model.Common.PageableModel<Ghost.Model.Membership.UserListModel>> GetAllWithPagination(int pageNumber, int pageSize, String searchText);
        [AuditLog]
        Result Create(Ghost.Model.Membership.UserCreateModel model);
        [AuditLog]
        Result Update(Ghost.Model.Membership.UserUpdateModel model);
        [AuditLog]
        Result Delete(int userId);

        Result<Ghost.Model.Membership.UserUpdateModel> Get(int userId);
        Result<Ghost.Model.Membership.UserUpdateModel> GetByName(string userName);
        /// <summary>
        /// Returns a plain Result with no data.
        /// </summary>
        Result CheckUser(String userName, string password);
        /// <summary>
        /// Gives the user name of the active user with the given email address.
        /// </summary>
        Result<string> CheckUserByEmail(String emailAddress);
        /// <summary>
        /// Takes the role id first, then the user id.
        /// </summary>
        [AuditLog]
        Result AddRoleToUser(int roleId, int userId);
        [AuditLog]
        Result UpdateAccount(Ghost.Model.Membership.AccountUpdateModel model);

        Result<Ghost.Model.Membership.AccountUpdateModel> GetUserAccount(int userId);

        /// <summary>
        /// Returns a bare bool rather than a Result.
        /// </summary>
        bool IsUserExist(Ghost.Model.Membership.UserCreateModel model);

        /// <summary>
        /// Unlike UpdateAccount, PasswordUpdate carries no AuditLog attribute.
        /// </summary>
        Result PasswordUpdate(Ghost.Model.Membership.User.NewPasswordModel model);
    }
}
