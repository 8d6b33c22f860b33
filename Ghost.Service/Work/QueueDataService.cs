/*
 * Manages work queues and their items, robots, owners and attached files, reading and saving them
 * through repositories and one unit of work. Queues are never linked to users directly: each one
 * hangs off a tag, and the tag's Robots and Users collections act as the queue's robot and owner
 * lists. Listing and creation are scoped to the tags of the user in the work context. Every public
 * method catches its own exceptions, logs them and returns a Result whose Message carries either a
 * localized text or the exception message, so callers check Success rather than catching. Writes
 * only change tracked entities and their collections and rely on a later unit-of-work Commit to
 * persist them.
 */
using Ghost.Core;
using Ghost.Core.Data;
using Ghost.Core.Enums;
using Ghost.Core.Helpers;
using Ghost.Core.Logging;
using Ghost.Core.Paging;
using Ghost.Core.Types;
using Ghost.Entity.Work;
using Ghost.Model.Common;
using Ghost.Model.Robotic;
using Ghost.Model.Work;
using Ghost.Repository.Common;
using Ghost.Repository.Membership;
using Ghost.Repository.Robotic;
using Ghost.Repository.Work;
using Ghost.Service.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using Ghost.Model.Membership;

namespace Ghost.Service.Work
{
    public class QueueDataService : IQueueDataService
    {
        private readonly IQueueDataRepository _queueDataRepository;
        private readonly ILogManager _logManager;
        /// <summary>
        /// Commit saves whatever was changed on tracked entities; Create, UpdateRelatedRobots,
        /// UpdateOwners and CreateQueueDataFile only add to or clear navigation collections, so
        /// without this commit nothing they do is stored.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        private readonly IRobotRepository _robotRepository;
        private readonly ITagRepository _tagRepository;
        private readonly IUserRepository _userRepository;
        private readonly INotificationService _notificationService;
        /// <summary>
        /// Its CurrentUser.UserId is used to look up the user whose tags decide which queues are
        /// listed and which tag a queue may be created on or moved to.
        /// </summary>
        private readonly IWorkContext _workContext;
        private readonly IQueueDataFileRepository _queueDataFileRepository;

        public QueueDataService(IQueueDataRepository queueDataRepository, ILogManager logManager, IUnitOfWork unitOfWork, IRobotRepository robotRepository, ITagRepository tagRepository,
            IUserRepository userRepository, INotificationService notificationService, IWorkContext workContext, IQueueDataFileRepository queueDataFileRepository)
        {
            _queueDataRepository = queueDataRepository;
            _logManager = logManager;
            _unitOfWork = unitOfWork;
            _robotRepository = robotRepository;
            _tagRepository = tagRepository;
            _userRepository = userRepository;
            _notificationService = notificationService;
            _workContext = workContext;
            _queueDataFileRepository = queueDataFileRepository;
        }

        /// <summary>
        /// Builds the unpaged list of the current user's queues by walking that user's tags,
        /// gathering each tag's active, non-deleted queues and turning each queue into status
        /// counts.
        /// </summary>
        public Result<List<QueueDataListModel>> GetAll()
        {
            var result = new Result<List<QueueDataListModel>>();

            try
            {
                var queueDatas = new List<QueueData>();

                var user = _workContext.CurrentUser;

                // The user's tags give only ids here; each tag is loaded again from the tag
                // repository to reach its QueueDatas collection. If no user matches UserId, the
                // dereference throws and the catch below reports it.
                foreach (var tag in _userRepository.GetAll().FirstOrDefault(x => x.Id == user.UserId).Tags.ToList())
                {
                    var queues = _tagRepository.GetAll().Where(x => x.Id == tag.Id).FirstOrDefault().QueueDatas
                        .Where(x => !x.IsDeleted && x.IsActive).ToList();
                    if (queues != null && queues.Count != 0)
                    {
                        queueDatas.AddRange(queues);
                    }
                }

                // Counts come from each queue's items by status: for items New, New, Success,
                // PartialSuccess and Fail this gives RemainingItems 2, ComplatedItems 2,
                // ErrorItems 1 and TradedItems 0.
                var data = queueDatas.Select(x => new QueueDataListModel
                {
                    ID = x.Id,
                    Name = x.Name,
                    Description = x.Description,
                    TradedItems = x.QueueDataItems.Where(y => y.Status == QueueDataStatus.Traded).Count(),
                    ComplatedItems = x.QueueDataItems.Where(y => y.Status == QueueDataStatus.Success || y.Status == QueueDataStatus.PartialSuccess).Count(),
                    RemainingItems = x.QueueDataItems.Where(y => y.Status == QueueDataStatus.New).Count(),
                    ErrorItems = x.QueueDataItems.Where(y => y.Status == QueueDataStatus.Fail).Count()
                });
                result.Data = data.ToList();
                result.Message = "Kuyruk verilerinin tümü başarıyla alındı";
                result.Success = true;
            }
            catch (Exception e)
            {
                // Logged at Fatal level; Success is not set on this path and only the exception
                // message goes back to the caller.
                _logManager.Fatal("Kuyruk verilerini alırken bir hata oluştu", e, "");
                result.Message = e.Message;
            }

            return result;
        }

        /// <summary>
        /// Same gathering and counting as GetAll, then the list is sorted, filtered by searchText
        /// and cut to one page, so paging happens in memory after every queue of the user's tags
        /// has been loaded and counted.
        /// </summary>
        public Result<PageableModel<QueueDataListModel>> GetAllWithPagination(int pageNumber, int pageSize, string searchText)
        {
            var result = new Result<PageableModel<QueueDataListModel>>();

            try
            {
                var queueDatas = new List<QueueData>();

                var user = _workContext.CurrentUser;


                foreach (var tag in _userRepository.GetAll().FirstOrDefault(x => x.Id == user.UserId).Tags.ToList())
                {
                    var queues = _tagRepository.GetAll().Where(x => x.Id == tag.Id).FirstOrDefault().QueueDatas
                        .Where(x => !x.IsDeleted && x.IsActive).ToList();
                    if (queues != null && queues.Count != 0)
                    {
                        queueDatas.AddRange(queues);
                    }
                }
                // Sorting by ID before filtering and paging keeps page contents stable between
                // calls for the same data.
                var data = queueDatas.Select(x => new QueueDataListModel
                {
                    ID = x.Id,
                    Name = x.Name,
                    Description = x.Description,
                    TradedItems = x.QueueDataItems.Where(y => y.Status == QueueDataStatus.Traded).Count(),
                    ComplatedItems = x.QueueDataItems.Where(y => y.Status == QueueDataStatus.Success || y.Status == QueueDataStatus.PartialSuccess).Count(),
                    RemainingItems = x.QueueDataItems.Where(y => y.Status == QueueDataStatus.New).Count(),
                    ErrorItems = x.QueueDataItems.Where(y => y.Status == QueueDataStatus.Fail).Count()
                }).OrderBy(p => p.ID).ToList();

                // An empty or null searchText skips filtering. The ID matches as a substring of
                // its decimal text, so "12" matches queues 12, 112 and 120; Name and Description
                // match case-insensitively through ToLower, and a null Description is treated as
                // an empty string.
                if (!string.IsNullOrEmpty(searchText))
                {
                    data = data.Where(p => p.ID.ToString().Contains(searchText)
                    || p.Name.ToLower().Contains(searchText.ToLower())
                    || (p.Description ?? "").ToLower().Contains(searchText.ToLower())).ToList();
                }

                var response = new PageableModel<QueueDataListModel>();
                // pageNumber comes in one-based and is shifted down by one, so page 1 from the
                // caller reaches PagedList as 0.
                var pagination = new PagedList<QueueDataListModel>(data, pageNumber - 1, pageSize);
                response.LoadPagedList(pagination);

                result.Data = response;
                result.Success = true;
                result.Message = "Kuyruk verilerinin tümü başarıyla alındı";
            }
            catch (Exception e)
            {
                _logManager.Fatal("Kuyruk verilerini alırken bir hata oluştu", e, "");
                result.Message = e.Message;
            }
            return result;
        }

        /// <summary>
        /// Maps one active, non-deleted queue to the edit model; the queue's first tag supplies
        /// TagId.
        /// </summary>
        public Result<QueueDataUpdateModel> Get(int queueId)
        {
            var result = new Result<QueueDataUpdateModel>();

            try
            {
                var queueDataModel = new QueueDataUpdateModel();

                // Single throws when no active, non-deleted queue has this id, which ends in the
                // catch with a failed result.
                var queueData = _queueDataRepository.Single(p => p.Id.Equals(queueId) && p.IsDeleted == false && p.IsActive == true);

                queueDataModel.ID = queueData.Id;
                queueDataModel.QueueName = queueData.Name;
                queueDataModel.Description = queueData.Description;
                queueDataModel.AutoRetry = queueData.AutoRetry;
                // A null MaxAttemptNumber is returned as 0 in the model.
                queueDataModel.MaxAttemptNumber = queueData.MaxAttemptNumber.GetValueOrDefault();
                // Throws if the queue has no tags, since FirstOrDefault then yields null.
                queueDataModel.TagId = queueData.Tags.FirstOrDefault().Id;
                queueDataModel.ColumnName = queueData.ColumnName;

                result.Data = queueDataModel;
                result.Message = "Kuyruk bilgisi başarıyla alındı.";
                result.Success = true;
            }
            catch (Exception e)
            {
                result.Message = e.Message;
                _logManager.Fatal("Kuyruk bilgisi alınamadı!!!", e, "");
            }

            return result;
        }

        /// <summary>
        /// Checks run in order and each failure returns at once: a zero TagId, a tag the current
        /// user does not hold, a name already used by an active queue, then a tag with no users.
        /// Only when all pass is the queue created.
        /// </summary>
        public Result Create(QueueDataCreateModel model)
        {
            var result = new Result();

            try
            {
                // TagId 0 means no tag was chosen, so the request is rejected before any lookup.
                if (model.TagId == 0)
                {
                    result.Success = false;
                    result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("CreateQueueError"));
                    return result;
                }

                var user = _workContext.CurrentUser;

                // The tag must be one of the current user's own tags and be active and not
                // deleted; any other id, even a real tag, gives the permission error.
                var tag = _userRepository.GetAll().FirstOrDefault(x => x.Id == user.UserId).Tags.Where(x => x.Id == model.TagId && !x.IsDeleted && x.IsActive).FirstOrDefault();

                if (tag == null)
                {
                    result.Success = false;
                    result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("TagPermissionError"));
                    return result;
                }

                // Names are compared with List.Contains, so the match is exact and case-sensitive:
                // "Orders" blocks another "Orders" but not "orders". Deleted or inactive queues
                // free their names for reuse.
                var checkExistQueue = _queueDataRepository.GetAll().Where(x => !x.IsDeleted && x.IsActive).Select(x => x.Name).ToList();

                if (checkExistQueue.Contains(model.QueueName))
                {
                    result.Success = false;
                    result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("IfExistQueueName"));
                    return result;
                }

                // A tag with no users is refused because owners are read from the tag's Users, so
                // the new queue would have no owner.
                if (tag.Users == null || tag.Users.Count == 0)
                {
                    result.Success = false;
                    result.Message = "Atanan etikette kullanıcı bulunmadığı için kuyruk oluşturulamadı.";
                    return result;
                }
                else
                {
                    var queueData = new QueueData()
                    {
                        Name = model.QueueName,
                        Description = model.Description,
                        AutoRetry = model.AutoRetry,
                        MaxAttemptNumber = model.MaxAttemptNumber,
                        ColumnName = model.ColumnName,
                    };

                    // The queue is not added through the queue repository; attaching it to the
                    // tag's QueueDatas collection is what makes the commit insert it and link it
                    // to that tag.
                    tag.QueueDatas.Add(queueData);
                    _unitOfWork.Commit();

                    result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("CreateSuccess"), CultureHelper.GetCurrentCultureResourceValueByName("QueueData"));
                    result.Success = true;
                }
            }
            catch (Exception e)
            {
                result.Success = false;
                result.Message = e.Message;
                _logManager.Error("Kuyruk eklenirken bir hata alındı.", e, "");
            }

            return result;
        }

        public Result Update(QueueDataUpdateModel model)
        {
            var result = new Result();

            try
            {
                // Loads the queue to edit; Single throws for an unknown, deleted or inactive id.
                var queueData = _queueDataRepository.Single(p => p.Id.Equals(model.ID) && p.IsDeleted == false && p.IsActive == true);
                // As in Create, the queue goes only to a tag of the current user.
                var tags = _userRepository.GetAll().FirstOrDefault(x => x.Id == _workContext.CurrentUser.UserId).Tags.Where(x => x.Id == model.TagId && !x.IsDeleted && x.IsActive);

                if (!tags.Any())
                {
                    result.Success = false;
                    result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("TagPermissionError"));
                    return result;
                }

                queueData.Name = model.QueueName;
                queueData.Description = model.Description;
                queueData.AutoRetry = model.AutoRetry;
                queueData.MaxAttemptNumber = model.MaxAttemptNumber;
                // ColumnName can only be set once: if the stored value is "Email" and the model
                // sends "Phone", it stays "Email"; the model value is used only when the stored
                // one is null.
                queueData.ColumnName = queueData.ColumnName != null ? queueData.ColumnName : model.ColumnName;
                // Tags are replaced rather than added to, so after an update the queue belongs to
                // exactly one tag, the one chosen in the model.
                queueData.Tags.Clear();
                queueData.Tags.Add(tags.FirstOrDefault());

                // Update and Commit both run only after the tag check passed, so a permission
                // failure leaves the queue unchanged.
                _queueDataRepository.Update(queueData);
                _unitOfWork.Commit();

                result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("UpdateQueueDataSuccess"), CultureHelper.GetCurrentCultureResourceValueByName("QueueDataInformation"));
                result.Success = true;
            }
            catch (Exception e)
            {
                result.Message = e.Message;
                _logManager.Error("Kuyruk bilgileri güncellenemedi!", e, "");
            }

            return result;
        }

        /// <summary>
        /// Soft delete: the row stays and is hidden by the IsDeleted and IsActive filters used
        /// everywhere else in this class.
        /// </summary>
        public Result Delete(int queueId)
        {
            var result = new Result();

            try
            {
                // Only an active, non-deleted queue is found, so deleting the same id twice throws
                // on the second call and returns a failed result.
                var queueData = _queueDataRepository.Single(p => p.Id.Equals(queueId) && p.IsDeleted == false && p.IsActive == true);

                queueData.IsDeleted = true;
                queueData.IsActive = false;

                _queueDataRepository.Update(queueData);
                _unitOfWork.Commit();

                result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("DeleteQueueDataSuccess"), CultureHelper.GetCurrentCultureResourceValueByName("QueueInformation"));
                result.Success = true;
            }
            catch (Exception e)
            {
                result.Message = e.Message;
                _logManager.Error("Kuyruk silinemedi!", e, "");
            }

            return result;
        }

        /// <summary>
        /// Builds two robot lists for a queue: RelatedRobots, made of robots named on the queue's
        /// items plus the robots of its first tag, and Robots, holding every other non-deleted
        /// robot.
        /// </summary>
        public Result<QueueDataRobotModel> GetRobotList(int queueID)
        {
            var result = new Result<QueueDataRobotModel>();

            try
            {
                var relatedRobots = new List<RobotListModel>();
                // A missing queue leaves null here and the next line throws into the catch.
                var queue = _queueDataRepository.GetAll().Where(x => x.Id == queueID && !x.IsDeleted && x.IsActive).FirstOrDefault();
                var queueDataItems = queue.QueueDataItems.Where(d => !d.IsDeleted && d.IsActive);
                // ProcessingRobot holds a robot label rather than an id; it is matched against
                // labels rebuilt as "Robot-" + Id + "-" + Name, so robot 7 named Alpha matches
                // "Robot-7-Alpha".
                var processingRobots = queueDataItems.Select(q => q.ProcessingRobot);

                foreach (var robot in processingRobots)
                {
                    // Skips labels already added, so a robot named on many items is looked up
                    // once.
                    if (!relatedRobots.Any(x => ("Robot-" + x.Id + "-" + x.Name).Equals(robot)))
                    {
                        // Labels with no matching active, non-deleted robot, including a robot
                        // renamed since the item was processed, give null and are left out.
                        var rob = _robotRepository.GetAll().Where(x => ("Robot-" + x.Id + "-" + x.Name).Equals(robot) && !x.IsDeleted && x.IsActive).Select(y => new RobotListModel
                        {
                            Id = y.Id,
                            Machine = y.Machine,
                            Name = y.Name
                        }).FirstOrDefault();

                        if (rob != null)
                        {
                            relatedRobots.Add(rob);
                        }
                    }
                }

                // Tag robots are added after item robots and only when their Id is not yet
                // present, so each robot appears once in RelatedRobots.
                var robotsInTag = queue.Tags.FirstOrDefault().Robots.Where(x => !x.IsDeleted).ToList();
                foreach (var tagRob in robotsInTag)
                {
                    if (!relatedRobots.Any(x => x.Id.Equals(tagRob.Id)))
                    {
                        var rel = new RobotListModel()
                        {
                            Id = tagRob.Id,
                            Machine = tagRob.Machine,
                            Name = tagRob.Name
                        };

                        relatedRobots.Add(rel);
                    }
                }

                // Robots holds non-deleted robots whether active or not, so every related robot is
                // expected to be in it.
                var robots = _robotRepository.GetQueryable().Where(p => p.IsDeleted == false).Select(p => new RobotListModel
                {
                    Id = p.Id,
                    Name = p.Name
                })
                .ToList();

                foreach (var relatedRobot in relatedRobots)
                {
                    // Single throws if a related robot is not in the list, which fails the whole
                    // call through the catch.
                    robots.Remove(robots.Single(p => p.Id == relatedRobot.Id));
                }

                var resultModel = new QueueDataRobotModel
                {
                    Robots = robots.ToList(),
                    RelatedRobots = relatedRobots.ToList()
                };
                result.Data = resultModel;

                result.Success = true;
            }
            catch (Exception e)
            {
                result.Success = false;
                result.Message = e.Message;
                _logManager.Error("Etiket robot ilişkisi getirilirken bir hata alındı.", e, "");
            }
            return result;
        }

        /// <summary>
        /// Replaces the robots of the queue's first tag with the robots whose ids are in
        /// selectedIds; since the tag can carry other queues, they see the change too.
        /// </summary>
        public Result UpdateRelatedRobots(int id, int[] selectedIds)
        {
            var result = new Result();
            try
            {
                var tag = _queueDataRepository.GetAll().Where(x => x.Id == id && x.IsActive && !x.IsDeleted).FirstOrDefault().Tags.FirstOrDefault();

                // The clear is committed on its own before the new robots are added, so an
                // exception while adding leaves the tag with no robots.
                tag.Robots.Clear();

                _unitOfWork.Commit();

                foreach (var relatedRobotId in selectedIds)
                {
                    // Single throws on an id with no robot; ids are not checked for being deleted
                    // or inactive here.
                    tag.Robots.Add(_robotRepository.Single(p => p.Id == relatedRobotId));
                }

                _unitOfWork.Commit();

                result.Success = true;
                result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("UpdateSuccess"), CultureHelper.GetCurrentCultureResourceValueByName("RobotTagAuth"));
            }
            catch (Exception e)
            {
                result.Success = false;
                result.Message = e.Message;
                _logManager.Error("Kuyruk robot yetkisi güncellenirken bir hata alındı.", e, "");
            }
            return result;
        }

        /// <summary>
        /// Owners are the active, non-deleted users of the queue's first non-deleted tag; Users is
        /// every other active, non-deleted user, for the caller to pick from.
        /// </summary>
        public Result<QueueDataOwnerModel> GetOwnerList(int id)
        {
            var result = new Result<QueueDataOwnerModel>();

            try
            {
                // The tag is picked by the first non-deleted entry rather than the first entry as
                // in GetRobotList and UpdateRelatedRobots.
                var tag = _queueDataRepository.GetAll().Where(x => x.Id == id && x.IsActive && !x.IsDeleted).FirstOrDefault().Tags
                    .Where(x => !x.IsDeleted).FirstOrDefault();

                var owners = tag.Users
                    .Where(x => !x.IsDeleted && x.IsActive)
                    .ToList()
                    .Select(p => new UserListModel { Id = p.Id, EmailAddress = p.EmailAddress, UserName = p.UserName, FirstName = p.FirstName, LastName = p.LastName })
                    .ToList();

                var users = _userRepository.GetQueryable().Where(p => p.IsDeleted.Equals(false) && p.IsActive == true).Select(p => new UserListModel { Id = p.Id, EmailAddress = p.EmailAddress, UserName = p.UserName, FirstName = p.FirstName, LastName = p.LastName }).ToList();

                foreach (var owner in owners)
                {
                    // Both lists share the same active, non-deleted filter, so each owner is found
                    // in users; a duplicate Id in users would make Single throw.
                    users.Remove(users.Single(p => p.Id == owner.Id));
                }

                var ownerData = new QueueDataOwnerModel
                {
                    Users = users.ToList(),
                    Owners = owners
                };

                result.Data = ownerData;
                result.Success = true;
            }
            catch (Exception e)
            {
                result.Success = false;
                result.Message = e.Message;
                _logManager.Error("Tag kullanıcı ilişkisi getirilirken bir hata alındı.", e, "");
            }
            return result;
        }

        public Result UpdateOwners(int id, int[] selectedIds)
        {
            var result = new Result();
            try
            {
                // Finds the tag the same way as GetOwnerList, so owners read and written there
                // refer to one tag.
                var tag = _queueDataRepository.GetAll().Where(x => x.Id == id && x.IsActive && !x.IsDeleted).FirstOrDefault().Tags
                    .Where(x => !x.IsDeleted).FirstOrDefault();

                // The clear is saved with the new owners by the one commit below, so a failure
                // leaves the previous owners.
                tag.Users.Clear();

                foreach (var ownerId in selectedIds)
                {
                    // Single throws on an id with no user, before Commit runs.
                    tag.Users.Add(_userRepository.Single(p => p.Id == ownerId));
                }

                _unitOfWork.Commit();

                result.Success = true;
                result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("UpdateSuccess"), CultureHelper.GetCurrentCultureResourceValueByName("TagUserAuth"));
            }
            catch (Exception e)
            {
                result.Success = false;
                result.Message = e.Message;
                _logManager.Error("Kuyruk kullanıcı yetkisi güncellenirken bir hata alındı.", e, "");
            }
            return result;
        }

        /// <summary>
        /// Resolves a queue id from its name and column together; both must match exactly, and the
        /// first active, non-deleted match wins.
        /// </summary>
        public Result<int> GetQueueInfo(string name, string columnName)
        {
            var result = new Result<int>();

            try
            {
                var queue = _queueDataRepository.GetAll().Where(x => x.Name == name && x.ColumnName == columnName && !x.IsDeleted && x.IsActive).FirstOrDefault();

                // Not finding a queue is a normal failed result with a message, not an exception.
                if (queue != null)
                {
                    result.Data = queue.Id;
                    result.Success = true;
                    result.Message = "Kuyruk ID bilgisi başarıyla getirildi.";
                }
                else
                {
                    result.Success = false;
                    result.Message = "Kuyruk ID bilgisi getirilemedi.";
                }
            }
            catch (Exception e)
            {
                result.Success = false;
                result.Message = e.Message;
                _logManager.Error("Kuyruk bulunurken bir hata alındı.", e, "");
            }
            return result;
        }

        public Result<List<QueueDataFileListModel>> GetQueueDataFiles(int id)
        {
            var result = new Result<List<QueueDataFileListModel>>();

            try
            {
                // Files of a deleted or inactive queue are not returned; Single throws and the
                // call fails.
                var queue = _queueDataRepository.Single(x => x.Id == id && !x.IsDeleted && x.IsActive == true);

                // Only files not marked deleted are listed, mapped to id, name and path.
                var queueDataFiles = queue.QueueDataFiles
                    .Where(p => p.IsDeleted.Equals(false))
                    .Select(p => new QueueDataFileListModel { FileId = p.FileId, FileName = p.FileName, FilePath = p.FilePath })
                    .ToList();

                result.Data = queueDataFiles;
                result.Success = true;
            }
            catch (Exception e)
            {
                result.Success = false;
                result.Message = e.Message;
                _logManager.Error("Kuyruk dosya listesi getirilirken bir hata alındı.", e, "");
            }
            return result;
        }

        public Result CreateQueueDataFile(int queueId, List<QueueDataFileListModel> fileDetails)
        {
            var result = new Result();

            try
            {
                // Files can only be attached to an active, non-deleted queue.
                var queueData = _queueDataRepository.Single(p => p.Id == queueId && p.IsDeleted.Equals(false) && p.IsActive.Equals(true));

                foreach (var item in fileDetails)
                {
                    var queueDataFile = new QueueDataFile()
                    {
                        FileId = item.FileId,
                        FileName = item.FileName,
                        FilePath = item.FilePath,
                    };
                    // Files are added to the queue's collection and stored together by one Commit,
                    // so either all are saved or none; an empty fileDetails list commits nothing
                    // and still reports success.
                    queueData.QueueDataFiles.Add(queueDataFile);
                }

                _unitOfWork.Commit();

                result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("UploadSuccess"), CultureHelper.GetCurrentCultureResourceValueByName("QueueDataFiles"));
                result.Success = true;
            }
            catch (Exception e)
            {
                result.Success = false;
                result.Message = e.Message;
                _logManager.Error("Dosya eklenirken bir hata alındı.", e, "");
            }

            return result;
        }

        public Result<QueueDataFileListModel> GetFileDetails(Guid fileId)
        {
            var result = new Result<QueueDataFileListModel>();

            try
            {
                // Looks the file up by its Guid alone, not through its queue, so it is found even
                // if the queue was deleted, as long as the file row is not.
                var fileData = _queueDataFileRepository.Single(p => p.FileId == fileId && p.IsDeleted.Equals(false));
                var data = new QueueDataFileListModel { FileId = fileData.FileId, FileName = fileData.FileName, FilePath = fileData.FilePath };

                result.Data = data;
                result.Success = true;
            }
            catch (Exception e)
            {
                result.Success = false;
                result.Message = e.Message;
                _logManager.Error("Dosya detaylarını getirme sırasında hata meydana geldi!", e, "");
            }

            return result;
        }

        /// <summary>
        /// Resolves a queue by name only, returning its id, name and column; the first active,
        /// non-deleted match wins, and no match gives a failed result without an exception.
        /// </summary>
        public Result<QueueDataListModel> GetQueue(string name)
        {
            var result = new Result<QueueDataListModel>();

            try
            {
                var queue = _queueDataRepository.GetAll().Where(x => x.Name == name && x.IsActive && !x.IsDeleted).FirstOrDefault();

                if (queue != null)
                {
                    var data = new QueueDataListModel()
                    {
                        ID = queue.Id,
                        Name = queue.Name,
                        Column = queue.ColumnName
                    };

                    result.Data = data;
                    result.Success = true;
                    result.Message = "Kuyruk bilgisi başarıyla getirildi.";
                }
                else
                {
                    result.Success = false;
                    result.Message = "Kuyruk bilgisi getirilemedi.";
                }
            }
            catch (Exception e)
            {
                result.Success = false;
                result.Message = e.Message;
                _logManager.Error("Kuyruk bulunurken bir hata alındı.", e, "");
            }
            return result;
        }
    }
}
