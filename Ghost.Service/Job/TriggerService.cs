/*
 * Manages job triggers for robots: creating, editing, soft-deleting and toggling them, listing
 * them with date, ownership and free-text filters, and handing a robot its next due trigger, whose
 * run status the robot later reports back. Every public method wraps its work in try/catch. On
 * failure it logs the exception and returns a Result with Success false and the exception message
 * instead of throwing. Writes go through the trigger repository and are saved by
 * IUnitOfWork.Commit, with scenario and robot entities looked up by id and attached. Excluded days
 * travel as one comma-separated date string that Insert and Update parse and GetTrigger rebuilds.
 */
using Ghost.Core;
using Ghost.Core.Data;
using Ghost.Core.Helpers;
using Ghost.Core.Logging;
using Ghost.Core.Paging;
using Ghost.Core.Types;
using Ghost.Entity.Base;
using Ghost.Entity.Job;
using Ghost.Entity.Robotic;
using Ghost.Model.Common;
using Ghost.Model.Job;
using Ghost.Repository.Common;
using Ghost.Repository.Membership;
using Ghost.Repository.Robotic;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Ghost.Service.Job
{
    public class TriggerService : ITriggerService
    {
        private readonly ITriggerRepository _triggerRepository;
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogManager _logManager;
        private readonly IWorkContext _workContext;
        private readonly IRobotRepository _robotRepository;
        private readonly IScenarioRepository _scenarioRepository;
        public TriggerService(ITriggerRepository triggerRepository, IUnitOfWork unitOfWork,
            ILogManager logManager, IWorkContext workContext, IRobotRepository robotRepository, IUserRepository userRepository, 
            IScenarioRepository scenarioRepository)
        {
            _triggerRepository = triggerRepository;
            _robotRepository = robotRepository;
            _unitOfWork = unitOfWork;
            _logManager = logManager;
            _workContext = workContext;
            _scenarioRepository = scenarioRepository;
        }
        /// <summary>
        /// Builds a new trigger from the create model, attaches the chosen scenario and robots,
        /// saves it and returns its Id in Data. On any exception Data stays unset and Success is
        /// false.
        /// </summary>
        public Result<int> Insert(TriggerCreateModel model)
        {
            Result<int> result = new Result<int>();
            try
            {
                // LastStatus starts as "-" rather than empty. GetNextTriggerForRobot only picks
                // triggers whose LastStatus is null or empty, so a newly inserted trigger is not
                // handed to a robot until its status is cleared.
                Trigger trigger = new Trigger
                {
                    Name = model.Name,

                    Cron = model.CronTime,

                    HangfireInformations = model.HangfireInformations,
          
                    LastStatus = "-",

                    QueueNextTriggerIfNotReady = model.QueueNextTriggerIfNotReady,

                    RunNextTriggerIfReady = model.RunNextTriggerIfReady,

                    Scenario=_scenarioRepository.First(p=>p.Id==model.ScenarioId),

                    StopAfterMaxInterval = model.StopAfterMaxInterval,

                    StopAfterMaxIntervalDays = model.StopAfterMaxIntervalDays,

                    StopAfterMaxIntervalHours = model.StopAfterMaxIntervalHours,

                    StopAfterMaxIntervalMinutes = model.StopAfterMaxIntervalMinutes,

                    TriggerTime = model.TriggerTime,

                    IsActive = model.IsActive

                }; 
                if(!String.IsNullOrEmpty(model.ExcludedDays))
                {
                    trigger.ExcludedDays = new List<TriggerExcludedDay>();
                    // Each comma-separated piece is parsed with Convert.ToDateTime under the
                    // current culture, so "a,b" yields two excluded-day rows. One unparsable
                    // piece, including the empty piece left by a trailing comma, throws and fails
                    // the whole insert before anything is saved.
                    string[] excludedDays = model.ExcludedDays.Split(',');
                    foreach(var excludedDay in excludedDays)
                    {
                        trigger.ExcludedDays.Add(new TriggerExcludedDay
                        {
                            Date=Convert.ToDateTime(excludedDay)
                        });
                    }
                }
                // Each id in RobotIds is resolved to its robot entity. An empty list leaves the
                // trigger with no robots, and a null RobotIds throws into the catch.
                foreach (var robotId in model.RobotIds)
                {
                    trigger.Robots.Add(_robotRepository.First(p=>p.Id==robotId));
                }
                _triggerRepository.Add(trigger);
                // Nothing is stored until Commit, and trigger.Id is read only after it, once the
                // save has run.
                _unitOfWork.Commit();
                result.Success = true;
                result.Data = trigger.Id;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Trigger eklenirken bir hata alındı.", ex);
            }
            return result;
        }

        /// <summary>
        /// Overwrites every editable field of an existing trigger with the model's values, replaces
        /// its excluded days and robots, may append a status log entry, and saves. The trigger is
        /// found by Id; a missing one fails on the first assignment and ends in the catch.
        /// </summary>
        public Result Update(TriggerUpdateModel model)
        {
            Result result = new Result();
            try
            {
                var trigger = _triggerRepository.First(p => p.Id.Equals(model.Id));
                trigger.Name = model.Name;
                trigger.Cron = model.CronTime;
                trigger.HangfireInformations = model.HangfireInformations;
                trigger.QueueNextTriggerIfNotReady = model.QueueNextTriggerIfNotReady;
                trigger.RunNextTriggerIfReady = model.RunNextTriggerIfReady;
                trigger.Scenario = _scenarioRepository.First(p=>p.Id==model.ScenarioId);
                trigger.StopAfterMaxInterval = model.StopAfterMaxInterval;

                trigger.StopAfterMaxIntervalDays = model.StopAfterMaxIntervalDays;

                trigger.StopAfterMaxIntervalHours = model.StopAfterMaxIntervalHours;

                trigger.StopAfterMaxIntervalMinutes = model.StopAfterMaxIntervalMinutes;

                trigger.TriggerTime = model.TriggerTime;

                trigger.IsActive = model.IsActive;
                // Both collections are emptied before the model's values are added, so the result
                // replaces them rather than merging. Sending an empty ExcludedDays string
                // therefore removes every excluded day.
                if(trigger.ExcludedDays!=null)
                {
                    trigger.ExcludedDays.Clear();
                }                

                trigger.Robots.Clear();

                if (!String.IsNullOrEmpty(model.ExcludedDays))
                {
                    // Parsed the same way as in Insert, so the string built by GetTrigger can be
                    // sent back unchanged.
                    string[] excludedDays = model.ExcludedDays.Split(',');
                    foreach (var excludedDay in excludedDays)
                    {
                        trigger.ExcludedDays.Add(new TriggerExcludedDay
                        {
                            Date = Convert.ToDateTime(excludedDay)
                        });
                    }
                }
                // Robots are rebuilt from RobotIds, so any robot left out of the list is detached
                // from the trigger.
                foreach (var robotId in model.RobotIds)
                {
                    trigger.Robots.Add(_robotRepository.First(p => p.Id == robotId));
                }
                // A log entry naming the current LastStatus is appended on each update while a
                // status is set. Triggers saved by Insert carry "-" and so get an entry, unless
                // UpdateByRobot has since cleared the status. The status itself is not changed
                // here.
                if(!String.IsNullOrEmpty(trigger.LastStatus))
                {
                    trigger.Logs.Add(new TriggerLog
                    {
                        Detail="Statü "+ trigger.LastStatus + " olarak güncellendi.",
                        Title="Statü değişikliği"
                    });
                }
                // Update and Commit persist the field changes, the replaced collections and the
                // new log entry together.
                _triggerRepository.Update(trigger);
                _unitOfWork.Commit();
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Trigger güncellenirken bir hata alındı.", ex);
            }
            return result;
        }

        /// <summary>
        /// Soft delete: the row stays but is marked deleted and inactive. The list, name-check and
        /// next-trigger queries in this class skip rows with IsDeleted set, while GetTrigger and
        /// UpdateByRobot add no such filter and still find it by id.
        /// </summary>
        public Result Delete(int id)
        {
            Result result = new Result();
            try
            {
                var trigger = _triggerRepository.First(p => p.Id == id);
                trigger.IsActive = false;
                trigger.IsDeleted = true;
                _triggerRepository.Update(trigger);
                _unitOfWork.Commit();
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Trigger silinirken bir hata alındı.", ex);
            }
            return result;
        }
        /// <summary>
        /// Flips IsActive, so calling it twice restores the original state. IsDeleted is not
        /// checked, so a deleted trigger's flag can still be toggled.
        /// </summary>
        public Result ChangeIsActive(int id)
        {
            Result result = new Result();
            try
            {
                var trigger = _triggerRepository.First(p => p.Id == id);
                trigger.IsActive = !trigger.IsActive;
                _triggerRepository.Update(trigger);
                _unitOfWork.Commit();
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Trigger statü değiştirilirken bir hata alındı.", ex);
            }
            return result;
        }
        /// <summary>
        /// Returns every matching trigger unpaged, already shaped for display with robot ids and
        /// names joined and a readable schedule text.
        /// </summary>
        public Result<IEnumerable<TriggerListModel>> GetTriggers(TriggerListFilterModel model)
        {
            Result<IEnumerable<TriggerListModel>> result = new Result<IEnumerable<TriggerListModel>>();
            try
            {               
                // Widens the range to whole days: a StartDate at any time of day becomes 00:00:00
                // of that day, and an EndDate becomes 23:59:59 of its day. These assignments also
                // change the caller's filter model.
                model.StartDate = new DateTime(model.StartDate.Year, model.StartDate.Month, model.StartDate.Day, 0, 0, 0);
                model.EndDate = new DateTime(model.EndDate.Year, model.EndDate.Month, model.EndDate.Day, 23, 59, 59);
                var triggers = _triggerRepository.Find(p => !p.IsDeleted);
                // Year 1900 means no date filter. Otherwise a trigger matches when either its
                // insert date or its scheduled TriggerTime falls in the range, so a trigger
                // without TriggerTime can still match through InsertedDate.
                if (model.StartDate.Year != 1900)
                {
                    triggers = triggers.Where(p => (p.InsertedDate >= model.StartDate && p.InsertedDate <= model.EndDate)
                    || (p.TriggerTime >= model.StartDate && p.TriggerTime <= model.EndDate));
                }
                // Users outside the Admin role only see triggers they inserted themselves.
                if (!_workContext.CurrentUser.IsInRole("Admin"))
                {
                    triggers = triggers.Where(p => p.InsertedUserId == _workContext.CurrentUser.UserId);
                }
                // ToList runs the query first, so the projection below, with ExpressionDescriptor
                // and String.Join, executes in memory. CronDetail is a "tr"-locale description of
                // the cron expression. With no cron it falls back to TriggerTime, or to
                // InsertedDate when that is null, written as plain strings.
                result.Data = triggers.ToList().Select(trigger => new TriggerListModel
                    {
                        Id = trigger.Id,
                        Name = trigger.Name,

                        CronDetail = !String.IsNullOrEmpty(trigger.Cron) ? ExpressionDescriptor.GetDescription(trigger.Cron, new Options
                        {
                            Locale = "tr",

                        }) :
                        (trigger.TriggerTime != null ? trigger.TriggerTime.Value.ToString() : trigger.InsertedDate.ToString()),

                        InsertedDate = trigger.InsertedDate,

                        InsertedUser = trigger.InsertedUser,

                        LastStatus = trigger.LastStatus,

                        RobotIds = String.Join(",", trigger.Robots.Select(p => p.Id)),

                        RobotNames = String.Join(",", trigger.Robots.Select(p => p.Name)),

                        ScenarioId=trigger.Scenario.Id,

                        ScenarioName=trigger.Scenario.Name,

                        IsActive = trigger.IsActive,

                        LastEndDate=trigger.LastEndDate,

                        LastStartDate=trigger.LastStartDate
                }).ToList();
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Trigger'lar bulunurken bir hata alındı.", ex);
            }
            return result;
        }

        /// <summary>
        /// Applies the same date and ownership filtering as GetTriggers, adds a free-text search,
        /// and returns one page ordered by Id. All filters are composed on the repository query
        /// before the PagedList is built.
        /// </summary>
        public Result<PageableModel<TriggerListModel>> GetTriggersWithPagination(TriggerListWithPaginationFilterModel model, 
            int pageNumber = 1, int pageSize = 10, string searchText = "")
        {
            Result<PageableModel<TriggerListModel>> result = new Result<PageableModel<TriggerListModel>>();
            try
            {
                model.StartDate = new DateTime(model.StartDate.Year, model.StartDate.Month, model.StartDate.Day, 0, 0, 0);
                model.EndDate = new DateTime(model.EndDate.Year, model.EndDate.Month, model.EndDate.Day, 23, 59, 59);
                var triggers = _triggerRepository.GetQueryable().Where(p => p.IsDeleted.Equals(false));
                if (model.StartDate.Year != 1900)
                {
                    triggers = triggers.Where(p => (p.InsertedDate >= model.StartDate && p.InsertedDate <= model.EndDate)
                    || (p.TriggerTime >= model.StartDate && p.TriggerTime <= model.EndDate));
                }
                if(!_workContext.CurrentUser.IsInRole("Admin"))
                {
                    triggers = triggers.Where(p => p.InsertedUserId == _workContext.CurrentUser.UserId);
                }
                // Status words in the search text replace the whole text with stored values:
                // "aktif" and "pasif" become the IsActive strings "true" and "false", "hazır"
                // becomes "ready", and "yeni" becomes "paused". Each check runs on the already
                // replaced text, so the first keyword matched wins: "pasif yeni" becomes "false"
                // and stays so.
                if(searchText.ToLower().Contains("aktif"))
                {
                    searchText = "true";
                }
                if (searchText.ToLower().Contains("pasif"))
                {
                    searchText = "false";
                }
                if (searchText.ToLower().Contains("hazır"))
                {
                    searchText = "ready";
                }
                if (searchText.ToLower().Contains("yeni"))
                {
                    searchText = "paused";
                }

                // An empty search, the default, skips text filtering entirely.
                if (!String.IsNullOrEmpty(searchText))
                {                    
                    DateTime _searctDate;
                    // Text that parses as a date under the current culture matches triggers where
                    // InsertedDate, LastEndDate, LastStartDate or TriggerTime falls on that
                    // calendar day. Year, month and day are compared, so the time of day is
                    // ignored.
                    if (DateTime.TryParse(searchText, out _searctDate))
                    {
                        triggers = triggers.Where(p => (p.InsertedDate.Year == _searctDate.Year 
                        && p.InsertedDate.Month == _searctDate.Month && p.InsertedDate.Day == _searctDate.Day) 

                        || (p.LastEndDate.HasValue && p.LastEndDate.Value.Year == _searctDate.Year
                        && p.LastEndDate.Value.Month == _searctDate.Month && p.LastEndDate.Value.Day == _searctDate.Day)

                        || (p.LastStartDate.HasValue && p.LastStartDate.Value.Year == _searctDate.Year 
                        && p.LastStartDate.Value.Month == _searctDate.Month && p.LastStartDate.Value.Day == _searctDate.Day)

                        || (p.TriggerTime.HasValue && p.TriggerTime.Value.Year == _searctDate.Year 
                        && p.TriggerTime.Value.Month == _searctDate.Month && p.TriggerTime.Value.Day == _searctDate.Day));                                              
                    }
                    else
                    {
                        // Otherwise a case-insensitive substring hit in the id, name, last run
                        // dates, scenario name, any robot name, inserting user, active flag or
                        // last status is enough. A "true" from the keyword mapping thus matches
                        // active triggers through IsActive, but also any other field containing
                        // that text.
                        triggers = triggers.Where(p => p.Id.ToString().ToLower().Contains(searchText.ToLower())
                                             || p.Name.ToLower().Contains(searchText.ToLower())                                        
                                             || p.LastEndDate.ToString().ToLower().Contains(searchText.ToLower())
                                             || p.LastStartDate.ToString().ToLower().Contains(searchText.ToLower())
                                             || p.Scenario.Name.ToLower().Contains(searchText.ToLower())
                                             || p.Robots.Any(q => q.Name.ToLower().Contains(searchText.ToLower()))
                                             || p.InsertedUser.ToLower().Contains(searchText.ToLower())
                                             || p.IsActive.ToString().ToLower().Contains(searchText.ToLower())
                                             || p.LastStatus.ToLower().Contains(searchText.ToLower()));
                    }
                }
                // Robot ids and names are projected as lists, and the joined strings are built
                // after paging, since String.Join cannot run inside an Entity Framework query.
                // Ordering by Id gives the pager a stable order.
                var triggerList = triggers
                    .Select(trigger => new TriggerListModel
                    {
                        Id = trigger.Id,
                        Name = trigger.Name,

                        Cron = trigger.Cron,

                        TriggerTime = trigger.TriggerTime,

                        InsertedDate = trigger.InsertedDate,

                        InsertedUser = trigger.InsertedUser,

                        LastStatus = trigger.LastStatus,

                        RobotIdList = trigger.Robots.Select(p => p.Id).ToList(),

                        RobotNameList = trigger.Robots.Select(p => p.Name).ToList(),

                        ScenarioId = trigger.Scenario.Id,

                        ScenarioName = trigger.Scenario.Name,

                        IsActive = trigger.IsActive,

                        LastEndDate = trigger.LastEndDate,

                        LastStartDate = trigger.LastStartDate
                    }).OrderBy(p=>p.Id);

                PageableModel<TriggerListModel> pageable = new PageableModel<TriggerListModel>();
                // The pager receives pageNumber - 1, so page 1 is sent as index 0.
                var _pagedlist = new PagedList<TriggerListModel>(triggerList, pageNumber - 1, pageSize);

                // Only the rows of the current page get their joined robot strings and schedule
                // text, built in memory the same way as in GetTriggers.
                foreach (TriggerListModel t in _pagedlist)
                {
                    t.RobotIds = String.Join(",", t.RobotIdList.Select(p=>p.ToString()));

                    t.RobotNames = String.Join(",", t.RobotNameList);

                    t.CronDetail = !String.IsNullOrEmpty(t.Cron) ? ExpressionDescriptor.GetDescription(t.Cron, new Options
                    {
                        Locale = "tr",

                    }) :
                    (t.TriggerTime != null ? t.TriggerTime.Value.ToString() : t.InsertedDate.ToString());

                }

                pageable.LoadPagedList(_pagedlist);

                result.Data = pageable;
                
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Trigger'lar bulunurken bir hata alındı.", ex);
            }
            return result;
        }
        /// <summary>
        /// Loads one trigger, with its excluded days and robots eagerly included, and maps it to
        /// the edit model that Update accepts back.
        /// </summary>
        public Result<TriggerUpdateModel> GetTrigger(int id)
        {
            Result<TriggerUpdateModel> result = new Result<TriggerUpdateModel>();
            try
            {
                // Id 0 returns the new Result at once, with no Data and Success not set by this
                // method.
                if (id == 0)
                {
                    return result;
                }
                // FirstOrDefault yields null for an unknown id. The mapping below then throws, and
                // the call ends in the catch with Success false.
                var trigger = _triggerRepository.Find(p => p.Id == id).Include(p=>p.ExcludedDays)
                    .Include(p=>p.Robots).FirstOrDefault();

                // Excluded days are joined with commas as short date strings, the format Insert
                // and Update split and parse. Both conversions use the current culture, so the
                // values only survive a round trip when both sides run under the same culture.
                result.Data = new TriggerUpdateModel
                {
                    Id = trigger.Id,

                    Name = trigger.Name,

                    CronTime = trigger.Cron,

                    ExcludedDays=trigger.ExcludedDays != null ? String.Join(",",
                    trigger.ExcludedDays.Select(p=>p.Date.ToShortDateString()).ToArray()):"",

                    HangfireInformations = trigger.HangfireInformations,

                    QueueNextTriggerIfNotReady = trigger.QueueNextTriggerIfNotReady,

                    RobotIds = trigger.Robots.Select(p => p.Id).ToList(),

                    RunNextTriggerIfReady = trigger.RunNextTriggerIfReady,

                    ScenarioId=trigger.Scenario.Id,

                    ScenarioName=trigger.Scenario.Name,

                    StopAfterMaxInterval = trigger.StopAfterMaxInterval,

                    StopAfterMaxIntervalDays = trigger.StopAfterMaxIntervalDays,

                    StopAfterMaxIntervalHours = trigger.StopAfterMaxIntervalHours,

                    StopAfterMaxIntervalMinutes = trigger.StopAfterMaxIntervalMinutes,

                    TriggerTime = trigger.TriggerTime,

                    IsActive = trigger.IsActive
                };
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Trigger getirilirken bir hata alındı.", ex);
            }
            return result;
        }

        /// <summary>
        /// Checks whether another non-deleted trigger already uses the exact same name. The trigger
        /// with the given id is excluded, so an edited trigger may keep its own name. Data is true
        /// when the repository's First returns a match.
        /// </summary>
        public Result<bool> IsTriggerExistByName(int id, string name)
        {
            Result<bool> result = new Result<bool>();
            try
            {
                result.Data = _triggerRepository.First(p => p.Id != id &&
                p.Name == name &&
                !p.IsDeleted) != null;
                result.Message = "Trigger var mı başarıyla kontrol edildi.";
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Trigger var mı kontrol edilirken bir hata alındı.", ex);
            }
            return result;
        }

        /// <summary>
        /// Finds the trigger a robot should run next: assigned to the robot, active, not deleted,
        /// with null or empty LastStatus, and with a TriggerTime strictly between now and the same
        /// moment tomorrow. The earliest TriggerTime wins. Triggers with no TriggerTime, such as
        /// cron-only ones, are never returned here.
        /// </summary>
        public Result<TriggerUpdateModel> GetNextTriggerForRobot(int robotId)
        {
            Result<TriggerUpdateModel> result = new Result<TriggerUpdateModel>();
            try
            {
                // With this one-day window, a trigger due in 23 hours qualifies, one due in 25
                // hours does not, and one whose time has just passed is skipped.
                DateTime nextDay = DateTime.Now.AddDays(1);
                var trigger = _triggerRepository.Find(p => p.Robots.Any(q=>q.Id==robotId) && p.IsActive==true && p.IsDeleted==false && 
                (p.LastStatus==null || p.LastStatus=="")
                && (p.TriggerTime!=null && p.TriggerTime>DateTime.Now && p.TriggerTime<nextDay)).Include(p => p.ExcludedDays)
                    .OrderBy(p=>p.TriggerTime)
                    .FirstOrDefault();
                // Data is replaced in both branches below. When nothing qualifies it ends as null
                // with Success still true, so callers must check Data, not Success, to know
                // whether work is waiting.
                result.Data = new TriggerUpdateModel();
                if (trigger != null)
                {
                    result.Data = new TriggerUpdateModel
                    {
                        Id = trigger.Id,

                        Name = trigger.Name,

                        CronTime = trigger.Cron,

                        ExcludedDays = trigger.ExcludedDays != null ? String.Join(",",
                        trigger.ExcludedDays.Select(p => p.Date.ToShortDateString()).ToArray()) : "",

                        HangfireInformations = trigger.HangfireInformations,

                        QueueNextTriggerIfNotReady = trigger.QueueNextTriggerIfNotReady,

                        RobotIds = trigger.Robots.Select(p => p.Id).ToList(),

                        RunNextTriggerIfReady = trigger.RunNextTriggerIfReady,

                        ScenarioId = trigger.Scenario.Id,

                        ScenarioName = trigger.Scenario.Name,

                        StopAfterMaxInterval = trigger.StopAfterMaxInterval,

                        StopAfterMaxIntervalDays = trigger.StopAfterMaxIntervalDays,

                        StopAfterMaxIntervalHours = trigger.StopAfterMaxIntervalHours,

                        StopAfterMaxIntervalMinutes = trigger.StopAfterMaxIntervalMinutes,

                        TriggerTime = trigger.TriggerTime,
                        IsActive = trigger.IsActive
                    };
                }
                else
                {
                    result.Data = null;
                }
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Trigger getirilirken bir hata alındı.", ex);
            }
            return result;
        }

        /// <summary>
        /// Records a robot's run report on a trigger. LastStatus is always overwritten, even with
        /// null or empty, which decides whether the trigger passes the status test in
        /// GetNextTriggerForRobot. Start and end dates are written only when supplied, so a report
        /// with just a start date keeps the previous end date.
        /// </summary>
        public Result UpdateByRobot(TriggerRobotUpdateModel model)
        {
            Result result = new Result();
            try
            {
                // An unknown id leaves trigger null, and the next assignment throws, so the report
                // fails through the catch without saving anything.
                var trigger = _triggerRepository.GetQueryable().Where(p => p.Id.Equals(model.Id)).FirstOrDefault();
                trigger.LastStatus = model.Status;
                if (model.LastStartDate.HasValue)
                {
                    trigger.LastStartDate = model.LastStartDate;
                }

                if (model.LastEndDate.HasValue)
                {
                    trigger.LastEndDate = model.LastEndDate;
                }
                _triggerRepository.Update(trigger);
                _unitOfWork.Commit();
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Trigger güncellenirken bir hata alındı.", ex);
            }
            return result;
        }
    }
}
