/*
 * Manages announcements with a soft-delete flag: every read and both title checks skip rows whose
 * IsDeleted is set, and Delete only sets that flag. Each public method runs its work in a try
 * block and reports through a Result whose Success and Message the caller checks. Messages come
 * from culture resource templates filled with the localized word for announcement. Writes go
 * through the repository's Add or Update and are stored when the unit of work commits, so the
 * repository call must come before Commit. Exceptions are not rethrown; they are logged and their
 * message is returned instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ghost.Core;
using Ghost.Core.Data;
using Ghost.Core.Helpers;
using Ghost.Core.Logging;
using Ghost.Core.Paging;
using Ghost.Core.Types;
using Ghost.Entity.Infrastructure;
using Ghost.Model.Common;
using Ghost.Repository.Infrastructure;

namespace Ghost.Service.Infrastructure;

public class AnnouncementService : IAnnouncementService
{
    private readonly IAnnouncementRepository _announcementRepository;
    /// <summary>
    /// Commit stores whatever the repository calls staged; each write method calls it once, after
    /// its single Add or Update.
    /// </summary>
    private readonly IUnitOfWork _unitOfWork;
    private readonly ILogManager _logManager;
    /// <summary>
    /// Supplies the current user for the role check in Create.
    /// </summary>
    private readonly IWorkContext _workContext;

    public AnnouncementService(IAnnouncementRepository announcementRepository, IUnitOfWork unitOfWork, ILogManager logManager, IWorkContext workContext)
    {
        _announcementRepository = announcementRepository;
        _unitOfWork = unitOfWork;
        _logManager = logManager;
        _workContext = workContext;
    }

    public Result Create(AnnouncementCreateModel model)
    {
        var result = new Result();
        try
        {
            // Both conditions must hold: no live announcement may already have this exact title,
            // and the user must be in the Admin role. The title query runs first, so it runs even
            // for users without that role. If either condition fails, control goes to the else
            // branch below.
            if (IsAnnouncementTitleFree(model.Title) && _workContext.CurrentUser.IsInRole("Admin"))
            {
                var announcement = new Announcement
                {
                    Title = model.Title,
                    Content = model.Content,
                    IsActive = model.IsActive
                }; 
                // Add only stages the entity; nothing is stored until Commit on the next line.
                _announcementRepository.Add(announcement);
                _unitOfWork.Commit();
                result.Success = true;
                result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("CreateSuccess"), CultureHelper.GetCurrentCultureResourceValueByName("Announcement"));
            }
            else
            {
                result.Success = false;
                result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("ErrorDublicate"), CultureHelper.GetCurrentCultureResourceValueByName("Announcement"));
            }
        }
        catch (Exception ex)
        {
            // Exceptions from the query, the repository or Commit all end here. The exception text
            // becomes the message returned to the caller, and the error is logged with a fixed
            // Turkish text.
            result.Success = false;
            result.Message = ex.Message;
            _logManager.Error("Duyuru eklenirken bir hata alındı.", ex, "");
        }
        return result;
    }

    public Result Update(AnnouncementUpdateModel model)
    {
        var result = new Result();
        try
        {
            // The title check leaves out the announcement's own Id, so saving without renaming
            // passes. Example: renaming Id 5 to the title held by live Id 7 counts as taken and
            // reports a duplicate, while keeping Id 5's current title finds no other row and goes
            // ahead.
            if (!IsAnnouncementTitleTaken(model.Id, model.Title))
            {
                // Only live records can be edited; a soft-deleted or unknown Id gives null and the
                // ErrorUpdate message.
                var announcement = _announcementRepository.GetQueryable().Where(p => p.IsDeleted.Equals(false) && p.Id == model.Id).FirstOrDefault();
                if (announcement != null)
                {
                    announcement.Title = model.Title;
                    announcement.IsActive = model.IsActive;
                    announcement.Content = model.Content;
                    // Title, IsActive and Content are copied from the model; other fields of the
                    // entity keep their loaded values.
                    _announcementRepository.Update(announcement);
                    _unitOfWork.Commit();
                    result.Success = true;
                    result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("UpdateSuccess"), CultureHelper.GetCurrentCultureResourceValueByName("Announcement"));
                }
                else
                {
                    result.Success = false;
                    result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("ErrorUpdate"), CultureHelper.GetCurrentCultureResourceValueByName("Announcement"));
                }
            }
            else
            {
                result.Success = false;
                result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("ErrorDublicate"), CultureHelper.GetCurrentCultureResourceValueByName("Announcement"));
            }
        }
        catch (Exception ex)
        {
            result.Success = false;
            result.Message = ex.Message;
            _logManager.Error("Duyuru güncellenirken bir hata alındı.", ex, "");
        }
        return result;
    }

    public Result Delete(int id)
    {
        var result = new Result();
        try
        {
            // The lookup skips rows that are already deleted, so deleting the same Id twice gives
            // Success false on the second call.
            var announcement = _announcementRepository.GetQueryable().Where(p => p.IsDeleted.Equals(false) && p.Id == id).FirstOrDefault();
            if (announcement != null)
            {
                // Deletion is soft: the row stays in the store with IsDeleted set, and IsActive is
                // cleared as well, so the record also reads as inactive.
                announcement.IsActive = false;
                announcement.IsDeleted = true;
                _announcementRepository.Update(announcement);
                _unitOfWork.Commit();
                result.Success = true;
                result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("DeleteSuccess"), CultureHelper.GetCurrentCultureResourceValueByName("Announcement"));
            }
            else
            {
                result.Success = false;
                result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("ErrorAuthDelete"), CultureHelper.GetCurrentCultureResourceValueByName("Announcement"));
            }
        }
        catch (Exception ex)
        {
            result.Success = false;
            result.Message = ex.Message;
            _logManager.Error("Duyuru silinirken bir hata alındı.", ex, "");
        }
        return result;
    }

    public Result<AnnouncementUpdateModel> GetAnnouncement(int id)
    {
        var result = new Result<AnnouncementUpdateModel>();
        try
        {
            // The entity is copied into an update model, not returned itself, so the caller gets
            // exactly the fields that Update accepts.
            var model = new AnnouncementUpdateModel();
            var announcement = _announcementRepository.GetQueryable().Where(p => p.IsDeleted.Equals(false) && p.Id == id).FirstOrDefault();
            if (announcement != null)
            {
                model.Id = announcement.Id;
                model.Title = announcement.Title;
                model.Content = announcement.Content;
                model.IsActive = announcement.IsActive;
                result.Data = model;
                result.Success = true;
            }
            else
            {
                result.Success = false;
                result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("ErrorAuthThis"), CultureHelper.GetCurrentCultureResourceValueByName("Announcement"));
            }
        }
        catch (Exception ex)
        {
            result.Success = false;
            result.Message = ex.Message;
            _logManager.Error("Duyuru bulunurken bir hata alındı.", ex, "");
        }
        return result;
    }

    public Result<IEnumerable<AnnouncementListModel>> GetAnnouncements(int pageNumber)
    {
        var result = new Result<IEnumerable<AnnouncementListModel>>();
        try
        {
            var query = _announcementRepository.GetQueryable().Where(p => p.IsDeleted.Equals(false));
            // InsertDate shows the last edit time when UpdatedDate is set and the creation time
            // otherwise, so a recently edited announcement sorts above newer ones that were never
            // edited. Example: one created on day 1 and edited on day 10 sorts ahead of one
            // created on day 5.
            result.Data = query.Select(announcement => new AnnouncementListModel
            {
                Id = announcement.Id,
                Title = announcement.Title,
                Content = announcement.Content,
                IsActive = announcement.IsActive,
                InsertDate = announcement.UpdatedDate.HasValue ? announcement.UpdatedDate.Value : announcement.InsertedDate
            }).OrderByDescending(announcement => announcement.InsertDate).ToList();
            // An empty list still counts as success; only the ErrorAuthAny message tells the
            // caller that nothing was found.
            if (result.Data.Count().Equals(0))
            {
                result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("ErrorAuthAny"), CultureHelper.GetCurrentCultureResourceValueByName("Announcement"));
            }
            result.Success = true;
        }
        catch (Exception ex)
        {
            result.Success = false;
            result.Message = ex.Message;
            _logManager.Error("Duyurular bulunurken bir hata alındı.", ex, "");
        }
        return result;
    }
    public Result<PageableModel<AnnouncementListModel>> GetAnnouncementsWithPagination(int pageNumber, int pageSize, string searchText)
    {
        var result = new Result<PageableModel<AnnouncementListModel>>();
        try
        {
            var query = _announcementRepository.GetQueryable().Where(p => p.IsDeleted.Equals(false));
            // Status words are turned into bool text so users can search by status. Search text
            // containing 'aktif' becomes 'true', and text containing 'pasif' becomes 'false',
            // which matches IsActive.ToString(). If both words appear, the first replacement wins,
            // because 'true' no longer contains 'pasif'.
            if (searchText != null && searchText.ToLower().Contains("aktif"))
            {
                searchText = "true";
            }
            if (searchText != null && searchText.ToLower().Contains("pasif"))
            {
                searchText = "false";
            }
            // A null or empty search applies no filter. Otherwise a row matches when the
            // lowercased search text occurs in its Id as text, its Title, its Content or its
            // IsActive text; for example, '12' matches Id 12 and Id 112 as well as any title
            // containing 12.
            if (!string.IsNullOrEmpty(searchText))
            {
                query = query.Where(p =>
                p.Id.ToString().ToLower().Contains(searchText.ToLower())
                || p.Title.ToLower().Contains(searchText.ToLower())
                || p.Content.ToLower().Contains(searchText.ToLower())
                || p.IsActive.ToString().ToLower().Contains(searchText.ToLower()));
            }
            // The filtered rows are projected, ordered by the same last-edit-or-creation date as
            // GetAnnouncements, and fully loaded before paging.
            var announcements = query.Select(announcement => new AnnouncementListModel
            {
                Id = announcement.Id,
                Title = announcement.Title,
                Content = announcement.Content,
                IsActive = announcement.IsActive,
                InsertDate = announcement.UpdatedDate.HasValue ? announcement.UpdatedDate.Value : announcement.InsertedDate
            }).OrderByDescending(announcement => announcement.InsertDate).ToList();
            if (announcements.Count().Equals(0))
            {
                result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("ErrorAuthAny"), CultureHelper.GetCurrentCultureResourceValueByName("Announcement"));
            }
            PageableModel<AnnouncementListModel> announcementData = new();
            // Paging happens in memory over the loaded list. The caller's page number is reduced
            // by one, so page 1 is passed as index 0.
            IPagedList<AnnouncementListModel> announcementPagedList = new PagedList<AnnouncementListModel>(announcements, pageNumber - 1, pageSize);
            announcementData.LoadPagedList(announcementPagedList);
            result.Data = announcementData;
            result.Success = true;
        }
        catch (Exception ex)
        {
            result.Success = false;
            result.Message = ex.Message;
            _logManager.Error("Duyurular bulunurken bir hata alındı.", ex, "");
        }
        return result;
    }
    public Result<IEnumerable<AnnouncementListModel>> GetActiveAnnouncements()
    {
        var result = new Result<IEnumerable<AnnouncementListModel>>();
        try
        {
            // Only rows that are both live and active are returned. They are ordered by creation
            // time alone, so editing an announcement does not move it in this list.
            var query = _announcementRepository.GetQueryable().Where(p => p.IsDeleted.Equals(false) && p.IsActive.Equals(true));
            result.Data = query.Select(announcement => new AnnouncementListModel
            {
                Id = announcement.Id,
                Title = announcement.Title,
                Content = announcement.Content,
                IsActive =  announcement.IsActive,
                InsertDate = announcement.InsertedDate
            }).OrderByDescending(announcement => announcement.InsertDate).ToList();
            result.Success = true;

        }
        catch (Exception ex)
        {
            result.Success = false;
            result.Message = ex.Message;
            _logManager.Error("Duyurular bulunurken bir hata alındı.", ex, "");
        }
        return result;
    }

    /// <summary>
    /// Returns true when no live announcement has exactly this title; deleted announcements do not
    /// block reuse of their title.
    /// </summary>
    private bool IsAnnouncementTitleFree(string title)
    {
        if (_announcementRepository.GetAll().Where(p => p.Title == title && p.IsDeleted == false).Count() == 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Counterpart of IsAnnouncementTitleFree for updates: the record with the given id is left out
    /// of the count, so only another live announcement with the same title makes this return true.
    /// </summary>
    private bool IsAnnouncementTitleTaken(int id, string title)
    {
        if (_announcementRepository.GetAll().Where(p => p.Title == title && p.Id != id && p.IsDeleted == false).Count() == 0)
        {
            return false;
        }
        return true;
    }
}
