/*
 * Manages tags arranged in a parent hierarchy through MainTag, along with their links to robots,
 * scenarios, definitions and owning users. Write methods load entities through the repositories,
 * change them or their link collections, and then call _unitOfWork.Commit. Read methods project
 * entities into list models. Deleting a tag only sets IsDeleted. Each link type has a Get*List
 * method that splits items into related and remaining ones, and an Update* method that replaces
 * the whole link set. Delete and UpdateOwners create notifications after committing. Every public
 * method catches exceptions, logs them and returns a Result with Success false and the exception
 * text as Message, so callers never receive a thrown exception.
 */
using Ghost.Core;
using Ghost.Core.Data;
using Ghost.Core.Enums;
using Ghost.Core.Extensions;
using Ghost.Core.Helpers;
using Ghost.Core.Logging;
using Ghost.Core.Types;
using Ghost.Entity.Common;
using Ghost.Model.Common;
using Ghost.Model.Common.Notification;
using Ghost.Model.Membership;
using Ghost.Model.Robotic;
using Ghost.Repository.Common;
using Ghost.Repository.Membership;
using Ghost.Repository.Robotic;
using System;
using System.Collections.Generic;
using System.Linq;
using Ghost.Model.Common.Tag;

namespace Ghost.Service.Common
{
    /// <summary>
    /// Success messages are built from culture resources: a format key such as "UpdateSuccess" is
    /// filled with a second resource name such as "Tag", so the text follows the current culture.
    /// </summary>
    public class TagService : ITagService
    {
        private readonly ITagRepository _tagRepository;
        /// <summary>
        /// Every write path ends with Commit. The link editors for robots, scenarios and
        /// definitions commit twice, once after clearing and once after adding.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogManager _logManager;
        /// <summary>
        /// Only GetTags reads this, to get the current user's roles and UserId.
        /// </summary>
        private readonly IWorkContext _workContext;
        private readonly IRobotRepository _robotRepository;
        private readonly IScenarioRepository _scenarioRepository;
        /// <summary>
        /// Used by Delete and UpdateOwners, and only after their changes have been committed.
        /// </summary>
        private readonly INotificationService _notificationService;
        private readonly IDefinitionRepository _definitionRepository;
        private readonly IUserRepository _userRepository;
        
        public TagService(
            ITagRepository tagRepository,
            IUnitOfWork unitOfWork,
            ILogManager logManager,
            IWorkContext workContext,
            IRobotRepository robotRepository,
            IUserRepository userRepository,
            IScenarioRepository scenarioRepository,
            INotificationService notificationService,
            IDefinitionRepository definitionRepository)
        {
            _tagRepository = tagRepository;
            _robotRepository = robotRepository;
            _notificationService = notificationService;
            _unitOfWork = unitOfWork;
            _logManager = logManager;
            _workContext = workContext;
            _userRepository = userRepository;
            _scenarioRepository = scenarioRepository;
            _definitionRepository = definitionRepository;
        }

        /// <summary>
        /// Creates one tag. A failed parent lookup or save becomes a failed Result rather than an
        /// exception.
        /// </summary>
        public Result Insert(TagCreateModel model)
        {
            var result = new Result();
            try
            {

                // MainTagId 0 makes the new tag a root. Any other id is resolved with First, which
                // throws when no tag matches, so the catch returns failure before anything is
                // added. A new tag has no children, so no cycle check is needed here.
                var tag = new Entity.Common.Tag
                {
                    Name = model.Name,
                    IsActive = model.IsActive,
                    MainTag = model.MainTagId == 0 ? null : _tagRepository.First(x => x.Id.Equals(model.MainTagId)),
                };

                _tagRepository.Add(tag);
                _unitOfWork.Commit();
                result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("CreateSuccess"), CultureHelper.GetCurrentCultureResourceValueByName("Tag"));
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Tag eklenirken bir hata alındı.", ex);
            }
            return result;
        }

        public Result Update(TagUpdateModel model)
        {
            var result = new Result();
            try
            {
                // First throws for an unknown id, which surfaces as a failed Result with the
                // exception message.
                var updateTag = _tagRepository.First(p => p.Id.Equals(model.Id));
                var updateTagMainTag = updateTag.MainTag;

                // MainTagId 0 detaches the tag and makes it a root. Otherwise the requested parent
                // entity is loaded so that its chain can be walked below.
                updateTagMainTag = model.MainTagId == 0 ? null : _tagRepository.First(x => x.Id.Equals(model.MainTagId));

                // The tag itself or one of its descendants as parent would close a cycle.
                for (var parent = updateTagMainTag; parent != null; parent = parent.MainTag)
                {
                    // Example: A is the parent of B, and A is to get B as its parent. The walk
                    // visits B, then B's parent A, matches A's id and rejects the update. A
                    // request to make a tag its own parent fails on the first step.
                    if (parent.Id == updateTag.Id)
                    {
                        result.Success = false;
                        result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("ErrorUpdate"), CultureHelper.GetCurrentCultureResourceValueByName("Tag"));
                        return result;
                    }
                }

                // Fields are assigned only after the cycle check passes, so a rejected request
                // leaves the loaded entity untouched.
                updateTag.Name = model.Name;
                updateTag.IsActive = model.IsActive;
                updateTag.MainTag = updateTagMainTag;

                _tagRepository.Update(updateTag);
                _unitOfWork.Commit();
                result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("UpdateSuccess"), CultureHelper.GetCurrentCultureResourceValueByName("Tag"));
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Tag güncellenirken bir hata alındı.", ex);
            }
            return result;
        }

        /// <summary>
        /// Soft-deletes a tag, but only when it has no live child tags, and then warns each user
        /// linked to it.
        /// </summary>
        public Result Delete(int id)
        {
            var result = new Result();
            try
            {
                var selectedTag = _tagRepository.First(tag => tag.Id == id);
                // Only children with IsDeleted false block deletion. Example: if tag 3 has
                // children 7 (deleted) and 9 (live), the delete is refused with
                // ErrorDeleteSubTagMessage, and it goes ahead once 9 is deleted too.
                var existSubTag =_tagRepository.GetAll().Where(tag => tag.MainTag == selectedTag && !tag.IsDeleted).Any();
                if (existSubTag)
                {
                    result.Success = false;
                    result.Message = CultureHelper.GetCurrentCultureResourceValueByName("ErrorDeleteSubTagMessage");
                    return result;
                }

                // The row stays in place. It is marked both inactive and deleted, which is how the
                // read methods and the other link editors filter it out.
                selectedTag.IsActive = false;
                selectedTag.IsDeleted = true;

                _tagRepository.Update(selectedTag);
                _unitOfWork.Commit();

                // The users are copied with ToList before the loop. One warning notification is
                // created per user linked to the tag. A failure here still returns Success false,
                // even though the delete has already been committed.
                foreach (var user in selectedTag.Users.ToList())
                {
                    var notify = new NotificationCreateUpdateModel
                    {
                        Title = "Etiketler",
                        Description = selectedTag.Name + " etiketi silindi.",
                        Status = NotificationStatusType.Active,
                        Type = NotifyType.Warning,
                        UserId = user.Id,
                        NotificationCategoryName = "Etiketler"
                    };
                    _notificationService.Create(notify);
                }

                result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("DeleteSuccess"), CultureHelper.GetCurrentCultureResourceValueByName("Tag"));
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Tag silinirken bir hata alındı.", ex);
            }
            return result;
        }

        /// <summary>
        /// Returns the visible tags, each with its parent chain nested as TagListModel objects,
        /// plus one synthetic "select all" entry with Id 0 that acts as the root.
        /// </summary>
        public Result<IEnumerable<TagListModel>> GetTags(int pageNumber, string selectAllTag = null)
        {
            var result = new Result<IEnumerable<TagListModel>>();
            try
            {
         
                // The IsDeleted filter runs in the repository query. The role filter and the
                // lookups below run in memory over this deferred sequence, which is enumerated
                // again on every func call.
                var tags = _tagRepository
                    .GetAll()
                    .Where(p => p.IsDeleted.Equals(false))
                    .AsEnumerable();

                // Users in the Admin or Report role see every non-deleted tag. Anyone else sees
                // only the tags whose Users include their own UserId.
                if (!_workContext.CurrentUser.IsInRole("Admin") && !_workContext.CurrentUser.IsInRole("Report"))
                {
                    tags = tags.Where(p => p.Users.Count(q => q.Id.Equals(_workContext.CurrentUser.UserId)) > 0);
                }

                // The delegate is declared as null first so that the lambda assigned next can call
                // itself recursively through the variable.
                Func<int, TagListModel> func = null;

                // A parent is looked up only among the filtered tags, so a parent the user cannot
                // see resolves to null. Example: for the chain C→B→A with all three visible, C
                // gets MainTag B, B gets MainTag A, and A gets null. The recursion ends only when
                // it reaches a tag with no parent.
                func = parentId =>
                    tags.Where(x => x.Id == parentId).Select(x => new TagListModel
                    {
                        Id = x.Id,
                        Name = x.Name,
                        IsActive = x.IsActive,
                        MainTag = x.MainTag == null ? null : func(x.MainTag.Id)
                    }).FirstOrDefault();

                // The list is materialized here so that the parent replacement below changes the
                // same model objects that are returned.
                result.Data=  tags.Select(tag => new TagListModel
                {
                    Id = tag.Id,
                    Name = tag.Name,
                    IsActive = tag.IsActive,
                    MainTag = tag.MainTag == null ? null : func(tag.MainTag.Id)
                }).ToList();

                // The synthetic root takes its name from selectAllTag when one is given, and
                // otherwise from the SelectAll resource.
                var selectAllModel = new TagListModel
                {
                    Id = 0,
                    Name = string.IsNullOrEmpty(selectAllTag) ? CultureHelper.GetCurrentCultureResourceValueByName("SelectAll") : selectAllTag,
                    IsActive = false,
                    MainTag = null
                };

                // Every tag left without a resolved parent now points at the synthetic root. This
                // covers real root tags and tags whose parent was filtered out. Example: if a user
                // sees B but not its parent A, B's MainTag becomes the Id 0 entry.
                result.Data.ForEach(t => { t.MainTag = (t.MainTag == null) ? selectAllModel : t.MainTag; });

                var list = result.Data.ToList();

                // The synthetic entry goes last, after all real tags.
                list.Add(selectAllModel);

                result.Data = list.AsEnumerable();

                if (result.Data.Count().Equals(0))
                {
                    result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("ErrorAuthAny"), CultureHelper.GetCurrentCultureResourceValueByName("Tag"));
                }
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Tagler bulunurken bir hata alındı.", ex);
            }

            return result;
        }

        /// <summary>
        /// Loads one tag into its edit model. A missing tag becomes a failed Result because First
        /// throws.
        /// </summary>
        public Result<TagUpdateModel> GetTag(int id)
        {
            var result = new Result<TagUpdateModel>();
            try
            {
                var tagEntity = _tagRepository.First(x => x.Id == id);
                var tagModel = new TagUpdateModel
                {
                    Id = tagEntity.Id,
                    Name = tagEntity.Name,
                    IsActive = tagEntity.IsActive,
                    MainTagId = tagEntity.MainTag == null ? 0 : tagEntity.MainTag.Id
                };

                foreach (var robot in tagEntity.Robots)
                {
                    // The ids are concatenated with a trailing comma, and a null start counts as
                    // empty. Example: robots 4 and 7 give "4,7,". With no robots, RobotIds is
                    // never assigned here.
                    tagModel.RobotIds = tagModel.RobotIds + robot.Id + ",";
                }

                result.Data = tagModel;
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Tag bulunurken bir hata alındı.", ex);
            }

            return result;
        }

        /// <summary>
        /// Builds an id-to-name map of tags that are both active and not deleted, for example for
        /// select lists.
        /// </summary>
        public Result<Dictionary<string, string>> GetTagsDictionary()
        {
            var result = new Result<Dictionary<string, string>>();
            try
            {
                var query = _tagRepository.GetQueryable();
                // Projecting to the four columns before filtering keeps the query to those fields.
                // Keys are ids written as strings, for example "12".
                var tags = query.Select(p => new
                {
                    p.IsDeleted,
                    p.IsActive,
                    p.Id,
                    p.Name
                }).Where(p => !p.IsDeleted && p.IsActive).AsEnumerable().ToDictionary(p => p.Id.ToString(), p => p.Name);
                result.Data = tags;
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Tagler bulunurken bir hata alındı.", ex);
            }
            return result;
        }

        /// <summary>
        /// Splits robots into those linked to the tag and those still available to link.
        /// </summary>
        public Result<TagRobotModel> GetRobotsList(int id)
        {
            var result = new Result<TagRobotModel>();
            try
            {
                // Single throws unless exactly one non-deleted tag has this id. Only linked robots
                // that are active and not deleted count as related.
                var existRobots = _tagRepository.Single(x => x.Id == id && x.IsDeleted == false).Robots.Where(p => p.IsDeleted.Equals(false) && p.IsActive.Equals(true)).Select(p => new RobotListModel
                {
                    Id = p.Id,
                    Name = p.Name
                }).ToList();

                // The available list includes inactive robots. It excludes only deleted ones, so
                // every related robot can be found in it.
                var robotList = _robotRepository.GetQueryable().Where(p => p.IsDeleted.Equals(false)).Select(p => new RobotListModel
                {
                    Id = p.Id,
                    Name = p.Name
                }).ToList();

                foreach (var relatedRobot in existRobots)
                {
                    // Example: robots 1, 2 and 3 exist and 2 is linked, so Robots becomes [1, 3]
                    // and RelatedRobots becomes [2]. Single throws if a related id does not appear
                    // in the full list.
                    robotList.Remove(robotList.Single(p => p.Id == relatedRobot.Id));
                }

                result.Data = new TagRobotModel
                {
                    Robots = robotList,
                    RelatedRobots = existRobots,
                };

                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Etiket robot ilişkisi getirilirken bir hata alındı.", ex);
            }
            return result;
        }

        public Result<TagScenarioModel> GetScenariosList(int id)
        {
            var result = new Result<TagScenarioModel>();
            try
            {
                // Neither side filters scenarios by deletion or activity. Every linked scenario
                // therefore appears in the full list, and the removal below finds it.
                var existScenarios = _tagRepository.Single(x => x.Id == id && x.IsDeleted == false).Scenarios.Select(p => new ScenarioListModel
                {
                    Id = p.Id,
                    Name = p.Name
                }).ToList();

                var scenarioList = _scenarioRepository.GetQueryable().Select(p => new ScenarioListModel
                {
                    Id = p.Id,
                    Name = p.Name
                }).ToList();

                foreach (var relatedScenario in existScenarios)
                {
                    // Removing each related entry leaves Scenarios holding only the scenarios not
                    // yet linked to the tag.
                    scenarioList.Remove(scenarioList.Single(p => p.Id == relatedScenario.Id));
                }

                result.Data = new TagScenarioModel
                {
                    Scenarios = scenarioList,
                    RelatedScenarios = existScenarios
                };

                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Etiket senaryo ilişkisi getirilirken bir hata alındı.", ex);
            }

            return result;
        }

        /// <summary>
        /// Replaces the tag's robot links with exactly the robots in selectedIds.
        /// </summary>
        public Result UpdateRelatedRobots(int id, int[] selectedIds)
        {
            var result = new Result();
            try
            {
                var tag =
                    _tagRepository.Single(
                        p => p.Id == id && p.IsDeleted == false);
                tag.Robots.Clear();
                // Clearing is committed before any robot is added. If a later lookup throws, the
                // tag is left with no robots.
                _unitOfWork.Commit();

                foreach (var relatedRobotId in selectedIds)
                {
                    // Every id must match exactly one robot, because Single throws otherwise. Zero
                    // ids are not skipped here, unlike in UpdateRelatedScenarios and UpdateOwners.
                    tag.Robots.Add(
                        _robotRepository.Single(
                            p => p.Id == relatedRobotId));
                }

                _unitOfWork.Commit();
                result.Success = true;
                result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("UpdateSuccess"),
                    CultureHelper.GetCurrentCultureResourceValueByName("RobotTagAuth"));
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Etiket kullanıcı yetkisi güncellenirken bir hata alındı.", ex);
            }

            return result;
        }

        /// <summary>
        /// Replaces the tag's scenario links with the scenarios whose ids are non-zero in
        /// selectedIds.
        /// </summary>
        public Result UpdateRelatedScenarios(int id, int[] selectedIds)
        {
            var result = new Result();
            try
            {
                var tag =
                    _tagRepository.Single(
                        p => p.Id == id && p.IsDeleted == false);

                tag.Scenarios.Clear();
                // As with robots, the cleared state is saved before the new links are added.
                _unitOfWork.Commit();
                foreach (var relatedScenarioId in selectedIds)
                {
                    // A 0 entry is ignored, so [0] or an empty array leaves the tag with no
                    // scenarios.
                    if (relatedScenarioId != 0)
                    {
                        tag.Scenarios.Add(
                        _scenarioRepository.Single(
                            p => p.Id == relatedScenarioId));
                    }

                }

                _unitOfWork.Commit();
                result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("UpdateSuccess"), CultureHelper.GetCurrentCultureResourceValueByName("ScenarioTagAuth"));
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Etiket senaryo ilişkisi güncellenirken bir hata alındı.", ex);
            }

            return result;
        }

        /// <summary>
        /// Splits users into the tag's current owners and the users who could still be made owners.
        /// </summary>
        public Result<TagOwnerModel> GetOwnerList(int id)
        {
            var result = new Result<TagOwnerModel>();
            try
            {
                var existOwners = _tagRepository.Single(x => x.Id == id && x.IsDeleted == false)
                    .Users
                    .Where(p => p.IsDeleted.Equals(false) && p.IsActive.Equals(true))
                    .Select(p => new UserListModel
                    {
                        Id = p.Id,
                        EmailAddress = p.EmailAddress,
                        UserName = p.UserName,
                        FirstName = p.FirstName,
                        LastName = p.LastName
                    })
                    .ToList();

                // All non-deleted users are candidates, including inactive ones, so every active
                // owner listed above is present and can be removed from this list.
                var ownerList = _userRepository.GetQueryable()
                    .Where(p => p.IsDeleted.Equals(false))
                    .Select(p => new UserListModel
                    {
                        Id = p.Id,
                        EmailAddress = p.EmailAddress,
                        UserName = p.UserName,
                        FirstName = p.FirstName,
                        LastName = p.LastName
                    })
                    .ToList();

                foreach (var owner in existOwners)
                {
                    ownerList.Remove(ownerList.Single(p => p.Id == owner.Id));
                }

                result.Data = new TagOwnerModel
                {
                    Users = ownerList,
                    Owners = existOwners,
                };

                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Tag kullanıcı ilişkisi getirilirken bir hata alındı.", ex);
            }
            return result;
        }

        /// <summary>
        /// Replaces the tag's owners. It also adds the new owners to the tag's robots and removes
        /// dropped owners from its robots and scenarios, then notifies the selected ids.
        /// </summary>
        public Result UpdateOwners(int id, int[] selectedIds, string description)
        {
            var result = new Result();
            try
            {
                var tag = _tagRepository.Single(p => p.Id == id && p.IsDeleted == false);

                // Both queries are deferred, so they run again for each selected owner in the
                // loop. Only non-deleted robots and scenarios that carry this tag are affected.
                var robotsOfTag = _robotRepository.GetQueryable()
                                      .Where(p => p.Tags.Select(q => q.Id)
                                                         .Contains(tag.Id) && p.IsDeleted.Equals(false));

                var scenarioOfTag = _scenarioRepository.GetQueryable()
                    .Where(p => p.Tags.Select(q => q.Id).Contains(tag.Id) && p.IsDeleted.Equals(false));

                // The current active owners are captured before the set is cleared, because they
                // are needed to work out who was dropped.
                var removedUsers = tag.Users
                    .Where(p => p.IsDeleted.Equals(false) && p.IsActive.Equals(true))
                    .ToList();

                // The owner set is cleared and saved with the new set by the one commit below, so
                // the final owners are exactly the non-zero ids in selectedIds, and a failure
                // leaves the previous owners.
                tag.Users.Clear();

                List<string> ownerNames = new List<string>();

                // Example: owners were {5, 6} and selectedIds is [6, 8], so removedUsers becomes
                // {5}. After the loop the tag has users 6 and 8, each robot gains 6 and 8 where
                // missing and loses 5, and each scenario loses 5.
                removedUsers.RemoveAll(x => selectedIds.Contains(x.Id));

                foreach (var ownerId in selectedIds)
                {
                    if (ownerId != 0)
                    {
                        var owner = _userRepository.Single(p => p.Id == ownerId);

                        tag.Users.Add(owner);

                        if (owner != null)
                        {
                            ownerNames.Add(owner.FirstName + " " + owner.LastName);
                        }

                        // Robots gain each selected owner, skipping any already present. Dropped
                        // owners are removed once per selected owner, which has no further effect
                        // after the first pass.
                        foreach (var robot in robotsOfTag)
                        {
                            if (!robot.Owners.Contains(owner))
                            {
                                robot.Owners.Add(owner);
                            }

                            if (removedUsers.Count > 0)
                            {
                                foreach (var removedUser in removedUsers)
                                {
                                    robot.Owners.Remove(removedUser);
                                }
                            }
                        }

                        // Scenarios only lose dropped owners. Selected owners are not added to
                        // scenarios here.
                        foreach (var scenario in scenarioOfTag)
                        {
                            if (removedUsers.Count > 0)
                            {
                                foreach (var removedUser in removedUsers)
                                {
                                    scenario.Owners.Remove(removedUser);
                                }
                            }

                        }
                    }
                }

                // With no owner selected the loop above removes no one; dropped owners still
                // leave the tag's robots and scenarios.
                if (!selectedIds.Any(x => x != 0))
                {
                    foreach (var robot in robotsOfTag)
                    {
                        removedUsers.ForEach(removedUser => robot.Owners.Remove(removedUser));
                    }

                    foreach (var scenario in scenarioOfTag)
                    {
                        removedUsers.ForEach(removedUser => scenario.Owners.Remove(removedUser));
                    }
                }
                // This one commit saves the new tag owners together with all the robot and
                // scenario owner changes.
                _unitOfWork.Commit();

                var itemsDescription = tag.Name + " etiketinin kullanıcıları aşağıdaki gibi güncellendi " + Environment.NewLine + " " + string.Join(Environment.NewLine, ownerNames);

                // One email-type notification is created for each entry in selectedIds, listing
                // the names of the selected owners. Dropped owners get no notification. An error
                // here still reports failure after the commit.
                foreach (var userId in selectedIds)
                {
                    var notifyModel = new NotificationCreateUpdateModel
                    {
                        Type = NotifyType.Email,
                        Title = "Etiketler",
                        Description = itemsDescription,
                        Status = NotificationStatusType.Active,
                        UserId = userId,
                        NotificationCategoryName= "Etiketler"
                    };

                    _notificationService.Create(notifyModel);
                }

                result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("UpdateSuccess"), CultureHelper.GetCurrentCultureResourceValueByName("TagUserAuth"));
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Tag kullanıcı yetkisi güncellenirken bir hata alındı.", ex);
            }
            return result;
        }

        /// <summary>
        /// Splits definitions into those linked to the tag and the rest. Neither side filters by
        /// deletion.
        /// </summary>
        public Result<TagDefinitionModel> GetDefinitionList(int id)
        {
            var result = new Result<TagDefinitionModel>();
            try
            {
                var existDefinitions = _tagRepository.Single(x => x.Id == id && x.IsDeleted == false)
                    .Definitions
                    .Select(p => new DefinitionListModel
                    {
                        Id = p.Id,
                        Name = p.Name
                    })
                    .ToList();

                var definitionList = _definitionRepository.GetQueryable()
                    .Select(p => new DefinitionListModel
                    {
                        Id = p.Id,
                        Name = p.Name
                    })
                    .ToList();

                foreach (var relatedDefinition in existDefinitions)
                {
                    definitionList.Remove(definitionList.Single(p => p.Id == relatedDefinition.Id));
                }

                result.Data = new TagDefinitionModel
                {
                    Definitions = definitionList,
                    RelatedDefinitions = existDefinitions,
                };

                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Tag tanım yetkisi güncellenirken bir hata alındı.", ex);
            }

            return result;
        }

        /// <summary>
        /// Replaces the tag's definition links with the definitions in selectedIds.
        /// </summary>
        public Result UpdateDefinitions(int id, int[] selectedIds)
        {
            var result = new Result();
            try
            {
                // Unlike the other link editors, the tag is looked up with First and without a
                // deletion filter, so deleted tags can also be edited.
                var tag = _tagRepository.First(x => x.Id == id);
                tag.Definitions.Clear();
                _unitOfWork.Commit();

                // An empty array leaves the tag without definitions, because the clear has already
                // been committed and no second commit is needed.
                if (selectedIds.Length > 0)
                {
                    foreach (var definitionId in selectedIds)
                    {
                        var definition = _definitionRepository.Single(p => p.Id == definitionId);

                        tag.Definitions.Add(definition);
                    }

                    _unitOfWork.Commit();
                }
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
