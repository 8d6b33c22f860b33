/*
 * Creates, edits, soft-deletes and lists notification categories through the category repository,
 * saving each write with the unit of work's Commit. Every method that returns a Result catches any
 * exception, logs it with a Turkish message and returns Success false with the exception's
 * message, so callers check Success instead of catching. Deleted categories keep their row with
 * IsDeleted set, and every lookup and list here filters them out. List methods take 1-based page
 * numbers and hand PagedList the 0-based index, page 1 becoming index 0.
 */
using Ghost.Core.Data;
using Ghost.Core.Logging;
using Ghost.Core.Paging;
using Ghost.Core.Types;
using Ghost.Entity.Messaging;
using Ghost.Model.Common;
using Ghost.Model.Common.Notification;
using Ghost.Repository.Membership;
using Ghost.Service.Infrastructure;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ghost.Service.Membership
{
    public class NotificationCategoryService : INotificationCategoryService
    {
        private readonly INotificationCategoryRepository _notificationCategoryRepository;
        private readonly IConfigurationService _configurationService;
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogManager _logManager;

        public NotificationCategoryService(INotificationCategoryRepository notificationCategoryRepository, IConfigurationService configurationService, IUnitOfWork unitOfWork, ILogManager logManager)
        {
            _notificationCategoryRepository = notificationCategoryRepository;
            _configurationService = configurationService;
            _unitOfWork = unitOfWork;
            _logManager = logManager;
        }

        /// <summary>
        /// No duplicate-name check happens here; IsNotificationCategoryExist is the separate check
        /// for that.
        /// </summary>
        public Result Insert(NotificationCategoryCreateModel model)
        {
            var result = new Result();
            try
            {
                _notificationCategoryRepository.Add(new NotificationCategory
                {
                    Name = model.Name,
                    Desription = model.Description,
                    IsActive = model.IsActive
                });
                // An exception from the add or the commit skips the success message and lands in
                // the catch.
                _unitOfWork.Commit();
                result.Message = "Bildirim kategorisi başarıyla eklendi.";
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Bildirim kategorisi eklenirken bir hata alındı.", ex);
            }
            return result;
        }

        public Result Update(NotificationCategoryUpdateModel model)
        {
            var result = new Result();
            try
            {
                // Only undeleted rows are searched, so editing a soft-deleted id takes the same
                // path as an unknown id.
                var entity = _notificationCategoryRepository.First(p => p.Id == model.Id && !p.IsDeleted);
                entity.Name = model.Name;
                entity.Desription = model.Description;
                entity.IsActive = model.IsActive;
                _notificationCategoryRepository.Update(entity);
                _unitOfWork.Commit();
                result.Message = "Bildirim kategorisi başarıyla güncellendi.";
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Bildirim kategorisi güncellenirken bir hata alındı.", ex);
            }
            return result;
        }

        public Result Delete(int id)
        {
            var result = new Result();
            try
            {
                var entity = _notificationCategoryRepository.First(p => p.Id == id && !p.IsDeleted);
                // Soft delete: the row stays, marked deleted, and is also set inactive so it no
                // longer reads as active where only IsActive is checked.
                entity.IsActive = false;
                entity.IsDeleted = true;
                _notificationCategoryRepository.Update(entity);
                _unitOfWork.Commit();
                result.Message = "Bildirim kategorisi başarıyla silindi.";
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Bildirim kategorisi silinirken bir hata alındı.", ex);
            }
            return result;
        }

        public Result<IEnumerable<NotificationCategoryListModel>> GetNotificationCategories(int pageNumber)
        {
            var result = new Result<IEnumerable<NotificationCategoryListModel>>();
            try
            {
                // Ordering by Id gives each page a fixed set of rows between requests.
                var categories = _notificationCategoryRepository.GetQueryable().Where(p => !p.IsDeleted).OrderBy(p => p.Id).Select(p => new NotificationCategoryListModel
                {
                    Id = p.Id,
                    Name = p.Name,
                    Description = p.Desription,
                    IsActive = p.IsActive
                });
                // The page size comes from the PageSize setting parsed with int.Parse; a missing
                // or non-numeric value throws and ends as Success false. pageNumber 3 becomes
                // index 2.
                result.Data = new PagedList<NotificationCategoryListModel>(categories, pageNumber - 1, int.Parse(_configurationService.Get("PageSize").Data.Value));
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Bildirim kategorileri bulunurken bir hata alındı.", ex);
            }
            return result;
        }

        public Result<PageableModel<NotificationCategoryListModel>> GetNotificationCategoriesWithPagination(int pageNumber, int pageSize, string searchText)
        {
            var result = new Result<PageableModel<NotificationCategoryListModel>>();
            try
            {
                var query = _notificationCategoryRepository.GetQueryable().Where(p => !p.IsDeleted);
                // The words aktif and pasif are turned into true and false so the search can hit
                // IsActive's text; the whole text is replaced, so "aktif kategori" searches for
                // "true". A text with aktif becomes true, which no longer contains pasif.
                if (searchText != null && searchText.ToLower().Contains("aktif"))
                {
                    searchText = "true";
                }
                if (searchText != null && searchText.ToLower().Contains("pasif"))
                {
                    searchText = "false";
                }
                // A null or empty search keeps every undeleted row.
                if (!string.IsNullOrEmpty(searchText))
                {
                    // A row matches when its Id, Name, Desription or IsActive text contains the
                    // search, both sides lower-cased; "12" matches Ids 12, 112 and 120 and any
                    // name containing 12.
                    query = query.Where(p => p.Id.ToString().ToLower().Contains(searchText.ToLower())
                    || p.Name.ToLower().Contains(searchText.ToLower())
                    || p.Desription.ToLower().Contains(searchText.ToLower())
                    || p.IsActive.ToString().ToLower().Contains(searchText.ToLower()));
                }
                var categories = query.OrderBy(p => p.Id).Select(p => new NotificationCategoryListModel
                {
                    Id = p.Id,
                    Name = p.Name,
                    Description = p.Desription,
                    IsActive = p.IsActive
                });
                var model = new PageableModel<NotificationCategoryListModel>();
                // Unlike GetNotificationCategories, the page size here comes from the caller, and
                // the paging values are copied into a PageableModel.
                model.LoadPagedList(new PagedList<NotificationCategoryListModel>(categories, pageNumber - 1, pageSize));
                result.Data = model;
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Bildirim kategorileri bulunurken bir hata alındı.", ex);
            }
            return result;
        }

        public Result<NotificationCategoryUpdateModel> GetNotificationCategory(int id)
        {
            var result = new Result<NotificationCategoryUpdateModel>();
            try
            {
                var entity = _notificationCategoryRepository.First(p => p.Id == id && !p.IsDeleted);
                // The data comes back in the same model Update takes.
                result.Data = new NotificationCategoryUpdateModel
                {
                    Id = entity.Id,
                    Name = entity.Name,
                    Description = entity.Desription,
                    IsActive = entity.IsActive
                };
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Bildirim kategorisi bulunurken bir hata alındı.", ex);
            }
            return result;
        }

        public Result<Dictionary<string, string>> GetNotificationCategoiesDictionary()
        {
            var result = new Result<Dictionary<string, string>>();
            try
            {
                // Only active, undeleted categories are included, keyed by Id as text, and
                // AsEnumerable brings the rows into memory before ToDictionary builds the map.
                result.Data = _notificationCategoryRepository.Find(p => !p.IsDeleted && p.IsActive).AsEnumerable()
                    .ToDictionary(p => p.Id.ToString(), p => p.Name);
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Bildirim kategorileri bulunurken bir hata alındı.", ex);
            }
            return result;
        }

        /// <summary>
        /// Matches the exact name among undeleted categories, inactive ones included, so a deleted
        /// category's name can be used again; unlike the Result methods it does not catch, so
        /// errors reach the caller.
        /// </summary>
        public bool IsNotificationCategoryExist(NotificationCategoryCreateModel model)
        {
            return _notificationCategoryRepository.Find(p => p.Name == model.Name && !p.IsDeleted).Any();
        }
    }
}
