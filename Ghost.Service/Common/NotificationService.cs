/*
 * Stores per-user notifications and reads them back, scoped either to a passed user id or to the
 * user in the work context. Create finds the user and optional robot, then tests a fixed order of
 * notification categories. It saves a row only when a matching category is active for that user,
 * and emails the user when their mail setting asks for it. Deletion goes through two paths:
 * repository deletes joined in one unit-of-work commit, or a raw SQL statement on the tenant's
 * database. Every read projects rows into NotificationListModel and wraps the outcome in a Result.
 */
using Ghost.Core;
using Ghost.Core.Logging;
using Ghost.Core.Paging;
using Ghost.Core.Types;
using Ghost.Entity.Messaging;
using Ghost.Entity.Robotic;
using Ghost.Model.Common;
using Ghost.Model.Common.Notification;
using Ghost.Repository.Messaging;
using Ghost.Repository.Membership;
using Ghost.Repository.Robotic;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Ghost.Core.Data;
using Ghost.Core.Helpers;
using Ghost.Core.Enums;
using Ghost.Core.Communication;

namespace Ghost.Service.Common
{
    /// <summary>
    /// Each public method catches its own exceptions inside its try block and turns them into
    /// Success false plus the exception message, after logging them. Lookups placed before a try
    /// block are not covered and can still throw to the caller.
    /// </summary>
    public class NotificationService : INotificationService
    {
        private readonly INotificationRepository _notificationRepository;
        private readonly IUserRepository _userRepository;
        private readonly IRobotRepository _robotRepository;
        /// <summary>
        /// Supplies the current user's id; every read and delete that takes no user id argument is
        /// limited to that user.
        /// </summary>
        private readonly IWorkContext _workContext;
        /// <summary>
        /// Gives the tenant name used to build the connection string for the raw SQL delete in
        /// UpdateAllNotificationStatus.
        /// </summary>
        private readonly ITenantManager _tenantManager;
        /// <summary>
        /// Saves the pending repository changes; Create and UpdateNotificationStatus stage their
        /// changes first and then commit once.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogManager _logManager;
        private readonly IEmailSender _emailSender;
        public NotificationService(INotificationRepository notificationRepository, IUserRepository userRepository, IUnitOfWork unitOfWork, ILogManager logManager,
            IEmailSender emailSender, IRobotRepository robotRepository, IWorkContext workContext, ITenantManager tenantManager)
        {
            _notificationRepository = notificationRepository;
            _userRepository = userRepository;
            _robotRepository = robotRepository;
            _unitOfWork = unitOfWork;
            _logManager = logManager;
            _emailSender = emailSender;
            _workContext = workContext;
            _tenantManager = tenantManager;
        }
        /// <summary>
        /// The three branches are tried in order, and each returns after saving, so at most one row
        /// is created per call. A title containing "Robot uyandı" or "Robot kapandı" also contains
        /// "Robot". When the "Robot Uyandı - Kapandı" category is inactive, such a title drops to
        /// the "Robotlar" check. If that also fails, it drops to model.NotificationCategoryName.
        /// When no active category matches, nothing is stored and Data stays 0.
        /// </summary>
        public Result<int> Create(NotificationCreateUpdateModel model)
        {
            var result = new Result<int>();

            // A UserId of 0 skips the query entirely, and soft-deleted users are never matched;
            // both give null, which ends the call below. This lookup sits outside the try block,
            // so its exceptions reach the caller.
            var user = model.UserId != 0 ?
          _userRepository.GetQueryable().Where(p => p.Id == model.UserId && p.IsDeleted.Equals(false)).FirstOrDefault() : null;

            // The robot is optional: an id of 0, an unknown id or a soft-deleted robot leaves it
            // null, and the notification is then saved with no robot.
            var robot = model.RobotId != 0 ? _robotRepository.GetQueryable().Where(p => p.Id == model.RobotId && p.IsDeleted.Equals(false)).FirstOrDefault() : null;

            try
            {
                // Without a user there is nowhere to attach the notification, so the call returns
                // with Data 0 and Success left as it was constructed.
                if (user == null)
                {
                    result.Data = 0;
                    return result;
                }

                // This is a substring match on the title and is case-sensitive, so "robot uyandı"
                // in lower case does not take this branch.
                if (model.Title.Contains("Robot uyandı") || model.Title.Contains("Robot kapandı"))
                {
                    if (user.NotificationCategories.Any(p => p.Name == "Robot Uyandı - Kapandı" && p.IsActive))
                    {
                        var notification = new Entity.Messaging.Notification
                        {
                            Description = model.Description,
                            Status = NotificationStatusType.NewNotification,
                            Title = model.Title,
                            Type = model.Type,
                            User = user,
                            Robot = robot
                        };

                        _notificationRepository.Add(notification);
                        // The commit comes before the email and before notification.Id is read
                        // into Data, so Data carries the id after the row has been written. If
                        // Send then throws, the row stays saved, but the catch reports Success
                        // false and Data 0.
                        _unitOfWork.Commit();

                        if (user != null && user.SendNotificationsByMail)
                        {
                            // The body is the local time in day.month.year hours:minutes:seconds
                            // form, then " - ", then the description. The subject is the title and
                            // description joined by " - ".
                            var body = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss") + " - " + model.Description;

                            _emailSender.Send(Assets.MailFrom, Assets.MailPassword, "RPA-Notification",
                                            Assets.SmtpAdress, Assets.SmtpPort, true, user.EmailAddress, "", model.Title + " - " + model.Description, body,
                                            Priority.Normal, null, false);
                        }

                        result.Success = true;
                        result.Data = notification.Id;
                        return result;
                    }
                }

                // Titles that reach this check and contain "Robot" anywhere fall under the
                // "Robotlar" category. A title like "Robot uyandı" for a user with only "Robotlar"
                // active ends up being saved here.
                if (model.Title.Contains("Robot"))
                {
                    if (user.NotificationCategories.Any(p => p.Name == "Robotlar" && p.IsActive))
                    {
                        var notification = new Entity.Messaging.Notification
                        {
                            Description = model.Description,
                            Status = NotificationStatusType.NewNotification,
                            Title = model.Title,
                            Type = model.Type,
                            User = user,
                            Robot = robot
                        };

                        _notificationRepository.Add(notification);
                        _unitOfWork.Commit();

                        if (user != null && user.SendNotificationsByMail)
                        {
                            var body = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss") + " - " + model.Description;

                            _emailSender.Send(Assets.MailFrom, Assets.MailPassword, "RPA-Notification",
                                            Assets.SmtpAdress, Assets.SmtpPort, true, user.EmailAddress, "", model.Title + " - " + model.Description, body,
                                            Priority.Normal, null, false);
                        }

                        result.Success = true;
                        result.Data = notification.Id;
                        return result;
                    }
                }

                // This is the fallback for all other titles: the category name comes from the
                // caller, and only an active category with that exact name lets the row be saved.
                if (user.NotificationCategories.Any(p => p.Name == model.NotificationCategoryName && p.IsActive))
                {
                    var notification = new Entity.Messaging.Notification
                    {
                        Description = model.Description,
                        Status = NotificationStatusType.NewNotification,
                        Title = model.Title,
                        Type = model.Type,
                        User = user,
                        Robot = robot
                    };

                    _notificationRepository.Add(notification);
                    _unitOfWork.Commit();

                    if (user != null && user.SendNotificationsByMail)
                    {
                        var body = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss") + " - " + model.Description;

                        // Unlike the two robot branches, this one uses only the title as the mail
                        // subject; the description appears only in the body.
                        _emailSender.Send(Assets.MailFrom, Assets.MailPassword, "RPA-Notification",
                                        Assets.SmtpAdress, Assets.SmtpPort, true, user.EmailAddress, "", model.Title, body,
                                        Priority.Normal, null, false);
                    }

                    result.Success = true;
                    result.Data = notification.Id;
                }

            }
            catch (Exception ex)
            {
                // Data is reset to 0 even when the failure happened after the commit, so callers
                // cannot tell a saved-but-unmailed notification from a failed one.
                result.Success = false;
                result.Message = ex.Message;
                result.Data = 0;
                _logManager.Error("Kullanıcı notifikasyonu eklenirken bir hata alındı.", ex, "");
            }

            return result;
        }
        /// <summary>
        /// Each selected notification owned by the current user is deleted, not updated. Ids that
        /// belong to other users or match nothing are skipped.
        /// </summary>
        public Result UpdateNotificationStatus(int[] selectedIds)
        {
            var result = new Result();
            // An empty array is not rejected: the loop does nothing, the commit runs with no
            // changes, and the call reports success.
            if (selectedIds == null)
            {
                result.Success = false;
                result.Message = "Hiç bir değer seçilmedi.";
                return result;
            }
            try
            {
                var currentUserId = _workContext.CurrentUser.UserId;
                foreach (var id in selectedIds)
                {
                    // The owner check lives in the predicate, so a caller cannot delete another
                    // user's notification by passing its id.
                    var notification = _notificationRepository.First(p => p.Id.Equals(id) && p.User.Id == currentUserId);
                    if (notification != null)
                    {
                        _notificationRepository.Delete(notification);
                    }
                }

                // A single commit after the loop saves all the deletes together, so a failure here
                // saves none of them.
                _unitOfWork.Commit();
                result.Message = "Notifikasyon durumu başarıyla güncellendi.";
                result.Success = true;
            }
            catch (Exception exp)
            {
                result.Success = false;
                result.Message = exp.Message;
                _logManager.Error("Notifikasyon durumu güncellenirken bir hata alındı.", exp, "");
            }
            return result;
        }

        /// <summary>
        /// This removes every notification row of the current user, whatever its status, through a
        /// direct SQL statement on the tenant's database connection.
        /// </summary>
        public Result UpdateAllNotificationStatus()
        {
            var result = new Result();
            try
            {
                // The connection is opened for the current tenant's database and disposed when the
                // using block ends, after the single delete has run.
                using (var _ado = new AdoHelper(ConnectionStringHelper.GetForTenantDatabaseIfExist(_tenantManager.GetTenantName()), 300))
                {
                    string deleteQuery = string.Format("delete [dbo].[Notifications] where User_Id={0}", _workContext.CurrentUser.UserId);
                    _ado.ExecNonQuery(deleteQuery);
                }

                // This commit does not cover the SQL delete, which was already sent on its own
                // connection; it only saves changes pending in the unit of work.
                _unitOfWork.Commit();
                result.Message = "Notifikasyon durumu başarıyla güncellendi.";
                result.Success = true;
            }
            catch (Exception exp)
            {
                result.Success = false;
                result.Message = exp.Message;
                _logManager.Error("Notifikasyon durumu güncellenirken bir hata alındı.", exp, "");
            }
            return result;
        }
        /// <summary>
        /// The pageNumber is 1-based: page 2 with pageSize 10 is passed to PagedList as index 1.
        /// Only NewNotification rows of the given user are listed.
        /// </summary>
        public Result<PageableModel<NotificationListModel>> GetNotifications(int userID, int pageNumber, int pageSize, string searchText)
        {
            var result = new Result<PageableModel<NotificationListModel>>();
            // A null search becomes an empty string and skips filtering. Percent-escaped input is
            // decoded first, so "robot%20off" searches for "robot off"; the text is then
            // lower-cased to match the lower-cased columns.
            searchText = Uri.UnescapeDataString(searchText ?? "").ToLower();
            try
            {
                var query = _notificationRepository.GetQueryable()
                    .Include(p => p.User)
                    .Where(p => p.Status == NotificationStatusType.NewNotification && p.User.Id == userID);
                 
                if (!string.IsNullOrEmpty(searchText))
                {
                    // The text can match the title, description, type name or the date rendered as
                    // a string, and any one match keeps the row.
                    query = query.Where(p => p.Title.ToLower().Contains(searchText) || p.Description.ToLower().Contains(searchText)
                    || p.Type.ToString().ToLower().Contains(searchText) || p.InsertedDate.ToString().ToLower().Contains(searchText));
                }

                // ToList pulls every matching row, newest first, before paging, so the page is cut
                // from the full in-memory list.
                var notificationListModel = query.Select(notification => new NotificationListModel
                {
                    Id = notification.Id,
                    Title = notification.Title,
                    Description = notification.Description,
                    InsertedDate = notification.InsertedDate,
                    Status = notification.Status,
                    Type = notification.Type,
                    UserId = notification.User.Id,
                    IsActive = notification.IsActive
                }).OrderByDescending(p => p.InsertedDate).ToList();

                var list = new PageableModel<NotificationListModel>();
                var pageList = new PagedList<NotificationListModel>(notificationListModel, pageNumber - 1, pageSize);
                list.LoadPagedList(pageList);

                result.Data = list;
                result.Success = true;
            }
            catch (Exception exp)
            {
                result.Success = false;
                result.Message = exp.Message;
                _logManager.Error("Notificationlar bulunurken bir hata alındı.", exp, "");
            }

            return result;
        }

        /// <summary>
        /// Unlike GetNotifications, the status comes from the caller and there is no search or
        /// paging: every matching row for the user comes back, newest first.
        /// </summary>
        public Result<List<NotificationListModel>> GetUserNotifications(int userID, NotificationStatusType status)
        {
            var result = new Result<List<NotificationListModel>>();
            try
            {
                var query = _notificationRepository.GetQueryable()
                    .Include(p => p.User)
                    .Include(p => p.Robot)
                    .Where(p => p.Status == status && p.User.Id == userID)
                    .OrderByDescending(p => p.InsertedDate);

                result.Data = query.Select(notification => new NotificationListModel
                {
                    Id = notification.Id,
                    Title = notification.Title,
                    Description = notification.Description,
                    Status = notification.Status,
                    Type = notification.Type,
                    UserId = notification.User.Id,
                    IsActive = notification.IsActive,
                    InsertedDate = notification.InsertedDate
                }).ToList();
                result.Success = true;
            }
            catch (Exception exp)
            {
                result.Success = false;
                result.Message = exp.Message;
                _logManager.Error("Notificationlar bulunurken bir hata alındı.", exp, "");
            }

            return result;
        }

        /// <summary>
        /// All rows of the current user with the given status are loaded into memory. They are
        /// counted, and then only the newest recordCount are kept.
        /// </summary>
        public Result<List<NotificationListModel>> GetUserHeaderNotifications(NotificationStatusType status, int recordCount)
        {
            var result = new Result<List<NotificationListModel>>();
            try
            {
                List<Notification> list = _notificationRepository.GetQueryable().Include(p => p.User)
                    .Where(p => p.Status == status && p.User.Id == _workContext.CurrentUser.UserId).ToList();

                // The count is taken before Take, so it reflects every matching row. For example,
                // 25 rows with recordCount 5 return 5 items, each with TotalRecords 25.
                int totalCount = list.Count();

                // With a recordCount of 0 or less, Take yields nothing, and the result is an empty
                // list that still reports success.
                var notifications = list.OrderByDescending(p => p.InsertedDate).Take(recordCount);

                result.Data = notifications.Select(notification => new NotificationListModel
                {
                    Id = notification.Id,
                    Title = notification.Title,
                    Description = notification.Description,
                    Type = notification.Type,
                    InsertedDate = notification.InsertedDate,
                    TotalRecords = totalCount,
                    Status = notification.Status
                }).ToList();
                result.Success = true;
            }
            catch (Exception exp)
            {
                result.Success = false;
                result.Message = exp.Message;
                _logManager.Error("Notificationlar bulunurken bir hata alındı.", exp, "");
            }

            return result;
        }

        public Result<NotificationListModel> GetUserNotification(int notificationId)
        {
            var result = new Result<NotificationListModel>();
            try
            {
                // The owner filter means a notification belonging to another user is treated the
                // same as a missing one.
                var query = _notificationRepository.GetQueryable().Where(p => p.Id.Equals(notificationId) && p.User.Id == _workContext.CurrentUser.UserId);
                var resultNotification = query.Select(p => new NotificationListModel
                {
                    Id = p.Id,
                    Title = p.Title,
                    Description = p.Description,
                    Status = p.Status,
                    Type = p.Type,
                    UserId = p.User.Id,
                    IsActive = p.IsActive,
                    InsertedDate = p.InsertedDate
                }).FirstOrDefault();
                // When nothing matches, Data is null but Success is still true, so callers must
                // check Data.
                result.Data = resultNotification;
                result.Success = true;
            }
            catch (Exception exp)
            {
                result.Success = false;
                result.Message = exp.Message;
                _logManager.Error("Notificationlar bulunurken bir hata alındı.", exp, "");
            }

            return result;
        }

        public Result<byte[]> GetNotificationExcelData()
        {
            var resultExcel = new Result<byte[]>();

            // The query is only built here and runs at ToList inside the try block. It narrows the
            // export to active, not deleted NewNotification rows of the current user.
            IQueryable<Notification> query =
                _notificationRepository.GetQueryable().Where(p => p.User.Id.Equals(_workContext.CurrentUser.UserId) && p.IsActive && !p.IsDeleted && p.Status == NotificationStatusType.NewNotification);

            try
            {
                var resultQuery = query.Select(notification =>
                new NotificationListModel
                {
                    Id = notification.Id,
                    Title = notification.Title,
                    Description = notification.Description,
                    InsertedDate = notification.InsertedDate,
                    Status = notification.Status,
                    Type = notification.Type,
                    UserId = notification.User.Id,
                    IsActive = notification.IsActive
                }).ToList();

                // The projected list is handed to CollectionHelper.ListToExcel, and the returned
                // bytes become the result data; an empty list is passed through as is.
                resultExcel.Data = CollectionHelper.ListToExcel(resultQuery);

                resultExcel.Message = "Excel başarıyla oluşturuldu.";
                resultExcel.Success = true;
            }
            catch (Exception exp)
            {
                resultExcel.Message = exp.Message;
                resultExcel.Success = false;
                _logManager.Error("Notification excel'i oluşturulurken bir hata alındı.", exp, "");
            }

            return resultExcel;
        }
    }
}
