/*
 * Lists, pages, reads, creates, updates and soft-deletes RPA service user records, each keyed by a
 * machine name. Every method returns a Result instead of throwing: it catches any exception, logs
 * it and copies its message into the result. Reads consider only rows that are active and not
 * deleted. Callers without the Admin role see only machines where a robot exists whose NtUser
 * equals their own user name. Writes change entities through the repositories and are saved by a
 * unit-of-work commit.
 */
using Ghost.Core.Types;
using Ghost.Entity.Robotic;
using Ghost.Model.Common;
using Ghost.Model.Robotic;
using Ghost.Repository.Robotic;
using System;
using System.Collections.Generic;
using Ghost.Core.Logging;
using Ghost.Core;
using System.Linq;
using Ghost.Core.Paging;
using Ghost.Core.Helpers;
using Ghost.Core.Data;

namespace Ghost.Service.Robotic
{
    public class RpaServiceUserService : IRpaServiceUserService
    {
        private readonly IRpaServiceUserRepository _rpaServiceUserRepository;
        private readonly ILogManager _logManager;
        /// <summary>
        /// Supplies the current user's roles and name, which decide whether the list methods filter
        /// by robot ownership.
        /// </summary>
        private readonly IWorkContext _workContext;
        private readonly IUnitOfWork _unitOfWork;
        /// <summary>
        /// Used both to decide which machines a non-admin may see and to load the robots that
        /// Update attaches.
        /// </summary>
        private readonly IRobotRepository _robotRepository;
        public RpaServiceUserService(IRpaServiceUserRepository rpaServiceUserRepository,
                                ILogManager logManager,
                                IWorkContext workContext,
                                IUnitOfWork unitOfWork,
                                IRobotRepository robotRepository)
        {
            _rpaServiceUserRepository = rpaServiceUserRepository;
            _logManager = logManager;
            _workContext = workContext;
            _unitOfWork = unitOfWork;
            _robotRepository = robotRepository;
        }

        public Result<List<RpaServiceUserListModel>> GetAll()
        {
            Result<List<RpaServiceUserListModel>> result = new Result<List<RpaServiceUserListModel>>();
            try
            {
                // Filtering on IsActive here means deactivated but undeleted records never reach
                // any caller of this method.
                IEnumerable<RpaServiceUser> rpaServiceUsers = _rpaServiceUserRepository.GetAll()
                                                                 .Where(x => x.IsDeleted == false && x.IsActive == true);
                List<RpaServiceUserListModel> rpaServiceUserListModel = new List<RpaServiceUserListModel>();
                // Admins get every active record; everyone else goes through the robot lookup
                // below.
                if (_workContext.CurrentUser.Roles.Contains("Admin"))
                {
                    rpaServiceUserListModel = rpaServiceUsers.Select(x => new RpaServiceUserListModel
                    {
                        Id = x.Id,
                        MachineName = x.MachineName

                    }).ToList();
                }
                else
                {
                    // Gathers the records the current user may see, in the order of the outer
                    // sequence.
                    List<RpaServiceUser> visibleServiceUsers = new List<RpaServiceUser>();


                    foreach (var machine in rpaServiceUsers)
                    {

                        // A machine counts as visible when at least one robot row has this machine
                        // name and the current user's name as NtUser; that costs one robot query
                        // per service user record.
                        if (_robotRepository.GetQueryable().Where(x => x.Machine == machine.MachineName && x.NtUser == _workContext.CurrentUser.Name).FirstOrDefault() is not null)
                        {
                            // This adds the first record with this machine name, not the loop
                            // variable itself. If two records share a machine name and it is
                            // visible, each of them triggers an add of that first record, so it
                            // appears twice in the result.
                            visibleServiceUsers.Add(rpaServiceUsers.Where(x => x.MachineName == machine.MachineName).FirstOrDefault());
                        }

                    }
                    rpaServiceUserListModel = visibleServiceUsers.Select(x => new RpaServiceUserListModel()
                    {
                        Id = x.Id,
                        MachineName = x.MachineName
                    }).ToList();
                }
                // On success Data holds the list, which may be empty; on failure Data stays unset
                // and Message carries the exception text.
                result.Data = rpaServiceUserListModel;
                result.Success = true;
            }
            catch (Exception e)
            {
                _logManager.Fatal("Rpa Service Kullanıcı verilerini alırken bir hata oluştu", e);
                result.Message = e.Message;
                result.Success = false;
            }

            return result;
        }

        /// <summary>
        /// Filters and applies the visibility rule in memory first, then slices the resulting list
        /// into a page, so the page count reflects only records this user can see.
        /// </summary>
        public Result<PageableModel<RpaServiceUserListModel>> GetAllWithPagination(int pageNumber, int pageSize, string searchText)
        {
            Result<PageableModel<RpaServiceUserListModel>> result = new Result<PageableModel<RpaServiceUserListModel>>();
            try
            {
                IEnumerable<RpaServiceUser> rpaServiceUsers = _rpaServiceUserRepository.GetAll()
                                                                 .Where(x => x.IsDeleted == false && x.IsActive == true);

                List<RpaServiceUserListModel> rpaServiceUserListModel = new List<RpaServiceUserListModel>();
                // A null or empty searchText skips filtering entirely.
                if (!string.IsNullOrEmpty(searchText))
                {
                    // Matching is case-insensitive and substring-based on the id text, the machine
                    // name and the IsActive text. As only active rows remain, IsActive always
                    // renders as "true", so a search such as "Tr" or "ue" matches every row. A
                    // search of "5" matches ids 5, 15, 50 and so on.
                    rpaServiceUsers = rpaServiceUsers.Where(p => p.Id.ToString().ToLower().Contains(searchText.ToLower())
                                                     || p.MachineName.ToLower().Contains(searchText.ToLower())
                                                     || p.IsActive.ToString().ToLower().Contains(searchText.ToLower())
                                                              );
                }
                if (_workContext.CurrentUser.Roles.Contains("Admin"))
                {
                    rpaServiceUserListModel = rpaServiceUsers.Select(x => new RpaServiceUserListModel
                    {
                        Id = x.Id,
                        MachineName = x.MachineName

                    }).ToList();
                }
                else
                {
                    List<RpaServiceUser> visibleServiceUsers = new List<RpaServiceUser>();


                    // Same per-record robot check and same first-by-machine-name add as in GetAll,
                    // but over the search-filtered sequence.
                    foreach (var machine in rpaServiceUsers)
                    {

                        if (_robotRepository.GetQueryable().Where(x => x.Machine == machine.MachineName && x.NtUser == _workContext.CurrentUser.Name).FirstOrDefault() is not null)
                        {
                            visibleServiceUsers.Add(rpaServiceUsers.Where(x => x.MachineName == machine.MachineName).FirstOrDefault());
                        }

                    }
                    rpaServiceUserListModel = visibleServiceUsers.Select(x => new RpaServiceUserListModel()
                    {
                        Id = x.Id,
                        MachineName = x.MachineName
                    }).ToList();
                }
                PageableModel<RpaServiceUserListModel> pageableModel = new PageableModel<RpaServiceUserListModel>();
                // pageNumber arrives one-based and is turned into a zero-based index, so page 1
                // maps to pageIndex 0 and page 3 with pageSize 10 maps to pageIndex 2.
                PagedList<RpaServiceUserListModel> pagedList = new PagedList<RpaServiceUserListModel>(source: rpaServiceUserListModel, pageIndex: pageNumber - 1, pageSize: pageSize);
                pageableModel.LoadPagedList(pagedList);
                result.Data = pageableModel;
                result.Success = true;
            }
            catch (Exception e)
            {
                result.Success = false;
                result.Message = e.Message;
                _logManager.Error("Tanımlar bulunurken bir hata alındı.", e);
            }
            return result;
        }

        /// <summary>
        /// Builds the edit model for one active, undeleted record; unlike the list methods it
        /// applies no role or robot-ownership check.
        /// </summary>
        public Result<RpaServiceUserUpdateModel> Get(int id)
        {
            var result = new Result<RpaServiceUserUpdateModel>();
            try
            {
                RpaServiceUserUpdateModel rpaServiceUserUpdateModel = new RpaServiceUserUpdateModel();
                // Inactive or deleted ids fall through to the not-found branch below rather than
                // being returned.
                RpaServiceUser rpaServiceUser = _rpaServiceUserRepository.Single(x => x.Id == id && x.IsDeleted == false && x.IsActive == true);
                if (rpaServiceUser is not null)
                {
                    rpaServiceUserUpdateModel.Id = rpaServiceUser.Id;
                    rpaServiceUserUpdateModel.IsActive = rpaServiceUser.IsActive;
                    rpaServiceUserUpdateModel.MachineName = rpaServiceUser.MachineName;
                    // With no linked robots this yields a one-element array holding 0, not an
                    // empty array, so callers receive a single id of 0 in that case.
                    rpaServiceUserUpdateModel.SelectedRobotIds = rpaServiceUser.Robots.Count > 0 ? rpaServiceUser.Robots.Select(x => x.Id).ToArray() : new int[1];

                    result.Data = rpaServiceUserUpdateModel;

                    result.Success = true;
                }
                else
                {
                    // A missing record is reported as a failed Result with a fixed message,
                    // without logging.
                    result.Success = false;
                    result.Message = "Rpa Service User kullanıcısı alınırken bir hata oluştu";
                }
            }
            catch (Exception e)
            {
                _logManager.Fatal("Rpa Service Kullanıcı verisi alırken bir hata oluştu", e);
                result.Message = e.Message;
                result.Success = false;
            }

            return result;
        }

        /// <summary>
        /// New records start active with only a machine name; no robots are linked at creation, so
        /// robot links are set later through Update.
        /// </summary>
        public Result Create(RpaServiceUserCreateModel model)
        {
            Result result = new Result();
            try
            {
                var rpaServiceUser = new RpaServiceUser
                {
                    MachineName = model.MachineName,
                    IsActive = true
                };



                _rpaServiceUserRepository.Add(rpaServiceUser);
                // Nothing is persisted until this commit; if it throws, the catch reports failure.
                _unitOfWork.Commit();

                // The success message is built from the CreateSuccess resource format with the
                // localized entity name inserted.
                result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("CreateSuccess"), CultureHelper.GetCurrentCultureResourceValueByName("RpaServiceUser"));
                result.Success = true;
            }
            catch (Exception e)
            {
                _logManager.Fatal("Rpa Service Kullanıcısı oluşturulurken bir hata oluştu", e);
                result.Message = e.Message;
                result.Success = false;
            }

            return result;
        }

        public Result Update(RpaServiceUserUpdateModel model)
        {
            Result result = new Result();
            try
            {
                // Only an active, undeleted record can be updated. If none matches, FirstOrDefault
                // yields null, the next assignment throws, and the catch returns a failed Result.
                RpaServiceUser rpaServiceUser = _rpaServiceUserRepository.GetAll().Where(x => x.Id == model.Id && x.IsDeleted == false && x.IsActive == true).FirstOrDefault();
                rpaServiceUser.MachineName = model.MachineName;
                // Setting IsActive to false here makes the record invisible to every read method
                // afterwards, although it is not marked deleted.
                rpaServiceUser.IsActive = model.IsActive;

                // Robot links are replaced wholesale: the existing set is cleared, then rebuilt
                // from SelectedRobotIds, so a null or empty selection leaves the record with no
                // robots.
                rpaServiceUser.Robots.Clear();
                if (model.SelectedRobotIds is not null && model.SelectedRobotIds.Length > 0)
                {
                    // Each selected id is loaded individually with First. Because the collection
                    // was already cleared, a lookup that throws partway stops the update before
                    // Commit, and the catch reports the error.
                    foreach (var robotId in model.SelectedRobotIds)
                        rpaServiceUser.Robots.Add(_robotRepository.First(x => x.Id.Equals(robotId)));
                }

                _rpaServiceUserRepository.Update(rpaServiceUser);
                _unitOfWork.Commit();

                result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("UpdateSuccess"), CultureHelper.GetCurrentCultureResourceValueByName("RpaServiceUser"));
                result.Success = true;
            }
            catch (Exception e)
            {
                _logManager.Fatal("Rpa Service Kullanıcısı güncellenirken bir hata oluştu", e);
                result.Message = e.Message;
                result.Success = false;
            }

            return result;
        }

        /// <summary>
        /// Soft delete: the row stays stored but is flagged deleted and inactive, which excludes it
        /// from every query in this class.
        /// </summary>
        public Result Delete(int id)
        {
            Result result = new Result();
            try
            {
                // Only a record that is currently active and not deleted can be deleted.
                RpaServiceUser rpaServiceUser = _rpaServiceUserRepository.First(x => x.Id == id && x.IsActive == true && x.IsDeleted == false);
                rpaServiceUser.IsDeleted = true;
                rpaServiceUser.IsActive = false;
                // Both flags change together, so a deleted record is never left active.
                _rpaServiceUserRepository.Update(rpaServiceUser);
                _unitOfWork.Commit();
                result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("DeleteSuccess"), CultureHelper.GetCurrentCultureResourceValueByName("RpaServiceUser"));
                result.Success = true;
            }
            catch (Exception e)
            {
                _logManager.Fatal("Rpa Service Kullanıcısı silinirken bir hata oluştu", e);
                result.Message = e.Message;
                result.Success = false;
            }

            return result;
        }
    }
}
