/*
 * Manages robot records for the current tenant: registering robots from handshakes, editing,
 * soft-deleting, listing them with per-user visibility, and building profile, job calendar and
 * action log views. Entity reads and writes go through the repositories. Each write is followed by
 * _unitOfWork.Commit. Live state (status, running scenario, current activity) is read from Redis
 * keys that end in the robot id and tenant name, and trigger and stop requests are published on
 * Redis channels. For non-admin callers most lookups use one visibility rule: robots the user
 * owns, unioned with robots that carry a tag the user belongs to. Most public methods catch their
 * exceptions, log them and report failure through Result.Success and Result.Message.
 */
using Ghost.Core;
using Ghost.Core.Communication;
using Ghost.Core.Data;
using Ghost.Core.Enums;
using Ghost.Core.Helpers;
using Ghost.Core.Json;
using Ghost.Core.Logging;
using Ghost.Core.Paging;
using Ghost.Core.Types;
using Ghost.Entity.Common;
using Ghost.Entity.Membership;
using Ghost.Entity.Robotic;
using Ghost.Model.Common;
using Ghost.Model.Common.Notification;
using Ghost.Model.Membership;
using Ghost.Model.Robot;
using Ghost.Model.Robotic;
using Ghost.Model.Robotic.Robot;
using Ghost.Repository.Common;
using Ghost.Repository.Membership;
using Ghost.Repository.Robotic;
using Ghost.Service.Common;
using Ghost.Service.Robotic;
using Ghost.Service.Infrastructure;
using Newtonsoft.Json;
using StackExchange.Redis;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Expressions;
using NCrontab;

namespace Ghost.Service.Robotic
{
    /// <summary>
    /// Holds no state of its own beyond the readonly collaborators set in the constructor. Every
    /// method works against the database, Redis, the notification service or the mail sender on
    /// each call.
    /// </summary>
    public class RobotService : IRobotService
    {
        /// <summary>
        /// Every method here follows writes made through these repositories with
        /// _unitOfWork.Commit, including the raw SQL insert in CreateRobotAction.
        /// </summary>
        private readonly IRobotRepository _robotRepository;
        private readonly ITagRepository _tagRepository;
        private readonly IRobotActionRepository _robotActionRepository;
        private readonly IRobotScenarioTransactionRepository _robotScenarioTransactionRepository;
        private readonly IScenarioRepository _scenarioRepository;
        private readonly IUserRepository _userRepository;
        private readonly IReportRepository _reportRepository;
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogManager _logManager;
        /// <summary>
        /// CurrentUser supplies the admin role check and the user id behind each visibility filter.
        /// It also supplies the inserted-user stamps for actions and service users.
        /// </summary>
        private readonly IWorkContext _workContext;
        /// <summary>
        /// Used in two ways: as plain string keys such as robot_status_{id}_{tenant}, and for
        /// pub/sub publishing on the trigger and stop channels.
        /// </summary>
        private readonly IRedisStore _redisStore;
        private readonly IEmailSender _emailSender;
        /// <summary>
        /// GetTenantName supplies the tenant part of the Redis keys and the tenant argument of the
        /// report queries. Trigger and Stop take the tenant from their own arguments instead.
        /// </summary>
        private readonly ITenantManager _tenantManager;
        private readonly INotificationService _notificationService;
        private readonly IRpaServiceUserRepository _rpaServiceUserRepository;
        private readonly IConfigurationService _configurationService;

        /// <summary>
        /// Only stores the injected collaborators and performs no checks on them.
        /// </summary>
        public RobotService(
            IRobotRepository robotRepository,
            ITagRepository tagRepository,
            IRobotActionRepository robotActionRepository, 
            IRobotScenarioTransactionRepository robotScenarioTransactionRepository,
            IScenarioRepository scenarioRepository,
            IUserRepository userRepository,
            IReportRepository reportRepository,
            IUnitOfWork unitOfWork,
            ILogManager logManager,
            IWorkContext workContext,
            IRedisStore redisStore,
            IEmailSender emailSender,
            ITenantManager tenantManager,
            INotificationService notificationService,
            IRpaServiceUserRepository rpaServiceUserRepository,
            IConfigurationService configurationService)
        {
            _robotRepository = robotRepository;
            _tagRepository = tagRepository;
            _robotActionRepository = robotActionRepository;
            _robotScenarioTransactionRepository = robotScenarioTransactionRepository;
            _scenarioRepository = scenarioRepository;
            _userRepository = userRepository;
            _reportRepository = reportRepository;
            _unitOfWork = unitOfWork;
            _logManager = logManager;
            _workContext = workContext;
            _redisStore = redisStore;
            _emailSender = emailSender;
            _tenantManager = tenantManager;
            _notificationService = notificationService;
            _rpaServiceUserRepository = rpaServiceUserRepository;
            _configurationService = configurationService;
        }

        /// <summary>
        /// Copies the create model field by field into a new Robot, adds it and commits. Tags,
        /// owners, mail lists and password are not set here. On failure the exception text becomes
        /// Result.Message. The method returns no entity, so Register has to re-read the robot
        /// afterwards to learn its Id.
        /// </summary>
        private Result Create(RobotCreateModel model)
        {
            var result = new Result();

            try
            {
                var addEntity = new Robot()
                {
                    Name = model.Name,
                    Machine = model.Machine,
                    NextRunTime = model.NextRunTime,
                    LastRunTime = model.LastRunTime,
                    ActivationDate = model.ActivationDate,
                    Description = model.Description,
                    RobotType = model.RobotType,
                    IsActive = model.IsActive,
                    Domain = model.Domain,
                    NtUser = model.NtUser,
                    MacAddress = model.MacAddress,
                    LicenseKey = model.LicenseKey,
                };

                _robotRepository.Add(addEntity);

                // Nothing reaches the database until this commit. An exception from it is caught
                // below like any other failure.
                _unitOfWork.Commit();
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;

                _logManager.Error("Robot eklenirken bir hata alındı.", ex);
            }

            return result;
        }

        /// <summary>
        /// Edits a robot the caller can see. Admins may change every editable field. Other users
        /// may only change the operational ones: password, type, mail lists and threshold. The tag
        /// set is replaced for both kinds of caller.
        /// </summary>
        public Result Update(RobotUpdateModel model)
        {
            var result = new Result();

            try
            {
                // A negative threshold is clamped to 0 before anything else. A null threshold is
                // stored as 0 further down.
                if (model.WorkingThreshold < 0) model.WorkingThreshold = 0;

                // The query stays lazy. The non-deleted and id conditions come first, and the
                // permission filter is composed on top of them.
                var robots = _robotRepository.GetQueryable().Where(p => p.IsDeleted.Equals(false) && p.Id == model.Id);

                // Non-admins only reach a robot they own or one carrying a tag whose Users include
                // them. Union combines both queries, so a robot matching both still appears once.
                // Example: user 9 is not an owner of robot 3 but is a member of tag 2 on robot 3,
                // so user 9 gets the robot. With neither link the lookup yields null and the
                // update is refused.
                if (!_workContext.CurrentUser.IsInRole("Admin"))
                {
                    var ownerRobots = robots.Where(p => p.Owners.Count(q => q.Id.Equals(_workContext.CurrentUser.UserId)) > 0);
                    robots = robots.Where(p => p.Tags.Count(x => x.Users.Any(q => q.Id.Equals(_workContext.CurrentUser.UserId))) > 0).Union(ownerRobots);
                }

                // Tags are included so the existing collection is loaded before it is replaced
                // below.
                var robot = robots.Include(x => x.Tags).FirstOrDefault();

                if (robot is not null)
                {
                    // Only admins may rename, redescribe or activate and deactivate a robot. The
                    // else branch omits those three fields.
                    if (_workContext.CurrentUser.IsInRole("Admin"))
                    {
                        robot.Name = model.Name;
                        robot.Description = model.Description;
                        robot.IsActive = model.IsActive;
                        robot.RobotType = model.RobotType;
                        robot.InfoMailSendTo = model.InfoMailSendTo;
                        robot.ErrorMailSendTo = model.ErrorMailSendTo;
                        robot.WorkingThreshold = model.WorkingThreshold??0;
                        // The password is written only when a non-empty value arrives. A blank
                        // field keeps the stored value.
                        if (!String.IsNullOrEmpty(model.NtPassword))
                        {
                            robot.NtPassword = model.NtPassword;
                        }
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(model.NtPassword))
                        {
                            robot.NtPassword = model.NtPassword;
                        }

                        robot.RobotType = model.RobotType;
                        robot.InfoMailSendTo = model.InfoMailSendTo;
                        robot.ErrorMailSendTo = model.ErrorMailSendTo;
                        robot.WorkingThreshold = model.WorkingThreshold ?? 0;
                    }

                    // The tag set is always replaced. When TagIds is null or empty, the predicate
                    // is false for every tag, so the robot ends up with no tags. Example: TagIds
                    // {2,5}, with only tag 2 existing, leaves the robot with just tag 2. Unknown
                    // ids are dropped without an error.
                    List<Tag> tags = _tagRepository.GetAll().Where(x => model.TagIds != null && model.TagIds.Count() > 0 && model.TagIds.Contains(x.Id)).ToList();
                    robot.Tags = tags;

                    _robotRepository.Update(robot);
                    _unitOfWork.Commit();
                    result.Message =
                        string.Format(
                            CultureHelper.GetCurrentCultureResourceValueByName("UpdateSuccess"),
                            CultureHelper.GetCurrentCultureResourceValueByName("Robot"));
                    result.Success = true;
                }
                else
                {
                    // A null robot covers both cases: no such non-deleted id, or no permission.
                    // Both get the same ErrorAuthUpdate message.
                    result.Success = false;
                    result.Message = string.Format(
                    CultureHelper.GetCurrentCultureResourceValueByName("ErrorAuthUpdate"),
                    CultureHelper.GetCurrentCultureResourceValueByName("Robot"));
                }
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;

                _logManager.Error(
                    "Robot güncellenirken bir hata alındı.",
                    ex);
            }

            return result;
        }

        public Result Delete(int id)
        {
            var result = new Result();

            try
            {
                // First is expected to fail when no robot has this id, and the catch turns that
                // into a failed Result carrying the exception text. The robot is soft-deleted: the
                // row stays, flagged inactive and deleted, and the queries here that filter on
                // IsDeleted stop returning it.
                var deleteEntity = _robotRepository.First(robot => robot.Id == id);

                deleteEntity.IsActive = false;
                deleteEntity.IsDeleted = true;

                _robotRepository.Update(deleteEntity);
                _unitOfWork.Commit();
                result.Message =
                    string.Format(
                        CultureHelper.GetCurrentCultureResourceValueByName("DeleteSuccess"),
                        CultureHelper.GetCurrentCultureResourceValueByName("Robot"));
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;

                _logManager.Error(
                    "Robot silinirken bir hata alındı.",
                    ex);
            }

            return result;
        }

        /// <summary>
        /// Lists visible, non-deleted robots with their tag names, optionally narrowed to robots
        /// carrying any of selectedTagIds. Each robot then gets its live status and running
        /// scenario id from Redis. A user named "Service User" bypasses the permission filter the
        /// same way an admin does.
        /// </summary>
        public Result<IEnumerable<RobotListModel>> GetRobots(int pageNumber, List<int?> selectedTagIds)
        {
            var result = new Result<IEnumerable<RobotListModel>>();

            try
            {
                // Tags are included because TagNamesList is projected from them below.
                var robots = _robotRepository.GetQueryable().Include(x => x.Tags).Where(p => p.IsDeleted.Equals(false));

                if (!_workContext.CurrentUser.IsInRole("Admin") && _workContext.CurrentUser.Name != "Service User")
                {
                    var ownerRobots = robots.Where(p => p.Owners.Count(q => q.Id.Equals(_workContext.CurrentUser.UserId)) > 0);
                    robots = robots.Where(p => p.Tags.Count(x => x.Users.Any(q => q.Id.Equals(_workContext.CurrentUser.UserId))) > 0).Union(ownerRobots);
                }

                // A null or empty tag selection means no tag filter. Example: with selection
                // {1,3}, a robot tagged {3,8} passes because one of its tags matches.
                if (selectedTagIds is not null && selectedTagIds.Count > 0)
                {
                    robots = robots.Where(p => p.Tags.Count(x => selectedTagIds.Contains(x.Id)) > 0);
                }

                // ToList runs the query here, so the Redis lookups below work on materialized
                // models.
                var response = robots.Select(robot => new RobotListModel
                {
                    Id = robot.Id,
                    Name = robot.Name,
                    Machine = robot.Machine,
                    NextRunTime = robot.NextRunTime,
                    LastRunTime = robot.LastRunTime,
                    ActivationDate = robot.ActivationDate,
                    Description = robot.Description,
                    RobotType = robot.RobotType,
                    IsActive = robot.IsActive,
                    Domain = robot.Domain,
                    MacAddress = robot.MacAddress,
                    LicenseKey = robot.LicenseKey,
                    TagNamesList = robot.Tags.Select(q => q.Name).ToList()
                }).ToList();

                // A single try wraps the whole loop. A Redis failure or a non-numeric scenario
                // value stops filling the remaining robots, which keep their initial Status and
                // RunningScenarioId. The list is still returned as a success.
                try
                {
                    foreach (var robot in response)
                    {
                        // Keys combine robot id and tenant. Example: robot 12 in tenant t1 reads
                        // robot_status_12_t1. A missing key yields an empty status. A present key
                        // is fetched twice, once for HasValue and once for the value.
                        robot.Status = _redisStore.GetDatabase().StringGet($"robot_status_{robot.Id}_{_tenantManager.GetTenantName()}").HasValue ? _redisStore.GetDatabase().StringGet($"robot_status_{robot.Id}_{_tenantManager.GetTenantName()}").ToString() : "";
                        // The scenario key must hold integer text, and an absent key means 0.
                        // Int32.Parse throws on anything else, which ends the loop through the
                        // catch below.
                        robot.RunningScenarioId = _redisStore.GetDatabase().StringGet($"robot_scenario_{robot.Id}_{_tenantManager.GetTenantName()}").HasValue ? Int32.Parse(_redisStore.GetDatabase().StringGet($"robot_scenario_{robot.Id}_{_tenantManager.GetTenantName()}")) : 0;
                    }
                }
                catch (Exception ex)
                {
                    _logManager.Error("Robot statüleri Redis'ten alınırken hata alındı!", ex, "robot status,dashboard,redis");
                }

                // An empty list is still a success. Only the message tells the caller that no
                // robot was visible.
                if (response.Count.Equals(0))
                {
                    result.Message = "Hiçbir robot için yetkiniz bulunmamaktadır.";
                }

                result.Data = response;
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;

                _logManager.Error("Robotlar bulunurken bir hata alındı.", ex);
            }

            return result;
        }

        /// <summary>
        /// Works like GetRobots but adds a free-text search, the version field and paging.
        /// Conditions that map to columns run in the database. The status search can only run after
        /// the Redis statuses are loaded, so it is applied in memory. Paging is applied last, over
        /// the in-memory list.
        /// </summary>
        public Result<PageableModel<RobotListModel>> GetRobotsWithPagination(int pageNumber, int pageSize, string searchText, List<int> selectedTagIds)
        {
            var result = new Result<PageableModel<RobotListModel>>();

            try
            {
                // The visibility and tag-selection rules match GetRobots exactly, including the
                // Service User exemption.
                var robots = _robotRepository.GetQueryable().Include(x => x.Tags).Where(p => p.IsDeleted.Equals(false));

                if (!_workContext.CurrentUser.IsInRole("Admin") && _workContext.CurrentUser.Name != "Service User")
                {
                    var ownerRobots = robots.Where(p => p.Owners.Count(q => q.Id.Equals(_workContext.CurrentUser.UserId)) > 0);
                    robots = robots.Where(p => p.Tags.Count(x => x.Users.Any(q => q.Id.Equals(_workContext.CurrentUser.UserId))) > 0).Union(ownerRobots);
                }

                if (selectedTagIds is not null && selectedTagIds.Count > 0)
                {
                    robots = robots.Where(p => p.Tags.Count(x => selectedTagIds.Contains(x.Id)) > 0);
                }

                bool isStatus = false;
                // A null search becomes empty so the ToLower calls below cannot throw.
                searchText = searchText ?? "";

                // Status keywords are recognised in the lowercased text and replace the whole
                // search term. Each later check runs on the already replaced term. "aktif" becomes
                // "true", "pasif" becomes "false", "kapalı" becomes "not running" and "hazır"
                // becomes "ready". Each one sets isStatus, which skips the database text filter.
                if (searchText.ToLower().Contains("aktif"))
                {
                    searchText = "true";
                    isStatus = true;
                }
                if (searchText.ToLower().Contains("pasif"))
                {
                    searchText = "false";
                    isStatus = true;
                }

                if (searchText.ToLower().Contains("kapalı"))
                {
                    searchText = "not running"; 
                    isStatus = true;
                    
                }
                if (searchText.ToLower().Contains("hazır"))
                {
                    searchText = "ready";
                    isStatus = true;
                    
                }
                // Plain text is matched case-insensitively against id, name, description, machine,
                // active flag, version and any tag name. Example: "12" matches robot 12, robot
                // 112, and any robot whose name, description or machine contains 12.
                if (!String.IsNullOrEmpty(searchText) && !isStatus)
                {
                    robots = robots.Where(p => p.Id.ToString().ToLower().Contains(searchText.ToLower()) || p.Name.ToLower().Contains(searchText.ToLower()) || p.Description.ToLower().Contains(searchText.ToLower()) || p.Machine.ToLower().Contains(searchText.ToLower()) || p.IsActive.ToString().ToLower().Contains(searchText.ToLower()) || p.Version.ToString().ToLower().Contains(searchText.ToLower()) || p.Tags.Any(x => x.Name.ToString().ToLower().Contains(searchText.ToLower())));
                }

                // allData is still a query. The foreach below executes it once.
                var allData = robots.Select(robot => new RobotListModel
                {
                    Id = robot.Id,
                    Name = robot.Name,
                    Machine = robot.Machine,
                    NextRunTime = robot.NextRunTime,
                    LastRunTime = robot.LastRunTime,
                    ActivationDate = robot.ActivationDate,
                    Description = robot.Description,
                    RobotType = robot.RobotType,
                    IsActive = robot.IsActive,
                    Domain = robot.Domain,
                    MacAddress = robot.MacAddress,
                    LicenseKey = robot.LicenseKey,
                    Version = robot.Version,
                    TagNamesList = robot.Tags.Select(q => q.Name).ToList()
                });
                // The in-memory list is built so that the status filter and the paging below can
                // work on Redis-decorated models.
                List<RobotListModel> response = new List<RobotListModel>();

                // Each robot has its own try here. A bad Redis value only leaves that robot's
                // status unset, and the robot is still added to the response.
                foreach (var robot in allData)
                {
                    try
                    {
                        robot.Status = _redisStore.GetDatabase().StringGet($"robot_status_{robot.Id}_{_tenantManager.GetTenantName()}").HasValue ? _redisStore.GetDatabase().StringGet($"robot_status_{robot.Id}_{_tenantManager.GetTenantName()}").ToString() : "";
                        robot.RunningScenarioId = _redisStore.GetDatabase().StringGet($"robot_scenario_{robot.Id}_{_tenantManager.GetTenantName()}").HasValue ? Int32.Parse(_redisStore.GetDatabase().StringGet($"robot_scenario_{robot.Id}_{_tenantManager.GetTenantName()}")) : 0;
                    }
                    catch (Exception ex)
                    {
                        _logManager.Error("Robot statüleri Redis'ten alınırken hata alındı!", ex, "robot status,dashboard,redis");
                    }
                    response.Add(robot);
                }



                // The status search compares the Redis status text, and for the true/false
                // keywords also the active flag. Example: "hazır" became "ready" and keeps robots
                // whose status contains ready. "aktif" became "true" and keeps robots with
                // IsActive true or a status containing true.
                if (!String.IsNullOrEmpty(searchText) && isStatus)
                {
                    response = response.Where(p => (p.Status ?? "").ToLower().Contains(searchText.ToLower()) || p.IsActive.ToString().ToLower() == searchText).ToList();

                }

                // An empty result after all filters is still a success, with an explanatory
                // message.
                if (response.Count().Equals(0))
                {
                    result.Message = "Hiçbir robot için yetkiniz bulunmamaktadır.";
                }

                // The whole filtered list is handed to PagedList. The index passed is pageNumber -
                // 1, so a request for page 1 passes index 0.
                PageableModel<RobotListModel> pageableResponse = new PageableModel<RobotListModel>();

                // Paging model initialization
                var pagedList = new PagedList<RobotListModel>(response, pageNumber - 1, pageSize);

                // Load paging info
                pageableResponse.LoadPagedList(pagedList);

                result.Data = pageableResponse;
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;

                _logManager.Error("Robotlar bulunurken bir hata alındı.", ex);
            }

            return result;
        }

        /// <summary>
        /// Returns the editable view of one robot under the same owner-or-tag visibility as Update.
        /// A robot the user cannot see gets ErrorAuthUpdate, just like a missing one.
        /// </summary>
        public Result<RobotUpdateModel> Get(int id)
        {
            var result = new Result<RobotUpdateModel>();

            try
            {
                var robotResponse = new RobotUpdateModel();

                // No Service User exemption exists here: every non-admin, whatever the name, goes
                // through the owner-or-tag filter.
                var robots = _robotRepository.GetQueryable().Where(p => p.IsDeleted.Equals(false) && p.Id == id);

                if (!_workContext.CurrentUser.IsInRole("Admin"))
                {
                    var ownerRobots = robots.Where(p => p.Owners.Count(q => q.Id.Equals(_workContext.CurrentUser.UserId)) > 0);
                    robots = robots.Where(p => p.Tags.Count(x => x.Users.Any(q => q.Id.Equals(_workContext.CurrentUser.UserId))) > 0).Union(ownerRobots);
                }

                var robot = robots.FirstOrDefault();

                if (robot is not null)
                {
                    robotResponse.Id = robot.Id;
                    robotResponse.Name = robot.Name;
                    robotResponse.Machine = robot.Machine;
                    robotResponse.NextRunTime = robot.NextRunTime;
                    robotResponse.LastRunTime = robot.LastRunTime;
                    robotResponse.ActivationDate = robot.ActivationDate;
                    robotResponse.RobotType = robot.RobotType;
                    robotResponse.InfoMailSendTo = robot.InfoMailSendTo;
                    robotResponse.ErrorMailSendTo = robot.ErrorMailSendTo;
                    robotResponse.WorkingThreshold = robot.WorkingThreshold;
                    robotResponse.Description = robot.Description;
                    robotResponse.IsActive = robot.IsActive;
                    robotResponse.Domain = robot.Domain;
                    robotResponse.MacAddress = robot.MacAddress;
                    // The stored password is not sent back; Update keeps it when the field comes back empty.
                    robotResponse.NtPassword = "";
                    robotResponse.LicenseKey = robot.LicenseKey;
                    // When Tags is null, TagIds receives a single 0 instead of real tag ids.
                    if (robot.Tags != null)
                    {
                        robotResponse.TagIds = robot.Tags.Select(q => q.Id).ToList();
                    }
                    else
                    {
                        robotResponse.TagIds.Add(0);
                    }

                    result.Data = robotResponse;
                    result.Success = true;
                }
                else
                {
                    result.Success = false;
                    result.Message = string.Format(
                    CultureHelper.GetCurrentCultureResourceValueByName("ErrorAuthUpdate"),
                    CultureHelper.GetCurrentCultureResourceValueByName("Robot"));
                }
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;

                _logManager.Error("Robot bulunurken bir hata alındı.", ex);
            }

            return result;
        }

        /// <summary>
        /// Uses the same lookup and visibility rule as Get but returns only RobotType. An invisible
        /// or missing robot gets ErrorAuthThis.
        /// </summary>
        public Result<RobotType> GetRobotType(int id)
        {
            var result = new Result<RobotType>();

            try
            {
                var robots = _robotRepository.GetQueryable().Where(p => p.IsDeleted.Equals(false) && p.Id == id);

                if (!_workContext.CurrentUser.IsInRole("Admin"))
                {
                    var ownerRobots = robots.Where(p => p.Owners.Count(q => q.Id.Equals(_workContext.CurrentUser.UserId)) > 0);
                    robots = robots.Where(p => p.Tags.Count(x => x.Users.Any(q => q.Id.Equals(_workContext.CurrentUser.UserId))) > 0).Union(ownerRobots);
                }

                var robot = robots.FirstOrDefault();

                if (robot is not null)
                {
                    result.Data = robot.RobotType;
                    result.Success = true;
                }
                else
                {
                    result.Success = false;
                    result.Message = string.Format(
                    CultureHelper.GetCurrentCultureResourceValueByName("ErrorAuthThis"),
                    CultureHelper.GetCurrentCultureResourceValueByName("Robot"));
                }
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;

                _logManager.Error("Robot bulunurken bir hata alındı.", ex);
            }

            return result;
        }

        /// <summary>
        /// Returns every robot with IsActive true. There is no deletion or permission filter and no
        /// tag or live-status data. On failure it logs at Fatal level and sets only Message, so
        /// Success keeps its initial value.
        /// </summary>
        public Result<List<RobotListModel>> GetAll()
        {
            var result = new Result<List<RobotListModel>>();

            try
            {
                var response = _robotRepository.GetAll().Where(p => p.IsActive).Select(p =>
                      new RobotListModel
                      {
                          Id = p.Id,
                          Name = p.Name,
                          ActivationDate = p.ActivationDate,
                          Description = p.Description,
                          LastRunTime = p.LastRunTime,
                          RobotType = p.RobotType,
                          Machine = p.Machine,
                          NextRunTime = p.NextRunTime,
                          IsActive = p.IsActive
                      });

                result.Data = response.ToList();

                result.Message =
                    string.Format(
                        CultureHelper.GetCurrentCultureResourceValueByName("GetSuccessAll"),
                        CultureHelper.GetCurrentCultureResourceValueByName("Robots"));
                result.Success = true;
            }
            catch (Exception ex)
            {
                _logManager.Fatal(
                    "Robotların tümü alınırken bir hata oluştu!", ex);

                result.Message = ex.Message;
            }

            return result;
        }

        /// <summary>
        /// Handles a robot handshake. A robot is identified by machine name (sent as model.Name),
        /// NT user and domain, among non-deleted robots. A known robot gets its Version and
        /// LicenseKey refreshed. An unknown one is created as an inactive RPA robot named after its
        /// NT user, so GetAll will not list it until it is activated.
        /// </summary>
        public Result<RobotListModel> Register(HandshakeModel model)
        {

            var result = new Result<RobotListModel>();
            RobotListModel response = new RobotListModel();

            try
            {
                // Find takes the three-field key, and the deletion filter is applied afterwards. A
                // soft-deleted robot with the same key is ignored, so a fresh robot is created
                // beside it.
                var robotEntity = _robotRepository.Find(x => x.Machine == model.Name && x.NtUser == model.NtUser && x.Domain == model.Domain).Where(x => !x.IsDeleted).FirstOrDefault();

                if (robotEntity is not null)
                {
                    robotEntity.Version = model.Version;
                    robotEntity.LicenseKey = model.LicenseKey;
                    _robotRepository.Update(robotEntity);
                    _unitOfWork.Commit();

                    response = new RobotListModel
                    {
                        Id = robotEntity.Id,
                        Name = robotEntity.Name,
                        Machine = robotEntity.Machine,
                        NextRunTime = robotEntity.NextRunTime,
                        LastRunTime = robotEntity.LastRunTime,
                        ActivationDate = robotEntity.ActivationDate,
                        RobotType = robotEntity.RobotType,
                        Description = robotEntity.Description,
                        IsActive = robotEntity.IsActive,
                        Domain = robotEntity.Domain,
                        MacAddress = robotEntity.MacAddress,
                        LicenseKey = robotEntity.LicenseKey
                    };
                }
                else
                {
                    // In the handshake, model.Name carries the machine name, while the new robot's
                    // display Name is the NT user.
                    var createModel = new RobotCreateModel
                    {
                        Name = model.NtUser,
                        NtUser = model.NtUser,
                        Domain = model.Domain,
                        Machine = model.Name,
                        RobotType = RobotType.Rpa,
                        MacAddress = model.MacAddress,
                        ActivationDate = DateTime.Now,
                        IsActive = false,
                        LicenseKey = model.LicenseKey
                    };
                    // Create returns no entity, so the robot is re-read by the same three-field
                    // key to get its Id. If Create fails, response stays the empty model created
                    // above and the handshake still reports success.
                    if (this.Create(createModel).Success)
                    {
                        robotEntity = _robotRepository.Find(x => x.Machine == createModel.Machine && x.NtUser == createModel.NtUser && x.Domain == createModel.Domain).Where(x => !x.IsDeleted).FirstOrDefault();

                        response = new RobotListModel
                        {
                            Id = robotEntity.Id,
                            Name = robotEntity.Name,
                            Machine = robotEntity.Machine,
                            NextRunTime = robotEntity.NextRunTime,
                            LastRunTime = robotEntity.LastRunTime,
                            ActivationDate = robotEntity.ActivationDate,
                            RobotType = robotEntity.RobotType,
                            Description = robotEntity.Description,
                            IsActive = robotEntity.IsActive,
                            Domain = robotEntity.Domain,
                            MacAddress = robotEntity.MacAddress,
                            LicenseKey = robotEntity.LicenseKey
                        };
                    }
                }

                result.Data = response;

                result.Message =
                    string.Format(
                        CultureHelper.GetCurrentCultureResourceValueByName("ProcessSuccess"),
                        CultureHelper.GetCurrentCultureResourceValueByName("RobotHandshake"));
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;

                _logManager.Error(
                    "Robot handshake işlemi sırasında bir hata alındı.",
                    ex);
            }

            return result;
        }

        /// <summary>
        /// Stamps LastRunTime with the server's local time on the robot matched by machine, NT user
        /// and domain, but only if that robot is active and not deleted. An inactive robot is
        /// treated as not found and logged at Info level with the three key values.
        /// </summary>
        public Result UpdateLastRuntime(HandshakeModel model)
        {
            var result = new Result();

            try
            {
                // A null model sets only the message. Success is left unset rather than written
                // false.
                if (model is null)
                {
                    result.Message = "Robot son çalışma tarihi güncellenirken bir hata alındı.";
                    _logManager.Info("UpdateLastRuntime metodunda model boş geldiği için bir hata alındı.", "");
                }
                else
                {
                    var robotEntity = _robotRepository.Find(x => x.Machine == model.Name && x.NtUser == model.NtUser && x.Domain == model.Domain).Where(x => !x.IsDeleted && x.IsActive).FirstOrDefault();

                    if (robotEntity is not null)
                    {
                        robotEntity.LastRunTime = DateTime.Now;
                        _robotRepository.Update(robotEntity);
                        _unitOfWork.Commit();
                        result.Message = "Robot son çalışma tarihi başarıyla gerçekleştirildi!";
                        result.Success = true;
                    }
                    else
                    {
                        result.Message = "Robot son çalışma tarihi güncellenirken bir hata alındı.";
                        result.Success = false;
                        _logManager.Info("UpdateLastRuntime metodunda robot bulunamadığı için bir hata alındı." + "Name : " + model.Name + " - NtUser : " + model.NtUser + " - Domain : " + model.Domain, "");
                    }
                }
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;

                _logManager.Error(
                    "UpdateLastRuntime metodunda Robot son çalışma tarihi güncellenirken bir hata alındı.",
                    ex);
            }

            return result;
        }

        /// <summary>
        /// Fills LicenseKey only when the matching robot has none, so an existing key is never
        /// overwritten here. Deletion state is not part of the match. The call reports success
        /// whether or not any robot matched.
        /// </summary>
        public Result UpdateProductKeyIfNull(HandshakeModel model)
        {
            var result = new Result();

            try
            {
               
                var robotEntity = _robotRepository.Find(x => x.Machine == model.Name && x.NtUser == model.NtUser && x.Domain == model.Domain).Where(x=>x.LicenseKey == null).FirstOrDefault();

                if (robotEntity is not null)
                {
                    robotEntity.LicenseKey = model.LicenseKey;
                    _robotRepository.Update(robotEntity);
                    _unitOfWork.Commit();
                }
                result.Message = "Robot ürün anahtarı güncelleme işlemi başarıyla gerçekleştirildi!";
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;

                _logManager.Error(
                    "Robot ürün anahtarı güncellenirken bir hata alındı.",
                    ex);
            }

            return result;
        }

        /// <summary>
        /// Resolves the robot under the caller's visibility rules and hands it to the private
        /// Trigger. An invisible robot arrives there as null and fails with the message built
        /// there. On an exception only the message is set.
        /// </summary>
        public Result Trigger(TriggerScenarioModel model)
        {
            var result = new Result();

            try
            {
                // As in Update, only admins skip the owner-or-tag filter. There is no Service User
                // exemption here.
                var robots = _robotRepository.GetQueryable().Where(p => p.IsDeleted.Equals(false) && p.Id.Equals(model.RobotId));

                if (!_workContext.CurrentUser.IsInRole("Admin"))
                {
                    var ownerRobots = robots.Where(p => p.Owners.Count(q => q.Id.Equals(_workContext.CurrentUser.UserId)) > 0);
                    robots = robots.Where(p => p.Tags.Count(x => x.Users.Any(q => q.Id.Equals(_workContext.CurrentUser.UserId))) > 0).Union(ownerRobots);
                }

                var robot = robots.FirstOrDefault();

                result = Trigger(model, robot);
            }
            catch (Exception ex)
            {
                _logManager.Error($"Senaryo tetikleme hatası. Senaryo: {model.Scenario} RobotId: {model.RobotId}", ex, $"scenario,trigger,{model.Scenario},{model.RobotId}");
                result.Message = $"Senaryo tetikleme hatası. Senaryo: {model.Scenario} RobotId: {model.RobotId} Hata:{ex.Message}";
            }

            return result;
        }

        /// <summary>
        /// Trigger path that needs no user context. The robot is looked up with a direct query
        /// against the tenant database named in the model, with no permission filter. Only Name is
        /// loaded. That is enough because the private Trigger uses model.RobotId, not robot.Id, for
        /// both the database update and the Redis channel.
        /// </summary>
        public Result ServiceTrigger(TriggerScenarioModel model)
        {
            Result result = new Result();

            try
            {
   
                var connectionString = ConnectionStringHelper.GetForTenantDatabaseIfExist(model.TenanatName);
                var sql = "SELECT Name FROM Robots (NOLOCK) WHERE Id = @Id AND IsDeleted = 0";
                using (var adoHelper = new AdoHelper(connectionString, 300))
                {

                    // Tables[0] holds the single SELECT's rows. FirstOrDefault yields null when
                    // the id is missing or deleted, and the private Trigger reports that as a
                    // failure.
                    var robot = adoHelper.ExecDataSet(sql, "Id", model.RobotId).Tables[0].AsEnumerable().Select(p => new Robot
                    {
                        Name = p.Field<string>("Name")
                    }).FirstOrDefault();

                    result = Trigger(model, robot);
                }
            }
            catch (Exception ex)
            {
                _logManager.Error($"Senaryo tetikleme hatası. Senaryo: {model.Scenario} RobotId: {model.RobotId}", ex, $"scenario,trigger,{model.Scenario},{model.RobotId}");
                result.Message = $"Senaryo tetikleme hatası. Senaryo: {model.Scenario} RobotId: {model.RobotId} Hata:{ex.Message}";
            }

            return result;
        }

        /// <summary>
        /// First closes every open transaction of the robot (EndDate still null) with the current
        /// time, so earlier unfinished runs do not stay open once a new one is requested. If this
        /// cleanup fails, the failure is logged and the trigger is still published.
        /// </summary>
        private Result Trigger(TriggerScenarioModel model, Robot robot)
        {
            var result = new Result();

            if (robot is not null)
            {
                try
                {
               
                    var connectionString = ConnectionStringHelper.GetForTenantDatabaseIfExist(model.TenanatName);
                    var sql = "SELECT Id, EndDate FROM RobotScenarioTransactions (NOLOCK) WHERE Robot_Id = @Id AND EndDate IS NULL";
                    using (var adoHelper = new AdoHelper(connectionString, 300))
                    {
                        var robotScenarioTransactions = adoHelper.ExecDataSet(sql, "Id", model.RobotId).Tables[0].AsEnumerable().Select(p => new RobotScenarioTransaction()
                        {
                            Id = p.Field<int>("Id"),
                            EndDate = p.Field<DateTime?>("EndDate")
                        }).ToList();

                        if (robotScenarioTransactions.Count > 0)
                        {
                            foreach (var transaction in robotScenarioTransactions)
                            {
                                var updateQuery = "UPDATE RobotScenarioTransactions SET EndDate = @EndDate WHERE Id = @Id";
                                // One UPDATE runs per open row, all on the same AdoHelper.
                                // Example: three open transactions mean three statements with the
                                // same EndDate value.
                                adoHelper.ExecNonQuery(updateQuery, "@EndDate", DateTime.Now, "@Id", transaction.Id);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logManager.Error($"Tamamlanmamış transactionlar getirilirken bir hata alındı.", ex);
                }

                // Publish returns how many subscribers received the message. "0" means nothing is
                // subscribed to that channel, which is reported as ErrorTriggeredScenarioMessage.
                // Example: robot 12, tenant t1, scenario Invoice, trigger 5 publishes
                // "Invoice;5;12;t1" on robot_trigger_12_t1.
                if (_redisStore.GetDatabase().Multiplexer.GetSubscriber().Publish($"robot_trigger_{model.RobotId}_{model.TenanatName}", $"{model.Scenario};{model.TriggerId.ToString()};{model.RobotId.ToString()};{model.TenanatName}").ToString() != "0")
                {
                    result.Success = true;
                    result.Message =
                        string.Format(
                            CultureHelper.GetCurrentCultureResourceValueByName("SuccessTriggeredScenarioMessage"),
                            model.Scenario,
                            robot.Name);
                }
                else
                {
                    result.Success = false;
                    result.Message =
                        string.Format(
                            CultureHelper.GetCurrentCultureResourceValueByName("ErrorTriggeredScenarioMessage"),
                            model.Scenario,
                            robot.Name);
                }
            }
            else
            {
                result.Success = false;
                // robot is null in this branch, so the robotname part comes from the model and the
                // trailing robot part is empty.
                result.Message = $"tenant: {model.TenanatName}, robotid: {model.RobotId}, robotname: {model.RobotName}, robot: {robot?.Name}";
            }

            return result;
        }

        /// <summary>
        /// Checks visibility the same way Trigger does, then publishes "{robotId};{tenantName}" on
        /// robot_stop_{robotId}_{tenantName}. Example: robot 12 in t1 sends "12;t1" on
        /// robot_stop_12_t1. A zero subscriber count is reported as ErrorRobotStopped. Nothing is
        /// written to the database.
        /// </summary>
        public Result Stop(int robotId, string tenantName)
        {
            var result = new Result();

            try
            {
                var robots = _robotRepository.GetQueryable().Where(p => p.IsDeleted.Equals(false) && p.Id.Equals(robotId));

                if (!_workContext.CurrentUser.IsInRole("Admin"))
                {
                    var ownerRobots = robots.Where(p => p.Owners.Count(q => q.Id.Equals(_workContext.CurrentUser.UserId)) > 0);
                    robots = robots.Where(p => p.Tags.Count(x => x.Users.Any(q => q.Id.Equals(_workContext.CurrentUser.UserId))) > 0).Union(ownerRobots);
                }

                var robot = robots.FirstOrDefault();

                if (robot is not null)
                {
                    if (_redisStore.GetDatabase().Multiplexer.GetSubscriber().Publish($"robot_stop_{robotId}_{tenantName}", $"{robotId.ToString()};{tenantName}").ToString() != "0")
                    {
                        result.Success = true;
                        result.Message =
                            string.Format(
                                CultureHelper.GetCurrentCultureResourceValueByName("SuccessRobotStopped"),
                                robot.Name);
                    }
                    else
                    {
                        result.Success = false;
                        result.Message = string.Format(
                            CultureHelper.GetCurrentCultureResourceValueByName("ErrorRobotStopped"),
                            robot.Name);
                    }
                }
                else
                {
                    result.Success = false;
                    result.Message = CultureHelper.GetCurrentCultureResourceValueByName("ErrorAuthStoopedRobot");
                }
            }
            catch (Exception ex)
            {
                // On exception only the message is set, as in Trigger.
                _logManager.Error($"Robot durdurma hatası. RobotId: {robotId}", ex, $"robot,stop,{robotId}");
                result.Message = $"Robot durdurma hatası. RobotId: {robotId} Hata:{ex.Message}";
            }

            return result;
        }

        /// <summary>
        /// Builds the profile view of one visible robot. The counts come from the transaction
        /// repository. Run time, scheduled and periodic jobs, and recent actions each have their
        /// own try. A failing part is logged and keeps its empty default, while the rest of the
        /// profile is still returned.
        /// </summary>
        public Result<RobotProfileModel> GetRobotProfile(int id)
        {
            var result = new Result<RobotProfileModel>();

            try
            {
                var robots = _robotRepository.GetQueryable().Where(p => p.IsDeleted.Equals(false) && p.Id == id);


                // A failure while composing the role filter is logged with its own tags and
                // rethrown. The outer catch then fails the whole call.
                try
                {
                    if (!_workContext.CurrentUser.IsInRole("Admin"))
                    {
                        var ownerRobots = robots.Where(p => p.Owners.Count(q => q.Id.Equals(_workContext.CurrentUser.UserId)) > 0);
                        robots = robots.Where(p => p.Tags.Count(x => x.Users.Any(q => q.Id.Equals(_workContext.CurrentUser.UserId))) > 0).Union(ownerRobots);
                    }
                }
                catch (Exception ex)
                {
                    _logManager.Error("Robot profil rol kontrolünde hata!", ex, "orchestrator, robot profile");
                    throw;
                }

                var robot = robots.FirstOrDefault();

                if (robot is not null)
                {
                    // Three separate queries give error runs, all runs and the summed
                    // SuccessProcessCount. DefaultIfEmpty(0) keeps the sum at 0 for a robot with
                    // no transactions.
                    int failRuns = _robotScenarioTransactionRepository.GetQueryable().Where(p => p.Robot.Id == id && p.IsError == true).Count();
                    int runs = _robotScenarioTransactionRepository.GetQueryable().Where(p => p.Robot.Id == id).Count();
                    int successProcessCount = _robotScenarioTransactionRepository.GetQueryable().Where(p => p.Robot.Id == id).Select(p=>p.SuccessProcessCount).DefaultIfEmpty(0).Sum();
                    string timeOfRuns = "";

                    List<NameValueModel> scheduledJobs = new List<NameValueModel>();
                    List<NameValueModel> periodicJobs = new List<NameValueModel>();

                    List<RobotActionListModel> robotActionModels = new List<RobotActionListModel>();
                    List<RobotScenarioTransactionListModel> robotScenarioTransactionListModel = new List<RobotScenarioTransactionListModel>();

                    try
                    {
                        // The run-time figure comes from a stored report query,
                        // RobotTimeOfRunsRobotProfile, run with @ID and the tenant. The RunTime
                        // column of its first row is shown as text. A missing or duplicated
                        // report, or a query with no rows, throws here and only leaves timeOfRuns
                        // empty.
                        var report = _reportRepository.Single(p => p.Name == "RobotTimeOfRunsRobotProfile");
                        timeOfRuns = GenericQueryHelper.ExecDataset(report.DbType, report.Query, new object[] { "@ID", id }, _tenantManager.GetTenantName(), false).Tables[0].Rows[0]["RunTime"].ToString();

                    }
                    catch (Exception ex)
                    {
                        _logManager.Error("Robot çalışma süreleri Query ile DB'den getirilirken hata alındı!", ex, "robot, robot run time, query");
                    }

                    try
                    {
                        // These private helpers catch their own errors. After a failure they
                        // return Success false, with Data holding whatever entries were added
                        // before it.
                        scheduledJobs = this.GetScheduledJobs(id).Data;
                        periodicJobs = this.GetPeriodicJobs(id).Data;
                    }
                    catch (Exception ex)
                    {
                        _logManager.Error("Robotun planlanmış ve periyodik işleri Query ile DB'den getirilirken hata alındı!", ex, "robot, robot scheduled job, robot periodic job, query");
                    }

                    try
                    {
                        // AsEnumerable loads the filtered robot, and its 50 newest actions are
                        // then taken in memory. The query is restricted to one id, so
                        // FirstOrDefault picks that robot's list. Transactions are returned in
                        // full, reduced to Id and StartDate.
                        var robotActions = robots.AsEnumerable().Select(p => p.Actions.OrderByDescending(x => x.InsertedDate).Take(50)).ToList();
                        var robotScenarioTransactions = robots.Select(p => p.Transactions).ToList();


                        robotActionModels = robotActions.FirstOrDefault().Select(p => new RobotActionListModel { Title = p.Title, Description = p.Description, Type = p.Type, CreateDate = p.InsertedDate }).ToList();
                        robotScenarioTransactionListModel = robotScenarioTransactions.FirstOrDefault().Select(transaction => new RobotScenarioTransactionListModel { Id = transaction.Id, StartDate = transaction.StartDate }).ToList();

                    }
                    catch (Exception ex)
                    {
                        _logManager.Error("Robotun aksiyon ve işlemleri getirilirken hata alındı!", ex, "robot, robot transaction, robot action");
                    }

                    var response = new RobotProfileModel
                    {
                        Id = robot.Id,
                        Name = robot.Name,
                        NtUserName = robot.NtUser,
                        Machine = robot.Machine,
                        RobotType = robot.RobotType,
                        NextRunTime = robot.NextRunTime,
                        LastRunTime = robot.LastRunTime,
                        ActivationDate = robot.ActivationDate,

                        NumberOfRuns = runs,
                        NumberOfErrors = failRuns,
                        SuccessProcessCount = successProcessCount,
                        TimeOfRuns = timeOfRuns,
                        Description = robot.Description,
                        IsActive = robot.IsActive,
                        Domain = robot.Domain,
                        MacAddress = robot.MacAddress,
                        RobotActions = robotActionModels,
                        ScheduledJobs = scheduledJobs,
                        PeriodicJobs = periodicJobs,
                        RobotScenarioTransactionListModel = robotScenarioTransactionListModel,
                        Version = robot.Version
                    };

                    result.Data = response;
                    result.Success = true;
                }
                else
                {
                    result.Success = false;
                    result.Message = CultureHelper.GetCurrentCultureResourceValueByName("ErrorAuthDisplayProfile");
                }
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;

                _logManager.Error("Robot bulunurken bir hata alındı.", ex);
            }

            return result;
        }

        /// <summary>
        /// Reads one-off scheduled jobs for the robot from the stored report query
        /// ScheduledJobQuery. Only rows whose InvocationData mentions Trigger are kept. The
        /// scenario name is the third comma-separated piece of Arguments, with the escaped key,
        /// backslashes and quotes stripped. The run time is the first piece of Data, with its
        /// EnqueueAt prefix and trailing Z removed, parsed, shifted by a fixed three hours and
        /// shown as dd.MM.yyyy HH:mm. Example: a stored 10:30 is shown as 13:30.
        /// </summary>
        private Result<List<NameValueModel>> GetScheduledJobs(int robotId)
        {
            var result = new Result<List<NameValueModel>>();

            try
            {
                result.Data = new List<NameValueModel>();

                // Single requires exactly one report with this name. Otherwise the catch returns
                // Success false with an empty Data list.
                var report = _reportRepository.Single(p => p.Name == "ScheduledJobQuery");

                DataTable robotTable = GenericQueryHelper.ExecDataset(report.DbType, report.Query, new object[] { "@RobotId", robotId.ToString(), "@TenantName", _tenantManager.GetTenantName() }, _tenantManager.GetTenantName(), true).Tables[0];

                for (int i = 0; i < robotTable.Rows.Count; i++)
                {
                    string jobId = robotTable.Rows[i]["Id"].ToString();
                    string invocationData = robotTable.Rows[i]["InvocationData"].ToString();
                    string arguments = robotTable.Rows[i]["Arguments"].ToString();
                    string data = robotTable.Rows[i]["Data"].ToString();

                    if (invocationData.Contains("Trigger"))
                    {
                        // The piece positions are fixed. Arguments with fewer than three pieces,
                        // or a time that does not parse, throw and fail the call, and rows handled
                        // earlier remain in Data.
                        string[] argumentParts = arguments.Split(',');
                        string[] dataParts = data.Split(',');

                        NameValueModel scheduledJob = new NameValueModel()
                        {
                            Id = Convert.ToInt32(jobId),
                            Name = argumentParts[2].Replace("\\\"Scenario\\\":\\\"", "").Replace("\\", "").Replace("\"", ""),
                            Value = Convert.ToDateTime(dataParts[0].Replace("{\"EnqueueAt\":\"", "").Replace("Z\"", "").Replace("T", " ")).AddHours(3).ToString("dd.MM.yyyy HH:mm"),
                        };

                        result.Data.Add(scheduledJob);
                        
                    }
                }
 
                result.Success = true;
                result.Message = "Job'lar başarıyla getirildi.";
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;

                _logManager.Error("Robot Scheduled Job'lar alınırken bir hata alındı.", ex);
            }

            return result;
        }

        /// <summary>
        /// Inserts the action row with raw SQL rather than through the entity model, then commits.
        /// After that, RobotActionNotify decides the final Success and Message. The First lookup
        /// comes before the insert, so a missing or deleted robot is meant to fail the call before
        /// any row is written.
        /// </summary>
        public Result CreateRobotAction(RobotActionCreateModel model)
        {
            var result = new Result();

            try
            {
                var robot = _robotRepository.First(x => x.Id == model.RobotId && !x.IsDeleted);

                var entity = new RobotAction()
                {
                    Type = model.Type,
                    Title = model.Title,
                    Description = model.Description,
                    ScenarioId = model.ScenarioId,
                };
                // Without a CurrentUser the action is stamped with id 0 and the name
                // "UnAuthorized". Otherwise the name reads like "user1 (First Last)".
                int insertedUserId = _workContext.CurrentUser != null ? _workContext.CurrentUser.UserId : 0;
                string insertedUser = _workContext.CurrentUser != null ? _workContext.CurrentUser.Name + " (" + _workContext.CurrentUser.FirstName + " " + _workContext.CurrentUser.LastName + ")" : "UnAuthorized";

                // A null ScenarioId is stored as 0.
                SqlParameter[] parameters =
                {
                            new SqlParameter("@Type", entity.Type),
                            new SqlParameter("@Title", entity.Title),
                            new SqlParameter("@Description", entity.Description),
                            new SqlParameter("@ScenarioId", entity.ScenarioId == null ? 0 : entity.ScenarioId),
                            new SqlParameter("@Robot_Id", model.RobotId),
                            new SqlParameter("@IsActive", true),
                            new SqlParameter("@IsDeleted", false),
                            new SqlParameter("@InsertedUserId", insertedUserId),
                            new SqlParameter("@InsertedUser", insertedUser),
                            new SqlParameter("@InsertedDate", DateTime.Now)
                        };
                _robotActionRepository.ExecuteQuery(@"INSERT INTO RobotActions (Type, Title, Description, ScenarioId, Robot_Id, IsActive, IsDeleted, InsertedUserId, InsertedUser, InsertedDate) VALUES (@Type, @Title, @Description, @ScenarioId, @Robot_Id, @IsActive, @IsDeleted, @InsertedUserId, @InsertedUser, @InsertedDate) SELECT TOP 1 * FROM RobotActions WITH (NOLOCK)", parameters).FirstOrDefault();
                _unitOfWork.Commit();

                // Notification and mail run after the commit, so the action row already exists if
                // they fail. Such a failure reaches the catch below, and the call is reported as
                // failed even though the insert stayed.
                var notificationResult = RobotActionNotify(model);

                result.Success = notificationResult.Success;
                result.Message = notificationResult.Message;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;

                _logManager.Error(
                    "Robot Aksiyonu eklenirken bir hata alındı.",
                    ex);
            }
            return result;
        }

        /// <summary>
        /// Turns a robot action into one notification per owner and at most one e-mail. This method
        /// has no try block, so a missing robot or scenario raises an exception to the caller. The
        /// type maps Complete to Success, Error to Error and anything else to Warning. Example:
        /// "Started" becomes a Warning notification.
        /// </summary>
        public Result RobotActionNotify(RobotActionCreateModel model)
        {
            var result = new Result();
            int insertedUserId = _workContext.CurrentUser != null ? _workContext.CurrentUser.UserId : 0;
            string insertedUser = _workContext.CurrentUser != null ? _workContext.CurrentUser.Name + " (" + _workContext.CurrentUser.FirstName + " " + _workContext.CurrentUser.LastName + ")" : "UnAuthorized";
            var robot = _robotRepository.First(x => x.Id == model.RobotId && !x.IsDeleted);
            var notificationType = NotifyType.Success;
            switch (model.Type)
            {
                case "Complete":
                    notificationType = NotifyType.Success;
                    break;
                case "Error":
                    notificationType = NotifyType.Error;
                    break;
                default:
                    notificationType = NotifyType.Warning;
                    break;
            }
            // With a robot present, the title gains the robot name. Example: "Done" on robot
            // Packer becomes "Done - Robot adı: Packer".
            var notificationTitle = model.Title ?? "";
            if (robot is not null)
            {
                notificationTitle = model.Title + " - Robot adı: " + robot.Name;
            }


            // Each notification is created unopened in category Robotlar. A robot without owners
            // gets none.
            foreach (var owner in robot.Owners.ToList())
            {
                NotificationCreateUpdateModel notificationCreateUpdateModel = new NotificationCreateUpdateModel
                {
                    Type = notificationType,
                    Title = notificationTitle,
                    Description = model.Description,
                    Status = NotificationStatusType.Unopened,
                    UserId = owner.Id,
                    RobotId = model.RobotId,
                    NotificationCategoryName = "Robotlar",
                };
                _notificationService.Create(notificationCreateUpdateModel);
            }

            result.Success = true;
            //mail gönder
            if (model.ScenarioId != null && model.ScenarioId != 0)
            {
                // Scenario-level addresses take precedence. When the action names a scenario and
                // that scenario has an address for this kind of action, that mail is sent and the
                // method returns, skipping the robot-level mails below. First throws if the
                // scenario is missing or deleted. Example: an Error action for a scenario with an
                // empty ErrorMailSendTo falls through to the robot's ErrorMailSendTo.
                var scenarioEntity = _scenarioRepository.Find(x => x.Id == model.ScenarioId && !x.IsDeleted).ToList().Select(x => new Scenario
                {
                    InfoMailSendTo = x.InfoMailSendTo,
                    VersionMailSendTo = x.VersionMailSendTo,
                    ErrorMailSendTo = x.ErrorMailSendTo,
                    Description = x.Description,
                }).First();
                if (!String.IsNullOrEmpty(scenarioEntity.InfoMailSendTo) && model.Type != "Error")
                {
                    //mail gönder
                    this._emailSender.Send(Assets.MailFrom, Assets.MailPassword, "RPA", Assets.SmtpAdress, Assets.SmtpPort, false,
                                             scenarioEntity.InfoMailSendTo, "", model.Title + " - " + scenarioEntity.Description,
                                             DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss") + " - " + model.Description, Priority.Normal);
                    return result;
                }
                else if (!String.IsNullOrEmpty(scenarioEntity.ErrorMailSendTo) && model.Type == "Error")
                {

                    this._emailSender.Send(Assets.MailFrom, Assets.MailPassword, "RPA", Assets.SmtpAdress, Assets.SmtpPort, false,
                                             scenarioEntity.ErrorMailSendTo, "", model.Title + " - " + scenarioEntity.Description,
                                             DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss") + " - " + model.Description, Priority.Normal);
                    return result;
                }
            }
            // Robot-level routing sends non-error actions to InfoMailSendTo and Error actions to
            // ErrorMailSendTo. An empty address sends nothing. The body carries the timestamp,
            // robot id and name, the description and, for an authenticated caller, who took the
            // action.
            if (!String.IsNullOrEmpty(robot.InfoMailSendTo) && model.Type != "Error")
            {
                var actionUser = insertedUser != "UnAuthorized" ? " Aksiyon alan kullanıcı: " + insertedUser : string.Empty;
                var subtext = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss") + " - " + $"Robot ID: {robot.Id} Robot Name: {robot.Name}" + " - " + model.Description + actionUser;
                this._emailSender.Send(Assets.MailFrom, Assets.MailPassword, "RPA", Assets.SmtpAdress, Assets.SmtpPort, false,
                                         robot.InfoMailSendTo, "", model.Title + " - " + robot.Description, subtext, Priority.Normal);
            }
            else if (!String.IsNullOrEmpty(robot.ErrorMailSendTo) && model.Type == "Error")
            {
                var actionUser = insertedUser != "UnAuthorized" ? " Aksiyon alan kullanıcı: " + insertedUser : string.Empty;
                var subtext = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss") + " - " + $"Robot ID: {robot.Id} Robot Name: {robot.Name}" + model.Description + actionUser;
                this._emailSender.Send(Assets.MailFrom, Assets.MailPassword, "RPA", Assets.SmtpAdress, Assets.SmtpPort, false,
                                         robot.ErrorMailSendTo, "", model.Title + " - " + robot.Description, subtext, Priority.Normal);
            }


            return result;
        }

        /// <summary>
        /// Splits active, non-deleted users into the robot's current owners and everyone else, so
        /// both lists can be shown side by side. Single throws for a missing robot. It throws again
        /// if an owner is not found exactly once among the users, which fails the call.
        /// </summary>
        public Result<RobotOwnerModel> GetOwnerList(int id)
        {
            var result = new Result<RobotOwnerModel>();

            try
            {
                var owners = _robotRepository.Single(x => x.Id == id && !x.IsDeleted).Owners.Where(p => p.IsDeleted.Equals(false) && p.IsActive.Equals(true)).Select(p => new UserListModel
                {
                    Id = p.Id,
                    EmailAddress = p.EmailAddress,
                    UserName = p.UserName,
                    FirstName = p.FirstName,
                    LastName = p.LastName
                }).ToList();

                var users = _userRepository.GetQueryable().Where(p => p.IsActive && p.IsDeleted.Equals(false)).Select(p => new UserListModel
                {
                    Id = p.Id,
                    EmailAddress = p.EmailAddress,
                    UserName = p.UserName,
                    FirstName = p.FirstName,
                    LastName = p.LastName
                }).ToList();

                foreach (UserListModel owner in owners)
                {
                    // Removal matches on Id through Single, because the owner and user models are
                    // separate objects even for the same user.
                    users.Remove(users.Single(p => p.Id == owner.Id));
                }

                var response = new RobotOwnerModel()
                {
                    Users = users,
                    Owners = owners
                };

                result.Data = response;
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;

                _logManager.Error(
                    "Robot kullanıcı ilişkisi getirilirken bir hata alındı.",
                    ex);
            }

            return result;
        }

        /// <summary>
        /// Replaces the owner set in two commits: the clear is committed first, then the new owners
        /// and notifications. Because of that order, an unknown user id throws after the clear and
        /// leaves the robot with no owners. A 0 anywhere in selectedIds means "no owners": the set
        /// is cleared and nothing is added. Example: {0, 4} clears everything.
        /// </summary>
        public Result UpdateOwners(int id, int[] selectedIds, string description)
        {
            var result = new Result();

            try
            {
                var updateEntity = _robotRepository.Single(p => p.Id == id && p.IsDeleted == false);
                updateEntity.Owners.Clear();
                _unitOfWork.Commit();

                if (!selectedIds.Contains(0))
                {
                    var ownerList = new List<string>();
                    foreach (var ownerId in selectedIds)
                    {
                        var user = _userRepository.Single(p => p.Id == ownerId);
                        ownerList.Add(user.FirstName + " " + user.LastName);
                        updateEntity.Owners.Add(user);

                    }
                    // The text lists every new owner on its own line. It is sent to each new
                    // owner, not to the removed ones.
                    string notificationText = $" {updateEntity.Name} robotunun kullanıcıları aşağıdaki gibi güncellendi {Environment.NewLine} {string.Join(Environment.NewLine, ownerList)}";

                    var owners = updateEntity.Owners.ToList();
                    foreach (var owner in owners)
                    {
                        NotificationCreateUpdateModel notificationCreateUpdateModel = new NotificationCreateUpdateModel
                        {
                            Type = NotifyType.Warning,
                            Title = "Robotlar",
                            Description = notificationText,
                            Status = NotificationStatusType.Unopened,
                            UserId = owner.Id,
                            RobotId = updateEntity.Id,
                            NotificationCategoryName = "Robotlar",
                        };
                        _notificationService.Create(notificationCreateUpdateModel);
                    }

                    _unitOfWork.Commit();
                }

                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;

                _logManager.Error(
                    "Robot kullanıcı yetkisi güncellenirken bir hata alındı.",
                    ex);
            }

            return result;
        }

        /// <summary>
        /// Performs the same split as GetOwnerList, for scenarios: those linked to the robot and
        /// all other non-deleted scenarios. A linked scenario missing from the full list makes
        /// Single throw and fails the call.
        /// </summary>
        public Result<RobotScenarioRelationModel> GetScenarioOwnerList(int id)
        {
            var result = new Result<RobotScenarioRelationModel>();

            try
            {
                var ownerScenarios = _robotRepository.Single(x => x.Id == id && !x.IsDeleted).Scenarios.Where(p => p.IsDeleted.Equals(false)).Select(p => new ScenarioListModel
                {
                    Id = p.Id,
                    Name = p.Name
                }).ToList();

                var scenarios = _scenarioRepository.GetQueryable().Where(p => p.IsDeleted.Equals(false)).Select(p => new ScenarioListModel
                {
                    Id = p.Id,
                    Name = p.Name
                }).ToList();

                foreach (ScenarioListModel owner in ownerScenarios)
                {
                    scenarios.Remove(scenarios.Single(p => p.Id == owner.Id));
                }

                var response = new RobotScenarioRelationModel()
                {
                    Scenarios = scenarios,
                    OwnerScenarios = ownerScenarios
                };

                result.Data = response;
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;

                _logManager.Error(
                    "Robot senaryo ilişkileri getirilirken bir hata alındı.",
                    ex);
            }

            return result;
        }

        /// <summary>
        /// Uses the same two-commit replace as UpdateOwners, for scenarios, with 0 as the
        /// clear-only marker. It sends no notifications. UpdateScenarioNotification reports the
        /// saved set separately.
        /// </summary>
        public Result UpdateScenarioOwners(int id, int[] selectedIds, string description)
        {
            var result = new Result();

            try
            {
                var updateEntity = _robotRepository.Single(p => p.Id == id && p.IsDeleted == false);
                updateEntity.Scenarios.Clear();
                _unitOfWork.Commit();

                if (!selectedIds.Contains(0))
                {
                    List<string> scenarioNameList = new List<string>();

                    foreach (var ownerId in selectedIds)
                    {
                        // Single throws for an unknown id after the clear has been committed,
                        // which leaves the robot with no scenarios.
                        var scenario = _scenarioRepository.Single(p => p.Id == ownerId);
                        scenarioNameList.Add(scenario.Name);
                        updateEntity.Scenarios.Add(_scenarioRepository.Single(p => p.Id == ownerId));
                    }

                    _unitOfWork.Commit();
                }

                result.Message =
                    string.Format(
                        CultureHelper.GetCurrentCultureResourceValueByName("ProcessSuccess"),
                        CultureHelper.GetCurrentCultureResourceValueByName("RobotScenarioReleating"));
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;

                _logManager.Error(
                    "Robot senaryo ilişkileri güncellenirken bir hata alındı.",
                    ex);
            }

            return result;
        }

        /// <summary>
        /// Changes none of the links. It reads the robot's current Scenarios, so it reflects
        /// whatever was last committed, and sends each owner a Warning notification listing the
        /// scenario names one per line.
        /// </summary>
        public Result UpdateScenarioNotification(int id, int[] selectedIds, string description)
        {
            var result = new Result();

            try
            {
                var updateEntity = _robotRepository.Single(p => p.Id == id && p.IsDeleted == false);

                _unitOfWork.Commit();

                var scenarioList = updateEntity.Scenarios.ToList();
                string notificationText = $" {updateEntity.Name} robotunun senaryoları aşağıdaki gibi güncellendi {Environment.NewLine} {string.Join(Environment.NewLine, scenarioList.Select(s => s.Name))}";

                var owners = updateEntity.Owners.ToList();
                foreach (var owner in owners)
                {
                    NotificationCreateUpdateModel notificationCreateUpdateModel = new NotificationCreateUpdateModel
                    {
                        Type = NotifyType.Warning,
                        Title = "Robotlar",
                        Description = notificationText,
                        Status = NotificationStatusType.Unopened,
                        UserId = owner.Id,
                        RobotId = updateEntity.Id,
                        NotificationCategoryName = "Robotlar",
                    };
                    _notificationService.Create(notificationCreateUpdateModel);
                }

                result.Message =
                    string.Format(
                        CultureHelper.GetCurrentCultureResourceValueByName("ProcessSuccess"),
                        CultureHelper.GetCurrentCultureResourceValueByName("RobotScenarioReleating"));
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;

                _logManager.Error(
                    "Robot senaryo ilişkileri güncellenirken bir hata alındı.",
                    ex);
            }

            return result;
        }

        /// <summary>
        /// Returns the robot's non-deleted actions with InsertedDate strictly between startTime and
        /// endTime. Both bounds are exclusive. An empty list gives Success false with no message.
        /// Single throws for a missing or deleted robot.
        /// </summary>
        public Result<List<RobotActionListModel>> CreateReport(DateTime startTime, DateTime endTime, int robotId)
        {
            var result = new Result<List<RobotActionListModel>>();

            try
            {
                var robot = _robotRepository.GetQueryable().Single(p => p.IsDeleted.Equals(false) && p.Id == robotId);

                result.Data = robot.Actions.Where(p => p.IsDeleted.Equals(false) && p.InsertedDate > startTime && p.InsertedDate < endTime).Select(p => new RobotActionListModel
                {
                    Title = p.Title,
                    Description = p.Description,
                    CreateDate = p.InsertedDate
                }).ToList();

                if (result.Data.Count().Equals(0))
                {
                    result.Success = false;
                }
                else
                {
                    result.Success = true;
                }


            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;

                _logManager.Error(
                    "Report metrikleri getirilirken bir hata alındı.",
                    ex);
            }

            return result;
        }

        /// <summary>
        /// Lists recurring jobs from the stored report query PeriodicJobQuery. Each row's Value is
        /// split on '-' and its second piece becomes the name. Example: "RobotId:5-Invoice" gives
        /// "Invoice", and a name that itself contains '-' is cut at that point. Cron is described
        /// in Turkish through ExpressionDescriptor. Every entry carries the robot id, not a job id.
        /// </summary>
        private Result<List<NameValueModel>> GetPeriodicJobs(int robotId)
        {
            var result = new Result<List<NameValueModel>>();

            try
            {
                result.Data = new List<NameValueModel>();

                var report = _reportRepository.Single(p => p.Name == "PeriodicJobQuery");

                DataTable robotTable = GenericQueryHelper.ExecDataset(report.DbType, report.Query, new object[] { "@RobotId", robotId.ToString(), "@TenantName", _tenantManager.GetTenantName() }, _tenantManager.GetTenantName(), true).Tables[0];

                if (robotTable.Rows.Count > 0)
                {
                    foreach (DataRow rowData in robotTable.Rows)
                    {
                        // A Value with no '-' throws here and fails the whole list.
                        var jobName = rowData["Value"].ToString().Split('-')[1];

                        var periodicJob = new NameValueModel()
                        {
                            Id = robotId,
                            Name = jobName,
                            Value = ExpressionDescriptor.GetDescription(rowData["Cron"].ToString(), new Ghost.Core.Helpers.Options() { Locale = "tr" })
                        };
                        result.Data.Add(periodicJob);
                    }
                    
                }

                result.Success = true;
                result.Message = "Periyodik Job'lar başarıyla getirildi.";
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;

                _logManager.Error("Robot Scheduled Job'lar alınırken bir hata alındı.", ex);
            }

            return result;
        }
        /// <summary>
        /// Builds calendar entries from one-off scheduled jobs and recurring jobs. A robotId of -1
        /// selects every robot the user owns, or all robots for admins. Any other value asks the
        /// report queries for that robot alone. Unlike the listing methods, tag membership grants
        /// no visibility here. The robot lookup for -1 runs before the try, so its failures reach
        /// the caller.
        /// </summary>
        public Result<List<JobCalendarModel>> GetJobCalendarList(int robotId)
        {
            var result = new Result<List<JobCalendarModel>>();

            List<JobCalendarModel> jobCalendarList = new List<JobCalendarModel>();
            List<RobotListModel> robotList = new List<RobotListModel>();
            List<string> robotIdList = new List<string>();
            if (robotId == -1)
            {
                var robots = _robotRepository.GetQueryable().Include(p => p.Owners).Where(p => p.IsDeleted.Equals(false));

                if (!_workContext.CurrentUser.IsInRole("Admin"))
                {
                    robots = robots.Where(p => p.Owners.Any(q => q.Id.Equals(_workContext.CurrentUser.UserId)));
                }

                robotList = robots.Select(robot => new RobotListModel
                {
                    Id = robot.Id,
                }).ToList();
                robotIdList = robotList.Select(p => (p.Id).ToString()).ToList();
            }
                   
            try
            {
                DataTable jobTable = new DataTable();
                if (robotId != -1)
                {
                    var reportJobQuery = _reportRepository.Single(p => p.Name == "ScheduledJobCalendarListQueryWithRobotId");
                    jobTable = GenericQueryHelper.ExecDataset(reportJobQuery.DbType, reportJobQuery.Query, new object[] { "@RobotId", robotId.ToString(), "@TenantName", _tenantManager.GetTenantName() }, _tenantManager.GetTenantName(), true).Tables[0];
                }
                else
                {
                    var reportJobQuery = _reportRepository.Single(p => p.Name == "ScheduledJobCalendarListQuery");
                    // With no visible robots the query is skipped and jobTable stays an empty
                    // table, so there are no scheduled entries.
                    if (robotList != null && robotList.Count > 0) { 
                    jobTable = GenericQueryHelper.ExecDataset(reportJobQuery.DbType, reportJobQuery.Query, new object[] { "@TenantName", _tenantManager.GetTenantName() }, _tenantManager.GetTenantName(), true).Tables[0];

                        if (jobTable.Rows.Count > 0)
                        {
                            // The report returns jobs of every robot in the tenant. A row is kept
                            // when its Arguments contain the escaped RobotId text followed by a
                            // comma for one of the visible ids; the trailing comma keeps id 5 from
                            // matching 50. CopyToDataTable throws on an empty sequence, hence
                            // Clone for an empty table with the same columns.
                            var filteredJobRows = jobTable.AsEnumerable().Where(x => x.Field<string>("Arguments").ContainsAny(robotIdList.Select(id => "RobotId\\\":" + id + ",").ToList())).ToList();
                            jobTable = filteredJobRows.Count > 0 ? filteredJobRows.CopyToDataTable() : jobTable.Clone();
                        }
                    }

                }

                


                for (int i = 0; i < jobTable.Rows.Count; i++)
                {
                    string invocationData = jobTable.Rows[i]["InvocationData"].ToString();
                    string arguments = jobTable.Rows[i]["Arguments"].ToString();
                    string data = jobTable.Rows[i]["Data"].ToString();

                    // Only Trigger jobs become entries. start is the enqueue time shifted by three
                    // hours, as yyyy-MM-ddTHH:mm:ss. end is the following calendar day, as a date
                    // only.
                    if (invocationData.Contains("Trigger"))
                    {
                        string[] dataParts = data.Split(',');
                        string[] argumentParts = arguments.Split(',');

                        var job = new JobCalendarModel()
                        {
                            start = Convert.ToDateTime(dataParts[0].Replace("{\"EnqueueAt\":\"", "").Replace("Z\"", "").Replace("T", " ")).AddHours(3).ToString("yyyy-MM-ddTHH:mm:ss"),
                            end = Convert.ToDateTime(dataParts[0].Replace("{\"EnqueueAt\":\"", "").Replace("Z\"", "").Replace("T", " ")).AddHours(3).AddDays(1).ToString("yyyy-MM-dd"),
                        };

                        if (robotId != -1)
                        {
                            job.title = argumentParts[2].Replace("\\\"Scenario\\\":\\\"", "").Replace("\\", "").Replace("\"", "");
                        }
                        else
                        {
                            // In the all-robots view the title starts with the robot id, taken
                            // from the second Arguments piece and rewritten into a RobotId:- form,
                            // followed by the scenario name. This lets entries of different robots
                            // be told apart.
                            job.title = argumentParts[1].Replace("RobotId\\\":", "RobotId:-").Replace("[\"{\\\"", "") + " " + argumentParts[2].Replace("\\\"Scenario\\\":\\\"", "").Replace("\\", "").Replace("\"", "");
                        }

                        jobCalendarList.Add(job);
                    }
                }


                DataTable jobRecTable = new DataTable();

                if (robotId != -1)
                {
                    var reportJobRecQuery = _reportRepository.Single(p => p.Name == "RecurringJobCalendarListQueryWithRobotId");
                    jobRecTable = GenericQueryHelper.ExecDataset(reportJobRecQuery.DbType, reportJobRecQuery.Query, new object[] { "@RobotId", robotId.ToString(), "@TenantName", _tenantManager.GetTenantName() }, _tenantManager.GetTenantName(), true).Tables[0];
                }
                else
                {
                    var reportJobRecQuery = _reportRepository.Single(p => p.Name == "RecurringJobCalendarListQuery");
                    if (robotList != null && robotList.Count > 0) { 
                    jobRecTable = GenericQueryHelper.ExecDataset(reportJobRecQuery.DbType, reportJobRecQuery.Query, new object[] { "@TenantName", _tenantManager.GetTenantName() }, _tenantManager.GetTenantName(), true).Tables[0];

                        if (jobRecTable.Rows.Count > 0)
                        {
                            // Recurring rows are matched on Value, with the id framed by RobotId:
                            // and a dash. Example: RobotId:5- matches robot 5 but not 50.
                            var filteredRecRows = jobRecTable.AsEnumerable().Where(x => x.Field<string>("Value").ContainsAny(robotIdList.Select(id => "RobotId:" + id + "-").ToList())).ToList();
                            jobRecTable = filteredRecRows.Count > 0 ? filteredRecRows.CopyToDataTable() : jobRecTable.Clone();
                        }
                    }
                }


                

                if (jobRecTable.Rows.Count > 0)
                {
                    foreach (DataRow rowData in jobRecTable.Rows)
                    {
                        var cron = rowData["Cron"].ToString();
                        var cronListResult = cron.Split(' ');

                        //"*/15 * * * *" seçildikten sonra database "0 * * * *" formatını kabul etmediği için, must be number between 0 and 0 (inclusive) hatası veriyordu.
                        cronListResult[0] = cronListResult[0] == "*" ? "0" : cronListResult[0];
                        cronListResult[0] = cronListResult[0].Contains("/") ? "0" : cronListResult[0];
                        //"0 0/n * * *" seçildikten sonra database "0 0 * * *" formatını kabul etmediği için, must be number between 0 and 0 (inclusive) hatası veriyordu.                                                                                                                            
                        cronListResult[1] = cronListResult[1] == "*" ? "0" : cronListResult[1];
                        cronListResult[1] = cronListResult[1].Contains("/") ? "0" : cronListResult[1];

                        var scheduler = CrontabSchedule.Parse(string.Join(" ", cronListResult));
                        // Occurrences run from one day ago up to three months ahead in local time,
                        // with no three-hour shift. Each becomes a gray entry, so a once-a-day job
                        // yields about ninety of them.
                        var occurences = scheduler.GetNextOccurrences(DateTime.Now.AddDays(-1), DateTime.Now.AddMonths(3)).ToList();

                        string convertedExpression = " (" + ExpressionDescriptor.GetDescription(cron, new Ghost.Core.Helpers.Options() { Locale = "tr" }) + ")";

                        foreach (DateTime date in occurences)
                        {
                            var job = new JobCalendarModel();
                            job.title = rowData["Value"].ToString().Split('-')[1] + convertedExpression;
                            job.start = date.ToString("yyyy-MM-ddTHH:mm:ss");
                            job.end = date.AddDays(1).ToString("yyyy-MM-dd");
                            job.color = "gray";

                            // A single-robot title keeps only the piece after the first '-'. The
                            // all-robots title keeps the full Value so that the RobotId prefix
                            // shows.
                            if (robotId != -1)
                            {
                                job.title = rowData["Value"].ToString().Split('-')[1] + convertedExpression;
                            }
                            else
                            {
                                job.title = rowData["Value"].ToString() + convertedExpression;
                            }

                            jobCalendarList.Add(job);
                        }
                    }
                }

                result.Data = jobCalendarList;
                result.Success = true;
                result.Message = "Job ajandası başarıyla getirildi.";
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;

                _logManager.Error("Job Ajandası alınırken bir hata alındı.", ex);
            }

            return result;
        }

        /// <summary>
        /// Reads live state for the given ids straight from Redis. The ids are not checked against
        /// the database or the caller's rights. The activity key is read only when the status
        /// contains "Running:". One try covers the whole loop, so a single bad scenario value fails
        /// the call and no partial list is returned.
        /// </summary>
        public Result<List<RobotStatusModel>> GetRobotStatusList(List<int> robotIds)
        {
            var result = new Result<List<RobotStatusModel>>();

            try
            {
                List<RobotStatusModel> robotStatusModelList = new List<RobotStatusModel>();

                foreach (var robotId in robotIds)
                {
                    var robotStatus = new RobotStatusModel();

                    robotStatus.RobotId = robotId;
                    robotStatus.Status = _redisStore.GetDatabase().StringGet($"robot_status_{robotId}_{_tenantManager.GetTenantName()}").HasValue ? _redisStore.GetDatabase().StringGet($"robot_status_{robotId}_{_tenantManager.GetTenantName()}").ToString() : "";
                    if (robotStatus.Status.Contains("Running:"))
                    {
                        robotStatus.CurrentActivityName = _redisStore.GetDatabase().StringGet($"robot_activity_{robotId}_{_tenantManager.GetTenantName()}").HasValue ? _redisStore.GetDatabase().StringGet($"robot_activity_{robotId}_{_tenantManager.GetTenantName()}").ToString() : "";
                    }
                    robotStatus.RunningScenarioId = _redisStore.GetDatabase().StringGet($"robot_scenario_{robotId}_{_tenantManager.GetTenantName()}").HasValue ? Int32.Parse(_redisStore.GetDatabase().StringGet($"robot_scenario_{robotId}_{_tenantManager.GetTenantName()}")) : 0;
                    robotStatusModelList.Add(robotStatus);
                }
                result.Data = robotStatusModelList;
                result.Success = true;
                result.Message = "Robot statüleri başarıyla alındı.";
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;

                _logManager.Error("Robot statüleri alınırken bir hata alındı.", ex);
            }

            return result;
        }

        /// <summary>
        /// Returns id and name of active, non-deleted robots under the usual owner-or-tag rule. The
        /// Service User account is exempt, as admins are.
        /// </summary>
        public Result<IEnumerable<NameValueModel>> GetRobotNamesOnly()
        {
            var result = new Result<IEnumerable<NameValueModel>>();

            try
            {
                var robots = _robotRepository.GetQueryable().Where(p => p.IsActive && p.IsDeleted.Equals(false));

                if (!_workContext.CurrentUser.IsInRole("Admin") && _workContext.CurrentUser.Name != "Service User")
                {
                    var ownerRobots = robots.Where(p => p.Owners.Count(q => q.Id.Equals(_workContext.CurrentUser.UserId)) > 0);
                    robots = robots.Where(p => p.Tags.Count(x => x.Users.Any(q => q.Id.Equals(_workContext.CurrentUser.UserId))) > 0).Union(ownerRobots);
                }

                var response = robots.Select(robot => new NameValueModel
                {
                    Id = robot.Id,
                    Name = robot.Name
                }).ToList();

                if (response.Count.Equals(0))
                {
                    result.Message = "Hiçbir robot için yetkiniz bulunmamaktadır.";
                }

                result.Data = response;
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;

                _logManager.Error("Robotlar bulunurken bir hata alındı.", ex);
            }

            return result;
        }

        /// <summary>
        /// Works like GetRobotNamesOnly restricted to RPA robots, with names built as "id - name".
        /// Example: "12 - Packer".
        /// </summary>
        public Result<IEnumerable<NameValueModel>> GetRPARobotNamesOnly()
        {
            var result = new Result<IEnumerable<NameValueModel>>();

            try
            {
                var robots = _robotRepository.GetQueryable().Where(p => p.IsActive && p.IsDeleted.Equals(false) && p.RobotType == RobotType.Rpa);

                if (!_workContext.CurrentUser.IsInRole("Admin") && _workContext.CurrentUser.Name != "Service User")
                {
                    var ownerRobots = robots.Where(p => p.Owners.Count(q => q.Id.Equals(_workContext.CurrentUser.UserId)) > 0);
                    robots = robots.Where(p => p.Tags.Count(x => x.Users.Any(q => q.Id.Equals(_workContext.CurrentUser.UserId))) > 0).Union(ownerRobots);
                }

                var response = robots.Select(robot => new NameValueModel
                {
                    Id = robot.Id,
                    Name = robot.Id + " - " + robot.Name
                }).ToList();

                if (response.Count.Equals(0))
                {
                    result.Message = "Hiçbir robot için yetkiniz bulunmamaktadır.";
                }

                result.Data = response;
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;

                _logManager.Error("Robotlar bulunurken bir hata alındı.", ex);
            }

            return result;
        }

        /// <summary>
        /// Data is true when the two robots share at least one tag. It is false when either robot
        /// is missing or has no tags. Deletion state is not filtered. Example: tags {1,4} and {4,9}
        /// share 4, so Data is true.
        /// </summary>
        public Result<bool> CheckTagsByGivenRobotIds(int robotId, int gonnaComminucateRobotId)
        {
            var result = new Result<bool>();

            try
            {
                var robot = _robotRepository.Find(x => x.Id.Equals(robotId)).FirstOrDefault();
                var gonnaComminucateRobot = _robotRepository.Find(x => x.Id.Equals(gonnaComminucateRobotId)).FirstOrDefault();

                if (robot is not null && gonnaComminucateRobot is not null && robot.Tags.Any() && gonnaComminucateRobot.Tags.Any())
                {
                    var robotTagIdList = robot.Tags.Select(p => p.Id).ToList();
                    result.Data = gonnaComminucateRobot.Tags.Where(x => robotTagIdList.Contains(x.Id)).Any();
                }
                else
                {
                    result.Data = false;
                }


                result.Message = "Robot tag karşılaştırma işlemi başarıyla gerçekleştirildi!";
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Data = false;
                result.Success = false;
                result.Message = ex.Message;

                _logManager.Error(
                    "Robot tag karşılaştırma işlemi sırasında bir hata alındı.",
                    ex);
            }

            return result;
        }

        /// <summary>
        /// Data is true when some active, non-deleted user owns both robots. A missing robot
        /// throws, and the catch reports Data false with Success false, which keeps it
        /// distinguishable from a genuine no.
        /// </summary>
        public Result<bool> CheckOwnersByGivenRobotIds(int robotId, int gonnaComminucateRobotId)
        {
            var result = new Result<bool>();

            try
            {
                var robot = _robotRepository.Find(x => x.Id.Equals(robotId)).FirstOrDefault();
                var gonnaComminucateRobot = _robotRepository.Find(x => x.Id.Equals(gonnaComminucateRobotId)).FirstOrDefault();

                bool hasOwner = false;

                foreach (var owner in gonnaComminucateRobot.Owners.Where(p => p.IsActive == true && !p.IsDeleted))
                {
                    if (robot.Owners.Any(p => p.IsActive == true && !p.IsDeleted && p.Id == owner.Id))
                    {
                        hasOwner = true;
                        break;
                    }
                }

                result.Data = hasOwner;

                result.Message = "Robot tag karşılaştırma işlemi başarıyla gerçekleştirildi!";
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Data = false;
                result.Success = false;
                result.Message = ex.Message;

                _logManager.Error(
                    "Robot tag karşılaştırma işlemi sırasında bir hata alındı.",
                    ex);
            }

            return result;
        }

        /// <summary>
        /// Maps each active, non-deleted robot's id text to "(id) name", for example "7" to "(7)
        /// Packer", with no permission filter.
        /// </summary>
        public Result<Dictionary<string, string>> GetRobotsDictionary()
        {
            var result = new Result<Dictionary<string, string>>();

            try
            {
                var robots = _robotRepository.GetQueryable();

                var list = robots.Select(x => new
                {
                    x.IsDeleted,
                    x.IsActive,
                    x.Id,
                    x.Name
                }).Where(p => !p.IsDeleted && p.IsActive).ToList();

                result.Data = list.ToDictionary(k => k.Id.ToString(), v => $"({v.Id.ToString()}) {v.Name}");

                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = $"Robot listesi alınırken bir hata oluştu. Hata : {ex.Message}";
                _logManager.Error("Robot listesi bulunurken bir hata alındı.", ex);
            }

            return result;
        }

        /// <summary>
        /// Builds the same dictionary for robots whose Machine equals machineName. Non-admins see
        /// only robots they own; tags do not count.
        /// </summary>
        public Result<Dictionary<string, string>> GetRobotsWindowsServiceDictionary(string machineName)
        {
            var result = new Result<Dictionary<string, string>>();

            try
            {
                var robots = _robotRepository.GetQueryable().Where(p => p.IsActive && p.IsDeleted.Equals(false));

                if (!_workContext.CurrentUser.IsInRole("Admin"))
                {
                    robots = robots.Where(p => p.Owners.Count(q => q.Id.Equals(_workContext.CurrentUser.UserId)) > 0);
                }

                var robotList = robots.Where(x => x.Machine == machineName);

                var list = robotList.Select(x => new
                {
                    x.IsDeleted,
                    x.IsActive,
                    x.Id,
                    x.Name
                }).Where(p => !p.IsDeleted && p.IsActive).ToList();

                result.Data = list.ToDictionary(k => k.Id.ToString(), v => $"({v.Id.ToString()}) {v.Name}");

                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = $"Robot listesi alınırken bir hata oluştu. Hata : {ex.Message}";
                _logManager.Error("Robot listesi bulunurken bir hata alındı.", ex);
            }

            return result;
        }

        //User için
        public Result<bool> CheckTagsByGivenUserAndRobotId(int userId, int gonnaComminucateRobotId)
        {
            var result = new Result<bool>();

            try
            {
                // Data is true when the user and the robot share at least one tag. It is false
                // when either is missing or has no tags.
                var user = _userRepository.Find(x => x.Id.Equals(userId)).FirstOrDefault();
                var gonnaComminucateRobot = _robotRepository.Find(x => x.Id.Equals(gonnaComminucateRobotId)).FirstOrDefault();

                if (user is not null && gonnaComminucateRobot is not null && user.Tags.Any() && gonnaComminucateRobot.Tags.Any())
                {
                    var userTagIdList = user.Tags.Select(p => p.Id).ToList();
                    result.Data = gonnaComminucateRobot.Tags.Where(x => userTagIdList.Contains(x.Id)).Any();
                }
                else
                {
                    result.Data = false;
                }


                result.Message = "User tag karşılaştırma işlemi başarıyla gerçekleştirildi!";
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;

                _logManager.Error(
                    "User tag karşılaştırma işlemi sırasında bir hata alındı.",
                    ex);
            }

            return result;
        }

        public Result<bool> CheckOwnersByGivenUserAndRobotId(int userId, int gonnaComminucateRobotId)
        {
            var result = new Result<bool>();

            try
            {
                // Data is true when userId is an active, non-deleted owner of the robot. A missing
                // robot throws; unlike the robot-pair check, the catch does not reset Data, so it
                // keeps its default.
                var gonnaComminucateRobot = _robotRepository.Find(x => x.Id.Equals(gonnaComminucateRobotId)).FirstOrDefault();

                bool hasOwner = false;



                if (gonnaComminucateRobot.Owners.Where(p => p.IsActive == true && !p.IsDeleted && p.Id == userId).Any())
                {
                    hasOwner = true;
                }


                result.Data = hasOwner;

                result.Message = "Robot user karşılaştırma işlemi başarıyla gerçekleştirildi!";
                result.Success = true;
            }
            catch (Exception ex)
            {
   
                result.Success = false;
                result.Message = ex.Message;

                _logManager.Error(
                    "Robot user karşılaştırma işlemi sırasında bir hata alındı.",
                    ex);
            }

            return result;
        }

        public Result<List<RobotActionListModel>> GetRobotActionListModel(RobotActionsLogModel robotActionsLogModel)
        {
            var result = new Result<List<RobotActionListModel>>();
            // The model is read before the try, so a null argument throws to the caller instead of
            // becoming a failed Result.
            int robotId = robotActionsLogModel.RobotId;
            DateTime startTime = robotActionsLogModel.StartTime;
            // EndTime moves forward a day. The lower bound is exclusive and the upper bound
            // inclusive, so start and end on the same midnight cover that whole day.
            DateTime endTime = robotActionsLogModel.EndTime.AddDays(1);
            var search = robotActionsLogModel.Search;
            try
            {
                var robotActions = _robotActionRepository.GetQueryable().Where(p => p.IsDeleted.Equals(false) && p.Robot.Id == robotId && p.InsertedDate > startTime && p.InsertedDate <= endTime);
                if (!String.IsNullOrEmpty(robotActionsLogModel.Search))
                {
                    search = search.ToLower();
                    // The search is a case-insensitive substring match on Title only. The results
                    // are ordered newest first.
                    robotActions = robotActions.Where(p => p.Title.ToLower().Contains(search));
                }

                result.Data = robotActions.Select(p => new RobotActionListModel
                {
                    Title = p.Title,
                    Description = p.Description,
                    CreateDate = p.InsertedDate
                }).OrderByDescending(p => p.CreateDate).ToList();

                result.Message =
                    "Robot logları alma işlemi başarıyla gerçekleştirildi!";
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;

                _logManager.Error(
                    "Robot logları alınması işlemi sırasında bir hata alındı.",
                    ex);
            }

            return result;
        }

        /// <summary>
        /// Returns robot credentials for the service running on machineName. The first call for a
        /// machine registers an active RpaServiceUser stamped with the current user, so CurrentUser
        /// must be set; later calls reuse that record. Only robots linked to the service user are
        /// returned, with NtMail filled from ErrorMailSendTo. An empty list is reported as Success
        /// false.
        /// </summary>
        public Result<List<WindowsServiceRobotModel>> GetWindowsServiceRobotList(string machineName)
        {
            var result = new Result<List<WindowsServiceRobotModel>>();

            try
            {
                var serviceUser = _rpaServiceUserRepository.GetQueryable().Where(x => x.IsActive == true && x.IsDeleted == false && x.MachineName == machineName).FirstOrDefault();
                if (serviceUser == null) //Servis robota, kullanıcı kaydı
                {
                    RpaServiceUser entityResult = new RpaServiceUser();
                    entityResult.IsActive = true;
                    entityResult.MachineName = machineName;
                    entityResult.InsertedDate = DateTime.Now;
                    entityResult.InsertedUser = _workContext.CurrentUser.Name;
                    entityResult.InsertedUserId = _workContext.CurrentUser.UserId;
                    _rpaServiceUserRepository.Add(entityResult);
                    _unitOfWork.Commit();
                }

                // FirstOrDefault below picks the first active service-user record for the machine,
                // and the insert above ensures that at least one exists.
                var robotLists = _rpaServiceUserRepository.GetQueryable().Where(x => x.IsActive == true && x.IsDeleted == false && x.MachineName == machineName).Select(x => x.Robots.Where(p => p.RpaServiceUser != null));


                var response = robotLists.FirstOrDefault().Select(x => new WindowsServiceRobotModel()
                {
                    Domain = x.Domain,
                    NtUser = x.NtUser,
                    NtPassword = x.NtPassword,
                    NtMail = x.ErrorMailSendTo,
                    MachineName = x.Machine,
                    IsActive = x.IsActive,
                    IsDelete = x.IsDeleted
                }).ToList();

                result.Data = response;   

                if (result.Data.Count > 0)
                {
                    result.Success = true;
                    result.Message = "Servis robot listesi alındı.";
                }
                else
                {
                    result.Success = false;
                    result.Message = "Servis robot listesi bulunamadı";
                }
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;

                _logManager.Error(
                    "Robot listesi alınması işlemi sırasında bir hata alındı.",
                    ex);
            }

            return result;
        }
    }
}
