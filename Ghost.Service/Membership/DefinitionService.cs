/*
 * Manages named definitions, which are values that can be stored encrypted, carry tags and belong
 * to owner users, and reports each outcome as a result object instead of throwing. Every public
 * method wraps its work in a try/catch that turns any exception into a failed result carrying the
 * exception message, and also writes a log entry. Most queries start from non-deleted definitions.
 * For callers outside the Admin role they are narrowed to definitions the current user owns, or,
 * in some methods, to those owned by users linked to a given robot or reached through a shared
 * tag. Writes are saved by the unit of work's Commit, after which deletes and owner changes create
 * notifications for users.
 */
using Ghost.Core;
using Ghost.Core.Data;
using Ghost.Core.Enums;
using Ghost.Core.Helpers;
using Ghost.Core.Logging;
using Ghost.Core.Paging;
using Ghost.Core.Security;
using Ghost.Core.Types;
using Ghost.Entity.Common;
using Ghost.Entity.Membership;
using Ghost.Model.Common;
using Ghost.Model.Common.Notification;
using Ghost.Model.Membership;
using Ghost.Repository.Common;
using Ghost.Repository.Membership;
using Ghost.Service.Common;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Environment = System.Environment;

namespace Ghost.Service.Membership
{
    /// <summary>
    /// Holds no per-call state beyond the injected collaborators, so each public method builds its
    /// own query and result from scratch.
    /// </summary>
    public class DefinitionService : IDefinitionService
    {
        private readonly IDefinitionRepository _definitionRepository;
        /// <summary>
        /// Shared by all write paths; nothing reaches the store until Commit is called on it, so
        /// several entity changes in one method are saved together.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogManager _logManager;
        /// <summary>
        /// Supplies the current user's id and role checks, which decide how far every query is
        /// filtered.
        /// </summary>
        private readonly IWorkContext _workContext;
        private readonly IUserRepository _userRepository;
        /// <summary>
        /// Encrypts a value on create and update when IsEncrypted is set; no method here decrypts.
        /// </summary>
        private readonly ICryptography _cryptography;
        private readonly INotificationService _notificationService;
        private readonly ITagRepository _tagRepository;
        public DefinitionService(
            IDefinitionRepository definitionRepository,
            IUnitOfWork unitOfWork,
            ILogManager logManager,
            IWorkContext workContext,
            IUserRepository userRepository,
            ICryptography cryptography,
            INotificationService notificationService,
            ITagRepository tagRepository)
        {
            _definitionRepository = definitionRepository;
            _notificationService = notificationService;
            _unitOfWork = unitOfWork;
            _logManager = logManager;
            _workContext = workContext;
            _userRepository = userRepository;
            _cryptography = cryptography;
            _tagRepository = tagRepository;
        }
        public Result Create(DefinitionCreateModel model)
        {
            Result result = new Result();
            try
            {
                var isNameFree = IsDefinitionNameFree(model.Name);

                // A tag is kept only when TagIds is non-null, non-empty and contains the tag's id,
                // so a null or empty TagIds gives an empty tag list rather than an error.
                var tags = _tagRepository.GetAll().Where(x => model.TagIds != null && model.TagIds.Count() > 0 && model.TagIds.Contains(x.Id)).ToList();
                // A taken name returns a duplicate-name failure without adding anything.
                if (isNameFree == true)
                {
                    // When IsEncrypted is true, only the encrypted form of Value is stored, and
                    // the plain text is not kept on the entity.
                    Definition definition = new Definition()
                    {
                        Name = model.Name,
                        Value = model.IsEncrypted ? _cryptography.Encrypt(model.Value) : model.Value,
                        IsActive = model.IsActive,
                        IsEncrypted = model.IsEncrypted,
                        Tags = tags
                    };
                    _definitionRepository.Add(definition);

                    // The creating user becomes the first owner, which is what lets a non-admin
                    // see and change the definition later, since the other methods filter on
                    // ownership.
                    definition.Users.Add(_userRepository.Single(p => p.Id.Equals(_workContext.CurrentUser.UserId) && p.IsDeleted.Equals(false)));
                    // The new definition, its tags and its owner link are saved together by this
                    // single commit.
                    _unitOfWork.Commit();

                    result.Success = true;
                    result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("CreateSuccess"), CultureHelper.GetCurrentCultureResourceValueByName("Definition"));
                }
                else
                {
                    result.Success = false;
                    result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("ErrorDublicate"), CultureHelper.GetCurrentCultureResourceValueByName("Definition"));
                }
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Tanım eklenirken bir hata alındı.", ex, "");
            }

            return result;
        }
        /// <summary>
        /// robotId defaults to 0, which means no robot, and the check then falls back to the
        /// current user's own ownership.
        /// </summary>
        public Result Update(DefinitionUpdateModel model, int robotId = 0)
        {
            Result result = new Result();
            try
            {
                // The current definition's own id is excluded from the name check, so saving
                // without renaming is allowed; for example, definition 5 named "X" updated to "X"
                // finds no other row and passes.
                var isNameTaken = IsDefinitionNameTaken(model.Id, model.Name);
                if (isNameTaken != true)
                {
                    var query = _definitionRepository.GetQueryable().Where(p => p.IsDeleted.Equals(false) && p.Id == model.Id);
                    // Admins skip the ownership filter and may update any non-deleted definition
                    // by id.
                    if (!_workContext.CurrentUser.IsInRole("Admin"))
                    {
                        if (robotId != 0)
                        {
                            // With a robot id, the definition matches when any of its owners has a
                            // robot with that id; this branch does not compare owners with the
                            // current user.
                            query = query.Where(q => q.Users.Where(p => p.Robots.Where(x => x.Id.Equals(robotId)).Count() > 0).Count() > 0);
                        }
                        else
                        {
                            query = query.Where(p => p.Users.Where(q => q.Id.Equals(_workContext.CurrentUser.UserId)).Count() > 0);
                        }
                    }
                    // Tags are loaded with the entity so that the existing collection is present
                    // before it is replaced below.
                    var entity = query.Include(x => x.Tags).FirstOrDefault();

                    // Null means the id is missing, deleted or outside what the caller may reach,
                    // and all three give the same ErrorUpdate message.
                    if (entity != null)
                    {
                        entity.Name = model.Name;
                        entity.IsActive = model.IsActive;
                        // Value is always rewritten, so an encrypted definition must be resent
                        // with its plain value on every update or the stored value changes.
                        entity.Value = model.IsEncrypted ? _cryptography.Encrypt(model.Value) : model.Value;
                        entity.IsEncrypted = model.IsEncrypted;

                        // Uses the same rule as Create: a null or empty TagIds clears every tag
                        // from the definition.
                        var tags = _tagRepository.GetAll().Where(x => model.TagIds != null && model.TagIds.Count() > 0 && model.TagIds.Contains(x.Id)).ToList();
                        entity.Tags = tags;

                        _definitionRepository.Update(entity);
                        _unitOfWork.Commit();

                        result.Success = true;
                        result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("UpdateSuccess"), CultureHelper.GetCurrentCultureResourceValueByName("Definition"));
                    }
                    else
                    {
                        result.Success = false;
                        result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("ErrorUpdate"), CultureHelper.GetCurrentCultureResourceValueByName("Definition"));
                    }
                }
                else
                {
                    result.Success = false;
                    result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("ErrorDublicate"), CultureHelper.GetCurrentCultureResourceValueByName("Definition"));
                }
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Tanım güncellenirken bir hata alındı.", ex, "");
            }

            return result;
        }
        /// <summary>
        /// Soft delete: the row stays in storage and is hidden from other methods by their
        /// IsDeleted filter.
        /// </summary>
        public Result Delete(int id)
        {
            Result result = new Result();
            try
            {
                var query = _definitionRepository.GetQueryable().Where(p => p.IsDeleted.Equals(false) && p.Id == id);
                if (!_workContext.CurrentUser.IsInRole("Admin"))
                {
                    // Non-admins can delete only definitions they own; anything else falls into
                    // the ErrorAuthDelete branch.
                    query = query.Where(p => p.Users.Where(q => q.Id.Equals(_workContext.CurrentUser.UserId)).Count() > 0);
                }
                var entity = query.FirstOrDefault();
                if (entity != null)
                {
                    // IsActive is also cleared, so any reader that checks only IsActive treats the
                    // definition as off.
                    entity.IsActive = false;
                    entity.IsDeleted = true;
                    _definitionRepository.Update(entity);
                    // The deletion is committed before notifications are sent, so a failure while
                    // notifying still leaves the definition deleted, although the result reports
                    // failure through the catch.
                    _unitOfWork.Commit();

                    // The owner list is copied first and each owner gets one Delete notification
                    // naming the definition.
                    foreach (var item in entity.Users.ToList())
                    {
                        _notificationService.Create(new NotificationCreateUpdateModel
                        {
                            Title = "Tanımlar",
                            Description = entity.Name + " tanımı silindi.",
                            Status = NotificationStatusType.Unread,
                            Type = NotifyType.Delete,
                            UserId = item.Id,
                            NotificationCategoryName = "Tanımlar"
                        });
                    }
                    result.Success = true;
                    result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("DeleteSuccess"), CultureHelper.GetCurrentCultureResourceValueByName("Definition"));
                }
                else
                {
                    result.Success = false;
                    result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("ErrorAuthDelete"), CultureHelper.GetCurrentCultureResourceValueByName("Definition"));
                }
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Tanım silinirken bir hata alındı.", ex, "");
            }

            return result;
        }
        /// <summary>
        /// Returns every visible definition in a single list; only id, name and active flag are
        /// projected, never the value.
        /// </summary>
        public Result<IEnumerable<DefinitionListModel>> GetDefinitions(int pageNumber)
        {
            Result<IEnumerable<DefinitionListModel>> result = new Result<IEnumerable<DefinitionListModel>>();
            try
            {
                var query = _definitionRepository.GetQueryable().Where(p => p.IsDeleted.Equals(false));
                if (!_workContext.CurrentUser.IsInRole("Admin"))
                {
                    query = query.Where(p => p.Users.Where(q => q.Id.Equals(_workContext.CurrentUser.UserId)).Count() > 0);
                }

                result.Data = query.Select(definition => new DefinitionListModel()
                {
                    Id = definition.Id,
                    Name = definition.Name,
                    IsActive = definition.IsActive,
                }).ToList();

                // An empty list still counts as success, and only the message changes to tell the
                // caller nothing is visible.
                if (result.Data.Count().Equals(0))
                {
                    result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("ErrorAuthAny"), CultureHelper.GetCurrentCultureResourceValueByName("Definition"));
                }

                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Tanımlar bulunurken bir hata alındı.", ex, "");
            }

            return result;
        }
        public Result<PageableModel<DefinitionListModel>> GetDefinitionsWithPagination(int pageNumber, int pageSize, string searchText)
        {
            Result<PageableModel<DefinitionListModel>> result = new Result<PageableModel<DefinitionListModel>>();
            try
            {
                var query = _definitionRepository.GetQueryable().Where(p => p.IsDeleted.Equals(false));
                if (!_workContext.CurrentUser.IsInRole("Admin"))
                {
                    query = query.Where(p => p.Users.Where(q => q.Id.Equals(_workContext.CurrentUser.UserId)).Count() > 0);
                }

                // Lets a user search by status word: text containing "aktif" becomes "true" so
                // that it matches the rendered IsActive flag.
                if (!string.IsNullOrEmpty(searchText) && searchText.ToLower().Contains("aktif"))
                {
                    searchText = "true";
                }

                // Runs after the previous check, which may already have replaced the text with
                // "true", so only text containing "pasif" and not "aktif" becomes "false".
                if (!string.IsNullOrEmpty(searchText) && searchText.ToLower().Contains("pasif"))
                {
                    searchText = "false";
                }
                if (!string.IsNullOrEmpty(searchText))
                {
                    // A definition matches when the text appears inside its id, name or active
                    // flag, ignoring case; for example "12" matches ids 12, 112 and 120.
                    query = query.Where(p => p.Id.ToString().ToLower().Contains(searchText.ToLower())
                            || p.Name.ToLower().Contains(searchText.ToLower())
                            || p.IsActive.ToString().ToLower().Contains(searchText.ToLower()));
                }
                // Ordering by Id gives the paged list a stable order, so the same page number
                // returns the same rows between calls.
                var definitions = query.Select(definition => new DefinitionListModel()
                {
                    Id = definition.Id,
                    Name = definition.Name,
                    IsActive = definition.IsActive,
                }).OrderBy(p => p.Id);

                // This runs a separate count query before paging, and only sets the empty-result
                // message; Success stays true.
                if (definitions.Count().Equals(0))
                {
                    result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("ErrorAuthAny"), CultureHelper.GetCurrentCultureResourceValueByName("Definition"));
                }

                PageableModel<DefinitionListModel> model = 
                    new PageableModel<DefinitionListModel>();
                // The page number is lowered by one before it reaches PagedList, so a caller's
                // first page, 1, is passed as 0.
                var definitionsPaginated = 
                    new PagedList<DefinitionListModel>(definitions, pageNumber - 1, pageSize);
                model.LoadPagedList(definitionsPaginated);
                result.Data = model;

                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Tanımlar bulunurken bir hata alındı.", ex, "");
            }

            return result;
        }
        /// <summary>
        /// Fills the edit form model for one definition, and is readable by more users than Update
        /// can change.
        /// </summary>
        public Result<DefinitionUpdateModel> GetDefinition(int id)
        {
            Result<DefinitionUpdateModel> result = new Result<DefinitionUpdateModel>();
            try
            {
                DefinitionUpdateModel definitionModel = new DefinitionUpdateModel();

                var query = _definitionRepository.GetQueryable().Where(p => p.IsDeleted.Equals(false) && p.Id == id);
                if (!_workContext.CurrentUser.IsInRole("Admin"))
                {
                    // The definitions the current user owns directly.
                    var ownerDefinitions = query.Where(p => p.Users.Where(q => q.Id.Equals(_workContext.CurrentUser.UserId)).Count() > 0);
                    // Adds definitions carrying any tag that lists the current user among its
                    // users, so tag members can read a definition without owning it, and the union
                    // merges both sets.
                    query = query.Where(p => p.Tags.Where(x => x.Users.Any(q => q.Id.Equals(_workContext.CurrentUser.UserId))).Count() > 0).Union(ownerDefinitions);
                }
                var entity = query.FirstOrDefault();
                if (entity != null)
                {
                    definitionModel.Id = entity.Id;
                    definitionModel.Name = entity.Name;
                    // Encrypted values come back as an empty string, so the edit form never
                    // receives stored ciphertext.
                    definitionModel.Value = entity.IsEncrypted.Equals(false) ? entity.Value : "";
                    definitionModel.IsActive = entity.IsActive;
                    definitionModel.IsEncrypted = entity.IsEncrypted;
                    // When Tags is null, a single 0 is put in TagIds instead of a real tag id.
                    if (entity.Tags != null)
                        definitionModel.TagIds = entity.Tags.Select(q => q.Id).ToList();
                    else
                        definitionModel.TagIds.Add(0);

                    result.Data = definitionModel;
                    result.Success = true;
                }
                else
                {
                    result.Success = false;
                    result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("ErrorAuthThis"), CultureHelper.GetCurrentCultureResourceValueByName("Definition"));
                }
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Tanım bulunurken bir hata alındı.", ex, "");
            }

            return result;
        }
        /// <summary>
        /// Looks up a definition by its exact name for a client, narrowing by robot or owner in the
        /// same way as Update.
        /// </summary>
        public Result<DefinitionClientModel> GetDefinitionByName(string name, int robotId)
        {
            Result<DefinitionClientModel> result = new Result<DefinitionClientModel>();
            try
            {
                var query = _definitionRepository.GetQueryable().Where(p => p.IsDeleted.Equals(false) && p.Name == name);

                if (!_workContext.CurrentUser.IsInRole("Admin"))
                {
                    if (robotId != 0)
                    {
                        query = query.Where(q => q.Users.Where(p => p.Robots.Where(x => x.Id.Equals(robotId)).Count() > 0).Count() > 0);
                    }
                    else
                    {
                        query = query.Where(p => p.Users.Where(q => q.Id.Equals(_workContext.CurrentUser.UserId)).Count() > 0);
                    }
                }
                var entity = query.FirstOrDefault();
                if (entity != null)
                {
                    DefinitionClientModel definitionModel = new DefinitionClientModel();
                    definitionModel.Id = entity.Id;
                    // Value is returned as stored, so an encrypted definition comes back
                    // encrypted, with IsEncrypted telling the client so.
                    definitionModel.Value = entity.Value;
                    definitionModel.IsEncrypted = entity.IsEncrypted;

                    result.Data = definitionModel;
                    result.Success = true;
                    result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("GetSuccess"), CultureHelper.GetCurrentCultureResourceValueByName("Definition"));
                }
                else
                {
                    result.Success = false;
                    result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("GetNotFound"), CultureHelper.GetCurrentCultureResourceValueByName("Definition"));
                }
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Tanım bulunurken bir hata alındı.", ex, "");
            }

            return result;
        }
        /// <summary>
        /// Only non-deleted definitions count, so the name of a soft-deleted definition can be
        /// reused by Create.
        /// </summary>
        private bool IsDefinitionNameFree(string name)
        {
            if (_definitionRepository.GetAll().Where(p => p.Name == name && !p.IsDeleted).Count() == 0)
                return true;
            return false;
        }
        /// <summary>
        /// Returns true when another non-deleted definition, other than the given id, already uses
        /// the name.
        /// </summary>
        private bool IsDefinitionNameTaken(int id, string name)
        {
            if (_definitionRepository.GetAll().Where(p => p.Name == name && p.Id != id && !p.IsDeleted).Count() == 0)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Splits users into the definition's current owners and all other non-deleted users, for
        /// an owner picker.
        /// </summary>
        public Result<DefinitionOwnerModel> GetOwnerList(int id)
        {
            Result<DefinitionOwnerModel> result = new Result<DefinitionOwnerModel>();
            try
            {
                // Owners are limited to users that are both not deleted and active.
                List<UserListModel> selectedUsers = _definitionRepository.Single(x => (x.Id == id && x.IsDeleted == false)).Users
                    .Where(p => p.IsDeleted.Equals(false) && p.IsActive.Equals(true)).Select(p => new UserListModel
                    {
                        Id = p.Id,
                        EmailAddress = p.EmailAddress,
                        UserName = p.UserName,
                        FirstName = p.FirstName,
                        LastName = p.LastName
                    }).ToList();

                // Unlike the owner list, this list does not filter on IsActive, so inactive users
                // remain selectable.
                List<UserListModel> users = _userRepository.GetQueryable().Where(p => p.IsDeleted.Equals(false)).Select(p => new UserListModel
                {
                    Id = p.Id,
                    EmailAddress = p.EmailAddress,
                    UserName = p.UserName,
                    FirstName = p.FirstName,
                    LastName = p.LastName
                }).ToList();

                // Each owner is also non-deleted and therefore appears in the full list, so
                // removing it by id leaves only users who are not yet owners.
                foreach (UserListModel owner in selectedUsers)
                {
                    users.Remove(users.Single(p => p.Id == owner.Id));
                }

                DefinitionOwnerModel model = new DefinitionOwnerModel
                {
                    Users = users,
                    Owners = selectedUsers
                };
                result.Data = model;
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Tanım kullanıcı ilişkisi getirilirken bir hata alındı.", ex, "");
            }

            return result;
        }
        /// <summary>
        /// Replaces the whole owner set with selectedIds rather than adding to it; an empty array
        /// leaves the definition with no owners.
        /// </summary>
        public Result UpdateOwners(int id, int[] selectedIds, string description)
        {
            Result result = new Result();
            try
            {
                // No role or ownership check is made here, so any caller reaching this method can
                // change the owners.
                var entity = _definitionRepository.Single(p => p.Id == id && p.IsDeleted == false);

                // The clear is saved with the new owners by the one commit below, so a failure
                // leaves the previous owners.
                entity.Users.Clear();

                List<string> userFullNames = new List<string>();
                foreach (int ownerId in selectedIds)
                {
                    // Names are gathered only for users that were found; they go into the
                    // notification text.
                    var user = _userRepository.First(p => p.Id == ownerId);
                    if (user != null)
                    {
                        userFullNames.Add(user.FirstName + " " + user.LastName);
                    }
                    entity.Users.Add(user);
                }

                // Commits the cleared and refilled owner collection as one change.
                _unitOfWork.Commit();

                // The message lists the new owners' full names, one per line, after the
                // definition's name.
                string message = entity.Name + " tanımının kullanıcıları aşağıdaki gibi güncellendi " +
                Environment.NewLine + " " + string.Join(Environment.NewLine, userFullNames);

                // Only the newly selected users are notified; owners removed by this call receive
                // nothing.
                foreach (var userId in selectedIds)
                {
                    var notification = new NotificationCreateUpdateModel()
                    {
                        Type = NotifyType.Update,
                        Title = "Tanımlar",
                        Description = message,
                        Status = NotificationStatusType.Unread,
                        UserId = userId,
                        NotificationCategoryName = "Tanımlar"
                    };

                    _notificationService.Create(notification);
                }

                result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("UpdateSuccess"),
                    CultureHelper.GetCurrentCultureResourceValueByName("DefinitionUserAuth"));
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Tanım kullanıcı yetkisi güncellenirken bir hata alındı.", ex, "");
            }

            return result;
        }
    }
}
