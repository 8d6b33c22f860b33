/*
 * Manages robot scenarios: creating and versioning them, editing their settings, listing and
 * searching them, soft-deleting them, and managing their owners, robots, attached files and
 * dashboard metrics. Many reads and writes first narrow the scenario query to rows the current
 * user may see. Admins see all non-deleted scenarios; other users see only scenarios they own or
 * that carry a tag they belong to. Publishing a new version first snapshots the current active
 * version into an archived scenario through CheckOldVersion and PrepareArchivedScenario, then
 * bumps Version; UpdateActiveScenario moves an archived version back into the live record.
 * Scenario Content is stored encrypted and is decrypted and parsed as XML to build node graphs and
 * activity counts. Failures inside the try blocks are logged and returned in the Result rather
 * than thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using System.IO;
using Ghost.Core;
using Ghost.Core.Data;
using Ghost.Core.Enums;
using Ghost.Core.Extensions;
using Ghost.Core.Logging;
using Ghost.Core.Paging;
using Ghost.Core.Helpers;
using Ghost.Core.Security;
using Ghost.Core.Types;
using Ghost.Core.Communication;
using Ghost.Entity.Common;
using Ghost.Entity.Membership;
using Ghost.Entity.Robotic;
using Ghost.Model.Common;
using Ghost.Model.Common.Notification;
using Ghost.Model.Flow;
using Ghost.Model.Membership;
using Ghost.Model.Robotic;
using Ghost.Repository.Common;
using Ghost.Repository.Membership;
using Ghost.Repository.Robotic;
using Ghost.Service.Common;
using System.Data.Entity;
using Ghost.Model.Robotic.Scenario;

namespace Ghost.Service.Robotic
{
    public class ScenarioService : IScenarioService
    {
        #region Fields

        private readonly IScenarioRepository _scenarioRepository;
        /// <summary>
        /// Holds archived snapshots of earlier scenario versions. The lookups here match them to
        /// the live scenario by Name; they can also be reached through Scenario.OldVersions.
        /// </summary>
        private readonly IArchivedScenarioRepository _archivedScenarioRepository;
        private readonly IScenarioFileRepository _scenarioFileRepository;
        private readonly IUserRepository _userRepository;
        private readonly IRobotRepository _robotRepository;
        private readonly IReportRepository _reportRepository;
        private readonly IRobotScenarioTransactionRepository _robotScenarioTransactionRepository;
        private readonly ITagRepository _tagRepository;
        private readonly INotificationService _notificationService;
        /// <summary>
        /// Commits pending repository changes. Several methods commit twice so that the first batch
        /// (an archive snapshot or a cleared relation set) is saved before the later edits are
        /// made.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogManager _logManager;
        /// <summary>
        /// Supplies the current user's id, name and roles, which drive the visibility filters and
        /// the role-gated edits below.
        /// </summary>
        private readonly IWorkContext _workContext;
        /// <summary>
        /// Decrypts stored scenario Content before it is parsed as XML.
        /// </summary>
        private readonly ICryptography _cryptography;
        private readonly IEmailSender _emailSender;
        /// <summary>
        /// Supplies the tenant name passed to GenericQueryHelper when the dashboard report query
        /// runs.
        /// </summary>
        private readonly ITenantManager _tenantManager;

        #endregion Fields

        #region Ctor
        /// <summary>
        /// Dependencies are injected and stored as given; none of them is checked for null here.
        /// </summary>
        public ScenarioService(
            ITenantManager tenantManager,
            IScenarioRepository scenarioRepository,
            IUserRepository userRepository,
            IScenarioFileRepository scenarioFileRepository,
            IRobotRepository robotRepository,
            IRobotScenarioTransactionRepository robotScenarioTransactionRepository,
            IReportRepository reportRepository,
            IUnitOfWork unitOfWork, ILogManager logManager,
            IWorkContext workContext,
            IArchivedScenarioRepository archivedScenarioRepository,
            ICryptography cryptography, ITagRepository tagRepository, INotificationService notificationService,
            IEmailSender emailSender)
        {
            _scenarioRepository = scenarioRepository;
            _archivedScenarioRepository = archivedScenarioRepository;
            _scenarioFileRepository = scenarioFileRepository;
            _userRepository = userRepository;
            _robotRepository = robotRepository;
            _reportRepository = reportRepository;
            _robotScenarioTransactionRepository = robotScenarioTransactionRepository;
            _tagRepository = tagRepository;
            _notificationService = notificationService;
            _unitOfWork = unitOfWork;
            _logManager = logManager;
            _workContext = workContext;
            _cryptography = cryptography;
            _emailSender = emailSender;
            _tenantManager = tenantManager;
        }
        #endregion Ctor

        #region Methods
        /// <summary>
        /// Publishes a scenario. A local scenario whose name is unused becomes a new record at
        /// version 1. An existing name with Override, or a non-local model, goes through the
        /// versioning branch, which archives the current active version and bumps Version. Example:
        /// with Version 3, ActiveVersion 3 and no archive for 3, an archived copy of version 3 is
        /// added and the scenario becomes Version 4, ActiveVersion 4.
        /// </summary>
        public Result Create(ScenarioCreateModel model)
        {
            Result result = new();
            try
            {
                Scenario scenario;

                if (model.IsLocalScenario)
                {
                    // CheckScenarioName is true when any non-deleted scenario already uses this
                    // name.
                    if (CheckScenarioName(model.Name))
                    {
                        // Looks for a scenario of this name owned by the caller, regardless of
                        // IsDeleted. It only decides whether the caller may override the existing
                        // name or is refused.
                        if (_scenarioRepository.Find(p => p.Name.Equals(model.Name) && p.Owners.Any(q => q.Id.Equals(_workContext.CurrentUser.UserId))).Count() != 0)
                        {
                            // Override turns the request into a new version. Clearing
                            // IsLocalScenario routes it into the versioning branch below instead
                            // of returning.
                            if (model.Override)
                            {
                                model.IsLocalScenario = false;
                            }
                            else
                            {
                                result.Success = false;
                                result.Message = "Exist Scenario";
                                return result;
                            }
                        }
                        else
                        {
                            result.Success = false;
                            result.Message = "There is another scenario with the entered name. You don't have to permission for this process!";
                            return result;
                        }
                    }
                    else
                    {
                        // New scenarios start free, priced 0 and inactive at version 1, with the
                        // caller as their only owner.
                        scenario = new Scenario
                        {
                            Name = model.Name,
                            Description = model.Description,
                            Content = model.Content,
                            Version = 1,
                            ActiveVersion = 1,
                            ChargeType = ScenarioChargeType.Free,
                            IsActive = false,
                            LastPublishDate = DateTime.Now,
                            Price = 0
                        };
                        // The owner must be a non-deleted user whose id matches the current user
                        // id.
                        scenario.Owners.Add(_userRepository.Single(p => p.Id.Equals(_workContext.CurrentUser.UserId) && p.IsDeleted.Equals(false)));
                        result.Message = "New scenario published!";
                        _scenarioRepository.Add(scenario);
                        // IsLocalScenario is still true here, so the versioning branch below is
                        // skipped for a freshly created scenario.
                        _unitOfWork.Commit();
                    }
                }

                // Reached for non-local models and for local ones switched by Override.
                if (!model.IsLocalScenario)
                {
                    scenario = _scenarioRepository.Single(p => p.Name.Equals(model.Name) && !p.IsDeleted);
                    // Only admins, owners and members of one of the scenario's tags may publish a
                    // new version.
                    if (!_workContext.CurrentUser.IsInRole("Admin") && !scenario.Owners.Any(q => q.Id.Equals(_workContext.CurrentUser.UserId)) && !scenario.Tags.Any(x => x.Users.Any(q => q.Id.Equals(_workContext.CurrentUser.UserId))))
                    {
                        result.Success = false;
                        // The message is built from the culture resources, combining the
                        // ErrorAuthUpdate template with the localized Scenario name.
                        result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("ErrorAuthUpdate"), CultureHelper.GetCurrentCultureResourceValueByName("Scenario"));
                        return result;
                    }
                    // IsActive is lowered only while the snapshot is built, so the archived copy
                    // is stored inactive; afterwards the live scenario gets its previous state
                    // back.
                    var isActive = scenario.IsActive;
                    // The current active version is archived only if no archived row with the same
                    // name and ActiveVersion exists. Otherwise the existing archive is marked
                    // active instead of adding a duplicate.
                    if (CheckOldVersion(scenario.Name, scenario.ActiveVersion) == false)
                    {
                        scenario.IsActive = false;
                        scenario.OldVersions.Add(PrepareArchivedScenario(scenario));
                        scenario.IsActive = isActive;
                    }
                    else
                    {
                        // Marks the existing archive of the current active version active instead
                        // of adding another snapshot.
                        var archivedScenario = _archivedScenarioRepository.Single(p => p.Name == scenario.Name && p.ActiveVersion == scenario.ActiveVersion);
                        archivedScenario.IsActive = true;
                    }
                    // The snapshot is committed before Version changes, so the archive keeps the
                    // old version numbers.
                    _unitOfWork.Commit();

                    // In this branch ActiveVersion always follows the new Version; for example,
                    // Version 4 becomes Version 5 with ActiveVersion 5.
                    scenario.Version += 1;
                    scenario.ActiveVersion = scenario.Version;
                    scenario.Description = model.Description;
                    scenario.Content = model.Content;
                    scenario.LastPublishDate = DateTime.Now;

                    // Studio Members can publish but not activate. Their versions are left
                    // inactive whatever the previous state was.
                    if (_workContext.CurrentUser.IsInRole("Studio Member"))
                    {
                        scenario.IsActive = false;
                        result.Message = $"Version {scenario.Version} published and deactivated!";
                    }
                    else
                    {
                        result.Message = $"Version {scenario.Version} published and activated!";
                    }

                    // When version notification addresses are set, a mail is sent with the SMTP
                    // settings from Assets. It names the time, the publishing user, the scenario
                    // and its new version. The mail goes out before the update is saved, so a send
                    // failure reaches the catch before this version change is committed here.
                    if (!string.IsNullOrEmpty(scenario.VersionMailSendTo))
                    {
                        var sendMessage = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss") + " tarihinde " + _workContext.CurrentUser.FirstName + " " + _workContext.CurrentUser.LastName + " kullanıcısı tarafından " + scenario.Name + " senaryosunun versiyonu " + scenario.Version.ToString() + " olarak güncellenmiştir.";
                        _emailSender.Send(Assets.MailFrom, Assets.MailPassword, "RPA", Assets.SmtpAdress, Assets.SmtpPort, false, scenario.VersionMailSendTo, "", "Senaryo Versiyon Bilgilendirme", sendMessage, Priority.Normal);
                    }


                    _scenarioRepository.Update(scenario);
                    _unitOfWork.Commit();
                }

                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Senaryo eklenirken bir hata alındı. " + ex.Message, ex);
            }
            return result;
        }
        /// <summary>
        /// Edits a scenario's settings. Negative Price, ExpectedDailyProcessCount and
        /// ExpectedProcessCost are first clamped to 0, and a name already used by another
        /// non-deleted scenario is rejected. Non-admins can only reach scenarios they own or share
        /// a tag with; any other id gets the authorization error.
        /// </summary>
        public Result Update(ScenarioUpdateModel model)
        {
            Result result = new();
            try
            {
                if (model.Price < 0)
                {
                    model.Price = 0;
                }
                if (model.ExpectedDailyProcessCount < 0)
                {
                    model.ExpectedDailyProcessCount = 0;
                }
                if (model.ExpectedProcessCost < 0)
                {
                    model.ExpectedProcessCost = 0;
                }

                // CheckScenarioNameForUpdate ignores the scenario's own id, so keeping the current
                // name does not count as a duplicate.
                if (!CheckScenarioNameForUpdate(model.Id, model.Name))
                {
                    // Tags are included because both the permission filter and the later tag
                    // replacement read them.
                    var query = _scenarioRepository.GetQueryable().Include(p => p.Tags).Where(p => p.IsDeleted.Equals(false) && p.Id == model.Id);
                    if (!_workContext.CurrentUser.IsInRole("Admin"))
                    {
                        query = query.Where(p => p.Tags.Count(x => x.Users.Any(q => q.Id.Equals(_workContext.CurrentUser.UserId))) > 0 || p.Owners.Count(q => q.Id.Equals(_workContext.CurrentUser.UserId)) > 0);
                    }
                    // Rebuilds the filtered query as the union of its tag-member subset and its
                    // owner subset.
                    if (!_workContext.CurrentUser.IsInRole("Admin"))
                    {
                        var ownerScenarios = query.Where(p => p.Owners.Count(q => q.Id.Equals(_workContext.CurrentUser.UserId)) > 0);
                        query = query.Where(p => p.Tags.Count(x => x.Users.Any(q => q.Id.Equals(_workContext.CurrentUser.UserId))) > 0).Union(ownerScenarios);
                    }
                    var scenario = query.FirstOrDefault();

                    if (scenario != null)
                    {
                        scenario.Name = model.Name;
                        scenario.Description = model.Description;
                        scenario.ChargeType = model.ChargeType;
                        scenario.Price = model.Price;
                        // The form sends IsNewRpaPeriod as a string. Only "1" means true; any
                        // other value, including null, means false. Get maps it back the same way.
                        scenario.IsNewRpaPeriod = model.IsNewRpaPeriod == "1" ? true : false;

                        // Studio Members cannot change activation, so their IsActive input is
                        // ignored.
                        if (!_workContext.CurrentUser.IsInRole("Studio Member"))
                        {
                            scenario.IsActive = model.IsActive;
                        }

                        scenario.ExpectedDailyProcessCount = model.ExpectedDailyProcessCount;
                        scenario.ExpectedProcessTime = model.ExpectedProcessTime;
                        // Cost can be written only by the EditCost or Admin roles; other callers
                        // keep the stored cost.
                        if (_workContext.CurrentUser.IsInRole("EditCost") || _workContext.CurrentUser.IsInRole("Admin"))
                        {
                            scenario.ExpectedProcessCost = model.ExpectedProcessCost;
                        }

                        // A null Content leaves the stored content in place, so settings can be
                        // saved without resending it.
                        if (model.Content != null)
                        {
                            scenario.Content = model.Content;
                        }

                        scenario.InfoMailSendTo = model.InfoMailSendTo;
                        scenario.ErrorMailSendTo = model.ErrorMailSendTo;
                        scenario.VersionMailSendTo = model.VersionMailSendTo;

                        // Syncs external data by id. A nonzero id that matches an existing row
                        // updates that row, id 0 adds a new row, and a nonzero id with no match is
                        // ignored.
                        foreach (var childItem in model.ScenarioExternalDatas)
                        {
                            ScenarioExternalData dbChildItem = scenario.ScenarioExternalDatas.Where(c => c.Id == childItem.Id && c.Id != 0).SingleOrDefault();

                            if (dbChildItem != null)
                            {
                                dbChildItem.Name = childItem.Name;
                                dbChildItem.Value = childItem.Value;
                            }
                            else if (childItem.Id == 0)
                            {
                                scenario.ScenarioExternalDatas.Add(new ScenarioExternalData()
                                {
                                    Name = childItem.Name,
                                    Value = childItem.Value
                                });
                            }
                        }

                        // Takes only saved rows. Rows just added still have Id 0 and are excluded,
                        // so the next loop does not soft-delete them. Example: stored ids 5 and 7,
                        // model sends 5 and a new 0. Row 5 is updated, one row is added and row 7
                        // is soft-deleted.
                        var originalItems = scenario.ScenarioExternalDatas.Where(c => c.Id != 0).ToList();

                        foreach (var originalChildItem in originalItems)
                        {
                            // Rows whose ids the model left out are soft-deleted rather than
                            // removed.
                            if (!model.ScenarioExternalDatas.Any(c => c.Id == originalChildItem.Id))
                            {
                                originalChildItem.IsActive = false;
                                originalChildItem.IsDeleted = true;
                            }
                        }

                        // A null or empty TagIds makes the filter match nothing, so the scenario
                        // ends up with no tags.
                        var tags = _tagRepository.GetAll().Where(x => model.TagIds != null && model.TagIds.Count() > 0 && model.TagIds.Contains(x.Id)).ToList();
                        scenario.Tags = tags;

                        _scenarioRepository.Update(scenario);
                        _unitOfWork.Commit();

                        result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("UpdateSuccess"), CultureHelper.GetCurrentCultureResourceValueByName("Scenario"));
                        result.Success = true;
                    }
                    else
                    {
                        result.Success = false;
                        result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("ErrorAuthUpdate"), CultureHelper.GetCurrentCultureResourceValueByName("Scenario"));
                    }
                }
                else
                {
                    result.Success = false;
                    result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("ErrorDublicate"), CultureHelper.GetCurrentCultureResourceValueByName("Scenario"));
                }
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Senaryo güncellenirken bir hata alındı.", ex);
            }
            return result;
        }
        /// <summary>
        /// Lists visible non-deleted scenarios. The list can be narrowed to scenarios linked to any
        /// selected robot and carrying any selected tag; when both filters are given they combine
        /// with AND.
        /// </summary>
        public Result<IEnumerable<ScenarioListModel>> GetScenarios(int pageNumber, List<int?> selectedRobotIds, List<int?> selectedTagIds)
        {
            Result<IEnumerable<ScenarioListModel>> result = new();
            try
            {
                var query = _scenarioRepository.GetQueryable()
                    .Include(p => p.Tags)
                    .Include(p => p.Owners)
                    .Include(p => p.Robots)
                    .Where(p => p.IsDeleted.Equals(false));

                // Non-admins see only scenarios they own or that carry a tag they are a member of.
                if (!_workContext.CurrentUser.IsInRole("Admin"))
                {
                    query = query.Where(p => p.Tags.Count(x => x.Users.Any(q => q.Id.Equals(_workContext.CurrentUser.UserId))) > 0
                    || p.Owners.Count(q => q.Id.Equals(_workContext.CurrentUser.UserId)) > 0);
                }

                if (selectedRobotIds != null && selectedRobotIds.Count > 0)
                {
                    // A scenario passes when at least one of its robots is in the selected list.
                    query = query.Where(p => p.Robots.Any(q => selectedRobotIds.Contains(q.Id)));
                }

                if (selectedTagIds != null && selectedTagIds.Count > 0)
                {
                    // Likewise, one matching tag is enough for a scenario to pass.
                    query = query.Where(p => p.Tags.Count(x => selectedTagIds.Contains(x.Id)) > 0);
                }

                result.Data = query.Select(scenario => new ScenarioListModel()
                {
                    Id = scenario.Id,
                    Name = scenario.Name,
                    Description = scenario.Description,
                    ChargeType = scenario.ChargeType,
                    Price = scenario.Price,
                    InsertedDate = scenario.InsertedDate,
                    LastPublishDate = scenario.LastPublishDate,
                    IsActive = scenario.IsActive,
                    ActiveVersion = scenario.ActiveVersion,
                    Version = scenario.Version,
                    TagNamesList = scenario.Tags.Select(q => q.Name).ToList()
                }).ToList();

                // An empty list still counts as success; only Message reports it.
                if (result.Data.Count().Equals(0)) { result.Message = "Hiçbir senaryo için yetkiniz bulunmamaktadır."; }

                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Senaryolar bulunurken bir hata alındı.", ex);
            }
            return result;
        }

        /// <summary>
        /// Applies the same visibility rules as GetScenarios, without robot or tag filters, and
        /// returns only ids, names and version numbers.
        /// </summary>
        public Result<IEnumerable<ScenarioNameListModel>> GetScenarioNames()
        {
            Result<IEnumerable<ScenarioNameListModel>> result = new();
            try
            {
                var query = _scenarioRepository.GetQueryable()
                    .Include(p => p.Tags)
                    .Include(p => p.Owners)
                    .Include(p => p.Robots)
                    .Where(p => p.IsDeleted.Equals(false));

                if (!_workContext.CurrentUser.IsInRole("Admin"))
                    query = query.Where(p => p.Tags.Count(x => x.Users.Any(q => q.Id.Equals(_workContext.CurrentUser.UserId))) > 0
                    || p.Owners.Count(q => q.Id.Equals(_workContext.CurrentUser.UserId)) > 0);

                result.Data = query.Select(scenario => new ScenarioNameListModel()
                {
                    Id = scenario.Id,
                    Name = scenario.Name,
                    ActiveVersion = scenario.ActiveVersion,
                    Version = scenario.Version
                }).ToList();

                if (result.Data.Count().Equals(0)) { result.Message = "Hiçbir senaryo için yetkiniz bulunmamaktadır."; }

                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Senaryolar bulunurken bir hata alındı.", ex);
            }
            return result;
        }

        /// <summary>
        /// Returns non-deleted scenarios linked to the robot. Unlike the other listings, it applies
        /// no current-user filter.
        /// </summary>
        public Result<IEnumerable<ScenarioNameListModel>> GetScenarioNamesByRobot(int robotId)
        {
            Result<IEnumerable<ScenarioNameListModel>> result = new();
            try
            {
                var query = _scenarioRepository.GetQueryable()
                    .Include(p => p.Robots)
                    .Where(p => p.IsDeleted.Equals(false));

                query = query.Where(p => p.Robots.Count(q => q.Id.Equals(robotId)) > 0);

                result.Data = query.Select(scenario => new ScenarioNameListModel()
                {
                    Id = scenario.Id,
                    Name = scenario.Name,
                    ActiveVersion = scenario.ActiveVersion,
                    Version = scenario.Version
                }).ToList();

                if (result.Data.Count().Equals(0)) { result.Message = "Hiçbir senaryo için yetkiniz bulunmamaktadır."; }

                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Senaryolar bulunurken bir hata alındı.", ex);
            }
            return result;
        }

        /// <summary>
        /// Paged, searchable form of GetScenarios: visibility, robot and tag filters, then a
        /// free-text match, ordered by Id.
        /// </summary>
        public Result<PageableModel<ScenarioListModel>> GetScenariosWithPagination(int pageNumber, int pageSize, string searchText, List<int> selectedRobotIds, List<int> selectedTagIds)
        {
            Result<PageableModel<ScenarioListModel>> result = new();
            try
            {
                var query = _scenarioRepository.GetQueryable()
                    .Include(p => p.Tags)
                    .Include(p => p.Owners)
                    .Include(p => p.Robots)
                    .Where(p => p.IsDeleted.Equals(false));

                if (!_workContext.CurrentUser.IsInRole("Admin"))
                {
                    query = query.Where(p => p.Tags.Count(x => x.Users.Any(q => q.Id.Equals(_workContext.CurrentUser.UserId))) > 0
                    || p.Owners.Count(q => q.Id.Equals(_workContext.CurrentUser.UserId)) > 0);
                }

                if (selectedRobotIds != null && selectedRobotIds.Count > 0)
                {
                    query = query.Where(p => p.Robots.Any(q => selectedRobotIds.Contains(q.Id)));
                }

                if (selectedTagIds != null && selectedTagIds.Count > 0)
                {
                    query = query.Where(p => p.Tags.Count(x => selectedTagIds.Contains(x.Id)) > 0);
                }

                // A null search becomes empty. The keywords aktif, pasif and dakika are replaced
                // by true, false and minute so they can match the string forms of the searched
                // fields. The checks run in order on the already replaced text, so "aktif pasif"
                // becomes "true" and the later checks no longer match.
                searchText = searchText ?? "";
                if (searchText.ToLower().Contains("aktif"))
                {
                    searchText = "true";
                }
                if (searchText.ToLower().Contains("pasif"))
                {
                    searchText = "false";
                }

                if (searchText.ToLower().Contains("dakika"))
                {
                    searchText = "minute";
                }

                // An empty search skips the text filter. Otherwise a row matches when the
                // lowercased text of any listed field contains the lowercased search.
                if (!string.IsNullOrEmpty(searchText))
                    query = query.Where(p =>
                    p.Id.ToString().ToLower().Contains(searchText.ToLower())
                    || p.Name.ToLower().Contains(searchText.ToLower())
                    || p.Description.ToLower().Contains(searchText.ToLower())
                    || p.Tags.Any(t => t.Name.ToLower().Contains(searchText.ToLower()))
                    || p.LastPublishDate.ToString().ToLower().Contains(searchText.ToLower())
                    || p.InsertedDate.ToString().ToLower().Contains(searchText.ToLower())
                    || p.IsActive.ToString().ToLower().Contains(searchText.ToLower())
                    || p.ChargeType.ToString().ToLower().Contains(searchText.ToLower())
                    );

                // Ordering by Id gives the paging a stable order across pages.
                var scenarios = query.Select(scenario => new ScenarioListModel()
                {
                    Id = scenario.Id,
                    Name = scenario.Name,
                    Description = scenario.Description,
                    ChargeType = scenario.ChargeType,
                    Price = scenario.Price,
                    InsertedDate = scenario.InsertedDate,
                    LastPublishDate = scenario.LastPublishDate,
                    IsActive = scenario.IsActive,
                    ActiveVersion = scenario.ActiveVersion,
                    Version = scenario.Version,
                    TagNamesList = scenario.Tags.Select(q => q.Name).ToList()
                }).OrderBy(p => p.Id);

                // Count runs a separate query. On an empty result the message is set, but the
                // paged result is still built and returned as success.
                if (scenarios.Count().Equals(0)) { result.Message = "Hiçbir senaryo için yetkiniz bulunmamaktadır."; }

                PageableModel<ScenarioListModel> scenariosVm = new();

                // The caller's page number is 1-based and is passed minus one, so page 1 becomes
                // index 0.
                var list = new PagedList<ScenarioListModel>(scenarios, pageNumber - 1, pageSize);

                scenariosVm.LoadPagedList(list);

                result.Data = scenariosVm;

                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Senaryolar bulunurken bir hata alındı.", ex);
            }
            return result;
        }
        /// <summary>
        /// Loads one visible scenario into the edit model, including its non-deleted external data
        /// and its tag ids. A scenario outside the caller's visibility gives a failure message.
        /// </summary>
        public Result<ScenarioUpdateModel> Get(int id)
        {
            Result<ScenarioUpdateModel> result = new();
            try
            {
                ScenarioUpdateModel model = new();
                var query = _scenarioRepository.GetQueryable()
                    .Include(p => p.ScenarioExternalDatas)
                    .Include(t => t.Tags)
                    .Where(p => p.IsDeleted.Equals(false) && p.Id == id);

                if (!_workContext.CurrentUser.IsInRole("Admin"))
                {
                    query = query.Where(p => p.Tags.Count(x => x.Users.Any(q => q.Id.Equals(_workContext.CurrentUser.UserId))) > 0 || p.Owners.Count(q => q.Id.Equals(_workContext.CurrentUser.UserId)) > 0);
                }

                var entity = query.FirstOrDefault();

                if (entity != null)
                {
                    model.Id = entity.Id;
                    model.Name = entity.Name;
                    model.Description = entity.Description;
                    model.Content = entity.Content;
                    model.ChargeType = entity.ChargeType;
                    model.Price = entity.Price;
                    model.IsActive = entity.IsActive;
                    model.ExpectedDailyProcessCount = entity.ExpectedDailyProcessCount;
                    model.ExpectedProcessTime = entity.ExpectedProcessTime;
                    model.ExpectedProcessCost = entity.ExpectedProcessCost;
                    model.Version = entity.Version;
                    model.VersionMailSendTo = entity.VersionMailSendTo;
                    model.InfoMailSendTo = entity.InfoMailSendTo;
                    model.ErrorMailSendTo = entity.ErrorMailSendTo;
                    model.ScenarioExternalDatas = new List<ScenarioExternalDataModel>();
                    // Mirrors Update: true becomes "1" and anything else becomes "0".
                    model.IsNewRpaPeriod = entity.IsNewRpaPeriod == true ? "1" : "0";

                    // Soft-deleted external data rows are left out of the edit model.
                    foreach (var item in entity.ScenarioExternalDatas.Where(s => s.IsDeleted.Equals(false)))
                    {
                        model.ScenarioExternalDatas.Add(new ScenarioExternalDataModel()
                        {
                            Id = item.Id,
                            Name = item.Name,
                            Value = item.Value
                        });
                    }

                    if (entity.Tags != null)
                    {
                        model.TagIds = entity.Tags.Select(q => q.Id).ToList();
                    }
                    else
                    {
                        model.TagIds.Add(0);
                    }

                    result.Data = model;
                    result.Success = true;
                }
                else
                {
                    result.Success = false;
                    result.Message = "Bu senaryoyu görüntülemek için yetkiniz bulunmamaktadır.";
                }
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Senaryo bulunurken bir hata alındı.", ex);
            }
            return result;
        }
        /// <summary>
        /// Returns all active scenarios with their Content, without deletion or user filtering. On
        /// error it logs at Fatal level and leaves Success unchanged.
        /// </summary>
        public Result<List<ScenarioListModel>> GetAll()
        {
            Result<List<ScenarioListModel>> result = new();
            try
            {
                var scenarios = _scenarioRepository.GetAll().Where(p => p.IsActive).Select(p => new ScenarioListModel
                {
                    Id = p.Id,
                    Name = p.Name,
                    Description = p.Description,
                    Content = p.Content,
                    ChargeType = p.ChargeType,
                    Price = p.Price,
                    IsActive = p.IsActive,
                    ActiveVersion = p.ActiveVersion,
                    Version = p.Version
                });

                result.Data = scenarios.ToList();

                result.Message = "Senaryoların tümü başarıyla alındı.";
                result.Success = true;
            }
            catch (Exception ex)
            {
                _logManager.Fatal("Senaryoların tümü alınırken bir hata oluştu!", ex);
                result.Message = ex.Message;
            }

            return result;
        }

        /// <summary>
        /// Returns the stored Content of a visible, non-deleted scenario with exactly this name.
        /// The content is returned as stored, while other methods here decrypt this field before
        /// reading it.
        /// </summary>
        public Result<string> GetScenarioByName(string name)
        {
            Result<string> result = new Result<string>();

            try
            {
                var query = _scenarioRepository.GetQueryable()
                    .Include(p => p.Tags)
                    .Include(p => p.Owners)
                    .Where(p => p.IsDeleted.Equals(false) && p.Name == name);

                if (!_workContext.CurrentUser.IsInRole("Admin"))
                {
                    query = query.Where(p => p.Tags.Count(x => x.Users.Any(q => q.Id.Equals(_workContext.CurrentUser.UserId))) > 0 || p.Owners.Count(q => q.Id.Equals(_workContext.CurrentUser.UserId)) > 0);
                }
                var scenario = query.FirstOrDefault();

                if (scenario != null)
                {
                    result.Data = scenario.Content;
                    result.Success = true;
                    result.Message = "Senaryo başarıyla getirildi.";
                }
                else
                {
                    result.Success = false;
                    result.Message = "Senaryo getirilemedi.";
                }

            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Senaryo bulunurken bir hata alındı.", ex);
            }
            return result;
        }
        /// <summary>
        /// Soft-deletes a visible scenario by marking it inactive and deleted, then commits. After
        /// that, each owner gets a danger notification; the owners are copied with ToList before
        /// the loop.
        /// </summary>
        public Result Delete(int id)
        {
            Result result = new();
            try
            {
                var query = _scenarioRepository.GetQueryable()
                    .Include(p => p.Tags)
                    .Where(p => p.IsDeleted.Equals(false) && p.Id == id);


                if (!_workContext.CurrentUser.IsInRole("Admin"))
                {
                    query = query.Where(p => p.Tags.Count(x => x.Users.Any(q => q.Id.Equals(_workContext.CurrentUser.UserId))) > 0 || p.Owners.Count(q => q.Id.Equals(_workContext.CurrentUser.UserId)) > 0);
                }
                var entity = query.FirstOrDefault();

                if (entity != null)
                {
                    entity.IsActive = false;
                    entity.IsDeleted = true;
                    _scenarioRepository.Update(entity);
                    _unitOfWork.Commit();

                    foreach (var owner in entity.Owners.ToList())
                    {
                        _notificationService.Create(new NotificationCreateUpdateModel()
                        {
                            Title = "Senaryolar",
                            Description = entity.Name + " senaryosu silindi.",
                            Status = NotificationStatusType.Sent,
                            Type = NotifyType.Danger,
                            UserId = owner.Id,
                            NotificationCategoryName = "Senaryolar"
                        });
                    }

                    result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("DeleteSuccess"), CultureHelper.GetCurrentCultureResourceValueByName("Scenario"));
                    result.Success = true;
                }
                else
                {
                    result.Success = false;
                    result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("ErrorAuthDelete"), CultureHelper.GetCurrentCultureResourceValueByName("Scenario"));
                }
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Senaryo silme işlemi sırasında hata meydana geldi!", ex);
            }
            return result;
        }

        /// <summary>
        /// Copies the live scenario's scalar fields and audit user links into a new archive row;
        /// tags, owners, robots, files and external data are not copied. The archive takes whatever
        /// IsActive the caller has set, which is why Create lowers it before calling.
        /// </summary>
        private ArchivedScenario PrepareArchivedScenario(Scenario scenario)
        {
            var archivedScenario = new ArchivedScenario
            {
                Name = scenario.Name,
                Description = scenario.Description,
                Content = scenario.Content,
                ChargeType = scenario.ChargeType,
                Price = scenario.Price,
                ActiveVersion = scenario.ActiveVersion,
                Version = scenario.Version,
                InsertedUserId = scenario.InsertedUserId,
                InsertedDate = scenario.InsertedDate,
                InsertedUser = scenario.InsertedUser,
                UpdatedUserId = scenario.UpdatedUserId,
                UpdatedUser = scenario.UpdatedUser,
                UpdatedDate = scenario.UpdatedDate,
                IsActive = scenario.IsActive,
                IsDeleted = scenario.IsDeleted
            };
            return archivedScenario;
        }

        /// <summary>
        /// Lists the archived versions of a visible scenario, matched to it by Name.
        /// </summary>
        public Result<IEnumerable<ScenarioListModel>> GetArchivedScenarios(int pageNumber, int scenarioId)
        {
            // This lookup runs before the try block, so a failure here propagates to the caller
            // instead of becoming a failed Result.
            var scenarioName = _scenarioRepository.Single(p => p.Id.Equals(scenarioId)).Name;
            Result<IEnumerable<ScenarioListModel>> result = new();
            try
            {
                var query = _scenarioRepository.GetQueryable()
                    .Include(p => p.Tags)
                    .Where(p => p.IsDeleted.Equals(false) && p.Id == scenarioId);

                if (!_workContext.CurrentUser.IsInRole("Admin"))
                {
                    query = query.Where(p => p.Tags.Count(x => x.Users.Any(q => q.Id.Equals(_workContext.CurrentUser.UserId))) > 0 || p.Owners.Count(q => q.Id.Equals(_workContext.CurrentUser.UserId)) > 0);
                }
                var entity = query.FirstOrDefault();

                if (entity != null)
                {
                    // Archived rows are found by the scenario name read before the permission
                    // check.
                    result.Data = _archivedScenarioRepository.GetQueryable()
                   .Where(p => p.IsDeleted.Equals(false) && p.Name == scenarioName)
                   .Select(scenario => new ScenarioListModel()
                   {
                       Id = scenario.Id,
                       Name = scenario.Name,
                       Description = scenario.Description,
                       ChargeType = scenario.ChargeType,
                       Price = scenario.Price,
                       IsActive = scenario.IsActive,
                       ActiveVersion = scenario.ActiveVersion,
                       Version = scenario.Version,
                       InsertedDate = scenario.InsertedDate
                   }).ToList();

                    // Unlike the main listings, an empty archive list is reported as a failure.
                    if (result.Data.Count() == 0)
                    {
                        result.Success = false;
                        result.Message = "Arşivlenmiş senaryo bulunmamaktadır.";
                    }
                    else
                    {
                        result.Success = true;
                        result.Message = "Arşivlenmiş senaryolar başarıyla getirildi.";
                    }
                }
                else
                {
                    result.Success = false;
                    result.Message = "Arşivlenmiş senaryoları görüntülemek için yetkiniz bulunmamaktadır.";
                }
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Arşivlenmiş Senaryolar bulunurken bir hata alındı.", ex);
            }
            return result;
        }

        /// <summary>
        /// Restores an archived version into the live scenario with the same name. The current
        /// active version is archived first unless an archive for it exists. The live record then
        /// takes the archive's content, description and ActiveVersion, becomes active, and the
        /// restored archive row is deleted; Version is left unchanged. Example: with Version 5 and
        /// ActiveVersion 5, restoring the archive of version 3 archives version 5 and leaves
        /// Version 5, ActiveVersion 3.
        /// </summary>
        public Result UpdateActiveScenario(int selectedScenarioId)
        {
            Result result = new();
            try
            {
                var oldScenario = _archivedScenarioRepository.Single(p => p.Id == selectedScenarioId);
                // The live record is looked up by the archive's name among non-deleted scenarios.
                var scenario = _scenarioRepository.Single(p => p.Name == oldScenario.Name && !p.IsDeleted);
                if (!_workContext.CurrentUser.IsInRole("Admin") && !scenario.Owners.Any(q => q.Id.Equals(_workContext.CurrentUser.UserId)) && !scenario.Tags.Any(x => x.Users.Any(q => q.Id.Equals(_workContext.CurrentUser.UserId))))
                {
                    result.Success = false;
                    result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("ErrorAuthUpdate"), CultureHelper.GetCurrentCultureResourceValueByName("Scenario"));
                    return result;
                }

                // Unlike Create, IsActive is not restored after the snapshot; the live scenario is
                // set active again below.
                if (CheckOldVersion(scenario.Name, scenario.ActiveVersion) == false)
                {
                    scenario.IsActive = false;
                    scenario.OldVersions.Add(PrepareArchivedScenario(scenario));
                }
                else
                {
                    var archivedScenario = _archivedScenarioRepository.Single(p => p.Name == scenario.Name && p.ActiveVersion == scenario.ActiveVersion);
                    archivedScenario.IsActive = true;

                }
                // The snapshot is saved before the live fields are overwritten, so the archive
                // holds the outgoing content.
                _unitOfWork.Commit();
                scenario.Content = oldScenario.Content;
                scenario.ActiveVersion = oldScenario.ActiveVersion;
                scenario.IsActive = true;
                scenario.Description = oldScenario.Description;
                _scenarioRepository.Update(scenario);

                // The restored version now lives in the main record, so its archive row is
                // removed; a later publish archives it again through CheckOldVersion.
                _archivedScenarioRepository.Delete(oldScenario);

                _unitOfWork.Commit();

                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Senaryo güncellenirken bir hata alındı.", ex);
            }
            return result;
        }

        /// <summary>
        /// Builds the node graph of a scenario or of an archived version. isArchived decides
        /// whether id names the scenario itself or one of its OldVersions. In both cases visibility
        /// is checked on the owning scenario before the matching Content is decrypted and parsed.
        /// </summary>
        public Result<List<NodeModel>> GetNodeModel(int id, bool isArchived)
        {
            Result<List<NodeModel>> result = new();
            string content = "";
            try
            {
                // When isArchived is true, id is an archive id and the matching scenario is the
                // one whose OldVersions contain it.
                var query = _scenarioRepository.GetQueryable()
                    .Include(p => p.Tags)
                    .Where(p => p.IsDeleted.Equals(false) && ((!isArchived && p.Id == id) || (isArchived && p.OldVersions.Any(o => o.Id == id))));

                if (!_workContext.CurrentUser.IsInRole("Admin"))
                {
                    query = query.Where(p => p.Tags.Count(x => x.Users.Any(q => q.Id.Equals(_workContext.CurrentUser.UserId))) > 0 || p.Owners.Count(q => q.Id.Equals(_workContext.CurrentUser.UserId)) > 0);
                }

                var entity = query.FirstOrDefault();

                if (entity != null)
                {
                    result.Data = new List<NodeModel>();

                    if (isArchived)
                    {
                        // The archive is read again from its own repository to take its Content.
                        content = _cryptography.Decrypt(_archivedScenarioRepository.Single(p => p.Id.Equals(id) && !p.IsDeleted).Content);
                    }
                    else
                    {
                        content = _cryptography.Decrypt(_scenarioRepository.Single(p => p.Id.Equals(id) && !p.IsDeleted).Content);
                    }

                    XmlDocument xd = new XmlDocument();
                    xd.LoadXml(content);

                    // Each Page/Nodes/Node element gives one NodeModel built from its Id, Name and
                    // xsi:type attributes plus X and Y from its first Bounds child. A missing
                    // attribute, a bad Guid or a bad integer throws and ends in the catch.
                    foreach (XmlNode node in xd.SelectNodes("Page/Nodes/Node"))
                    {
                        XmlNode bounds = node.SelectNodes("Bounds")[0];
                        XmlNodeList ports = node.SelectNodes("Ports/Port");
                        NodeModel nodeResult = new()
                        {
                            Id = new Guid(node.Attributes["Id"].Value),
                            Name = node.Attributes["Name"].Value,
                            NodeType = node.Attributes["xsi:type"].Value.ToEnum<NodeType>(),
                            LocationX = int.Parse(bounds.Attributes["X"].Value),
                            LocationY = int.Parse(bounds.Attributes["Y"].Value)
                        };

                        // Each Port's inner text is the target node id, stored by port type. Other
                        // types are ignored, and if two ports share a type the later one wins.
                        foreach (XmlNode port in ports)
                        {
                            if (port.Attributes["xsi:type"].Value.ToEnum<PortType>() == PortType.Next)
                            {
                                nodeResult.NextNodeId = new Guid(port.InnerText);
                            }
                            else if (port.Attributes["xsi:type"].Value.ToEnum<PortType>() == PortType.True)
                            {
                                nodeResult.TruePortId = new Guid(port.InnerText);
                            }
                            else if (port.Attributes["xsi:type"].Value.ToEnum<PortType>() == PortType.False)
                            {
                                nodeResult.FalsePortId = new Guid(port.InnerText);
                            }
                            else if (port.Attributes["xsi:type"].Value.ToEnum<PortType>() == PortType.Error)
                            {
                                nodeResult.ErrorPortId = new Guid(port.InnerText);
                            }
                        }

                        result.Data.Add(nodeResult);

                    }
                    result.Success = true;
                    result.Message = "Senaryo başarıyla çekildi.";
                }
                else
                {
                    result.Success = false;
                    result.Message = "Bu senaryoyu görüntülemek için yetkiniz bulunmamaktadır.";
                }
            }
            catch (Exception ex)
            {
                // On failure only a generic message is returned; Success is not set here.
                result.Message = "Senaryo içeriği çekilirken bir hata oluştu! Lütfen IT ekibiyle iletişime geçiniz.";
                _logManager.Error("Senaryo içeriği çekilirken bir hata oluştu!", ex);
            }

            return result;
        }
        /// <summary>
        /// True when an archived row with this name and ActiveVersion exists; a null from First is
        /// taken as no match.
        /// </summary>
        private bool CheckOldVersion(string name, int activeVersion)
        {
            if ((_archivedScenarioRepository.First(p => p.Name == name && p.ActiveVersion == activeVersion)) != null)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// True when a non-deleted scenario already has this name.
        /// </summary>
        private bool CheckScenarioName(string name)
        {
            if (_scenarioRepository.First(p => p.Name == name && p.IsDeleted == false) == null)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Works like CheckScenarioName but skips the scenario being edited, so it is true only
        /// when another scenario holds the name.
        /// </summary>
        private bool CheckScenarioNameForUpdate(int id, string name)
        {
            if (_scenarioRepository.First(p => p.Name == name && p.Id != id && p.IsDeleted == false) == null)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Splits users into the scenario's active owners and the remaining non-deleted users. Each
        /// owner is removed from the full user list, so Users holds only non-owners.
        /// </summary>
        public Result<ScenarioOwnerModel> GetOwnerList(int id)
        {
            Result<ScenarioOwnerModel> result = new();
            try
            {
                var ownerList = _scenarioRepository.Single(x => x.Id == id && !x.IsDeleted).Owners
                    .Where(p => p.IsDeleted.Equals(false) && p.IsActive.Equals(true))
                    .Select(p => new UserListModel()
                    {
                        Id = p.Id,
                        EmailAddress = p.EmailAddress,
                        UserName = p.UserName,
                        FirstName = p.FirstName,
                        LastName = p.LastName,
                    }).ToList();

                var notOwners = _userRepository.GetQueryable()
                    .Where(p => p.IsDeleted.Equals(false))
                    .Select(p => new UserListModel()
                    {
                        Id = p.Id,
                        EmailAddress = p.EmailAddress,
                        UserName = p.UserName,
                        FirstName = p.FirstName,
                        LastName = p.LastName,
                    }).ToList();

                foreach (var owner in ownerList)
                {
                    // Single throws if an owner is not in the user list, which sends the call to
                    // the catch.
                    notOwners.Remove(notOwners.Single(p => p.Id == owner.Id));
                }

                ScenarioOwnerModel responseModel = new()
                {
                    Users = notOwners,
                    Owners = ownerList
                };

                result.Data = responseModel;
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Senaryo kullanıcı ilişkisi getirilirken bir hata alındı.", ex);
            }
            return result;
        }

        /// <summary>
        /// Works like GetOwnerList but also separates users who reach the scenario through its
        /// tags, giving three disjoint lists. Example: A owns it, B owns it and is in a tag, C is
        /// only in a tag, D is neither. The result is Owners = A, TagOwners = B and C, Users = D.
        /// </summary>
        public Result<ScenarioOwnerModel> GetOwnerListForOrchestrator(int id)
        {
            Result<ScenarioOwnerModel> result = new();
            try
            {
                var ownerList = _scenarioRepository.Single(x => x.Id == id && !x.IsDeleted).Owners
                    .Where(p => p.IsDeleted.Equals(false) && p.IsActive.Equals(true))
                    .Select(p => new UserListModel()
                    {
                        Id = p.Id,
                        EmailAddress = p.EmailAddress,
                        UserName = p.UserName,
                        FirstName = p.FirstName,
                        LastName = p.LastName,
                    }).ToList();

                var notOwners = _userRepository.GetQueryable()
                    .Where(p => p.IsDeleted.Equals(false))
                    .Select(p => new UserListModel()
                    {
                        Id = p.Id,
                        EmailAddress = p.EmailAddress,
                        UserName = p.UserName,
                        FirstName = p.FirstName,
                        LastName = p.LastName,
                    }).ToList();

                // Only active, non-deleted tags count toward tag owners.
                var tagIds = _scenarioRepository.Single(x => x.Id == id && !x.IsDeleted).Tags
                    .Where(p => p.IsDeleted.Equals(false) && p.IsActive.Equals(true))
                    .Select(x => x.Id)
                    .ToList();

                // Users who belong to any of those tags, whether or not they also own the scenario
                // directly.
                var tagOwnerDataList = _userRepository.GetQueryable().Where(x => x.IsDeleted.Equals(false) && x.Tags.Any(p => tagIds.Contains(p.Id))).Select(p => new UserListModel()
                {
                    Id = p.Id,
                    EmailAddress = p.EmailAddress,
                    UserName = p.UserName,
                    FirstName = p.FirstName,
                    LastName = p.LastName,
                }).ToList();

                // Tag owners are removed from notOwners before direct owners are. A user who is
                // both is dropped from ownerList here, so the next loop does not look for them in
                // notOwners again.
                foreach (var tagOwner in tagOwnerDataList)
                {
                    if (ownerList.Any(p => p.Id.Equals(tagOwner.Id)))
                    {
                        ownerList.Remove(ownerList.Single(p => p.Id == tagOwner.Id));
                    }
                    notOwners.Remove(notOwners.Single(p => p.Id == tagOwner.Id));
                }

                foreach (var owner in ownerList)
                {
                    notOwners.Remove(notOwners.Single(p => p.Id == owner.Id));
                }

                ScenarioOwnerModel responseModel = new()
                {
                    Users = notOwners,
                    Owners = ownerList,
                    TagOwners = tagOwnerDataList
                };

                result.Data = responseModel;
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Senaryo kullanıcı ilişkisi getirilirken bir hata alındı.", ex);
            }
            return result;
        }

        /// <summary>
        /// Replaces the scenario's owners. Clearing and committing first means the old links are
        /// saved as removed even if adding the new ones fails later. A 0 anywhere in selectedIds
        /// leaves the scenario with no owners and sends no notifications.
        /// </summary>
        public Result UpdateOwners(int id, int[] selectedIds, string description)
        {
            Result result = new();
            try
            {
                // A missing or deleted scenario makes this lookup fail, and the call ends in the
                // catch.
                Scenario entity = _scenarioRepository.Single(p => p.Id == id && p.IsDeleted == false);
                entity.Owners.Clear();
                _unitOfWork.Commit();

                if (!selectedIds.Contains(0))
                {
                    List<string> usernameList = new();
                    // Names are collected only for users that were found, and the notification
                    // text lists all of them.
                    foreach (int ownerId in selectedIds)
                    {
                        var user = _userRepository.Single(p => p.Id == ownerId);
                        if (user != null)
                        {
                            usernameList.Add(user.FirstName + " " + user.LastName);
                        }
                        entity.Owners.Add(user);
                        
                    }
                    _unitOfWork.Commit();
                    var notificationText = entity.Name + " senaryosunun kullanıcıları aşağıdaki gibi güncellendi " + Environment.NewLine + " " + String.Join(Environment.NewLine, usernameList);
                    // Each selected user receives the same notification listing the full new owner
                    // set.
                    foreach (var item in selectedIds)
                    {
                        var model = new NotificationCreateUpdateModel()
                        {
                            Type = NotifyType.Information,
                            Title = "Senaryolar",
                            Description = notificationText,
                            Status = NotificationStatusType.Sent,
                            UserId = item,
                            NotificationCategoryName = "Senaryolar"
                        };
                        _notificationService.Create(model);
                    }
                }

                result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("UpdateSuccess"), CultureHelper.GetCurrentCultureResourceValueByName("ScenarioUserAuth"));
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Senaryo kullanıcı yetkisi güncellenirken bir hata alındı.", ex);
            }
            return result;
        }
        /// <summary>
        /// Returns the non-deleted files of a non-deleted scenario; if the scenario is missing, the
        /// call ends in the catch.
        /// </summary>
        public Result<List<ScenarioFileListModel>> GetScenarioFiles(int id)
        {
            Result<List<ScenarioFileListModel>> result = new();
            try
            {
                var fileList = _scenarioRepository.Single(x => x.Id == id && !x.IsDeleted).Files.Where(p => p.IsDeleted.Equals(false))
                    .Select(p => new ScenarioFileListModel()
                    {
                        FileId = p.FileId,
                        FileName = p.FileName,
                        FilePath = p.FilePath,
                    }).ToList();

                result.Data = fileList;
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Senaryo dosya listesi getirilirken bir hata alındı.", ex);
            }
            return result;
        }
        /// <summary>
        /// Adds one ScenarioFile row for each uploaded file detail and saves them all in one
        /// commit. The files themselves are not touched here.
        /// </summary>
        public Result CreateScenarioFile(int scenarioId, List<ScenarioFileListModel> fileDetails)
        {
            Result result = new Result();
            try
            {
                Scenario scenario = _scenarioRepository.Single(p => p.Id == scenarioId && p.IsDeleted.Equals(false));
                foreach (ScenarioFileListModel item in fileDetails)
                {
                    scenario.Files.Add(new ScenarioFile()
                    {
                        FileId = item.FileId,
                        FileName = item.FileName,
                        FilePath = item.FilePath
                    });
                }
                _unitOfWork.Commit();

                result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("UploadSuccess"), CultureHelper.GetCurrentCultureResourceValueByName("ScenarioFiles"));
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
        public Result<ScenarioFileListModel> GetFileDetails(Guid fileId)
        {
            Result<ScenarioFileListModel> result = new Result<ScenarioFileListModel>();
            try
            {
                ScenarioFile scenarioFile = _scenarioFileRepository.Single(p => p.FileId == fileId && p.IsDeleted.Equals(false));

                result.Data = new ScenarioFileListModel()
                {
                    FileId = scenarioFile.FileId,
                    FileName = scenarioFile.FileName,
                    FilePath = scenarioFile.FilePath
                };
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Dosya detaylarını getirme sırasında hata meydana geldi!", ex);
            }
            return result;
        }
        /// <summary>
        /// The file on disk is deleted before the record is soft-deleted. If that delete throws,
        /// the record stays unchanged and the failure is returned.
        /// </summary>
        public Result DeleteScenarioFile(Guid fileId)
        {
            Result result = new();
            try
            {
                ScenarioFile entity = _scenarioFileRepository.Single(p => p.FileId == fileId && p.IsDeleted.Equals(false));
                File.Delete(entity.FilePath);
                entity.IsActive = false;
                entity.IsDeleted = true;
                _scenarioFileRepository.Update(entity);
                _unitOfWork.Commit();

                result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("DeleteSuccess"), CultureHelper.GetCurrentCultureResourceValueByName("File"));
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Dosya silme işlemi sırasında hata meydana geldi!", ex);
            }
            return result;
        }

        /// <summary>
        /// Splits robots into those linked to the scenario and the remaining active, non-deleted
        /// robots.
        /// </summary>
        public Result<RobotScenarioRelationModel> GetRobotOwnerList(int id)
        {
            Result<RobotScenarioRelationModel> result = new();
            try
            {
                var ownerList = _scenarioRepository.Single(x => x.Id == id && !x.IsDeleted).Robots
                    .Where(p => p.IsDeleted.Equals(false))
                    .Select(p => new RobotListModel()
                    {
                        Id = p.Id,
                        Name = p.Name,
                        NtUserName = p.NtUser,
                        Machine = p.Machine
                    }).ToList();

                var notOwners = _robotRepository.GetQueryable()
                    .Where(p => p.IsDeleted.Equals(false) && p.IsActive.Equals(true))
                    .Select(p => new RobotListModel()
                    {
                        Id = p.Id,
                        Name = p.Name,
                        NtUserName = p.NtUser,
                        Machine = p.Machine
                    }).ToList();

                foreach (var owner in ownerList)
                {
                    // SingleOrDefault is used because a linked robot may be inactive and therefore
                    // absent from this list. Removing null then simply does nothing.
                    notOwners.Remove(notOwners.SingleOrDefault(p => p.Id == owner.Id));
                }

                RobotScenarioRelationModel responseModel = new()
                {
                    Robots = notOwners,
                    OwnerRobots = ownerList
                };

                result.Data = responseModel;
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Robot senaryo ilişkileri getirilirken bir hata alındı.", ex);
            }
            return result;
        }
        /// <summary>
        /// Replaces the scenario's robot links. The cleared set is committed first, then each
        /// selected robot is added and committed. An empty array leaves no robots linked.
        /// </summary>
        public Result UpdateRobotOwners(int id, int[] selectedIds)
        {
            Result result = new();
            try
            {
                Scenario entity = _scenarioRepository.Single(p => p.Id == id && p.IsDeleted == false);
                entity.Robots.Clear();
                _unitOfWork.Commit();

                foreach (int ownerId in selectedIds)
                {
                    entity.Robots.Add(_robotRepository.Single(p => p.Id == ownerId));
                }
                _unitOfWork.Commit();

                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Robot senaryo ilişkileri güncellenirken bir hata alındı.", ex);
            }
            return result;
        }

        /// <summary>
        /// Lists active, non-deleted scenarios linked to the robot. With forOrchestrator, only
        /// scenarios the current user owns are kept.
        /// </summary>
        public Result<IEnumerable<ScenarioListModel>> GetScenariosForRobot(int robotId, bool forOrchestrator)
        {
            Result<IEnumerable<ScenarioListModel>> result = new();
            try
            {
                var query = _scenarioRepository.GetQueryable()
                    .Where(p => p.IsDeleted.Equals(false) && p.IsActive.Equals(true));

                // Only scenarios directly linked to this robot match; tags are not considered
                // here, unlike in GetScenariosForRobots.
                query = query.Where(p => p.Robots.Count(q => q.Id.Equals(robotId)) > 0);

                if (forOrchestrator)
                {
                    query = query.Where(p => p.Owners.Count(q => q.Id == _workContext.CurrentUser.UserId) > 0);
                }

                result.Data = query.Select(scenario => new ScenarioListModel()
                {
                    Id = scenario.Id,
                    Name = scenario.Name,
                    Content = scenario.Content,
                    ChargeType = scenario.ChargeType,
                    Price = scenario.Price,
                    IsActive = scenario.IsActive,
                    ActiveVersion = scenario.ActiveVersion,
                    Version = scenario.Version
                }).ToList();

                // An empty result still ends with Success true, because the assignment after this
                // block runs in every case; only Message signals the empty list.
                if (result.Data.Count().Equals(0))
                {
                    result.Message = "Hiçbir senaryo için yetkiniz bulunmamaktadır.";
                    result.Success = false;
                }


                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Senaryolar bulunurken bir hata alındı.", ex);
            }
            return result;
        }

        /// <summary>
        /// Lists active scenarios usable by every robot in a comma-separated id list. Each id adds
        /// its own Where, so the conditions combine with AND. Example: "3,7" keeps only scenarios
        /// that match both robot 3 and robot 7.
        /// </summary>
        public Result<IEnumerable<ScenarioListModel>> GetScenariosForRobots(string robotIds, bool forOrchestrator)
        {
            Result<IEnumerable<ScenarioListModel>> result = new();

            try
            {
                var query = _scenarioRepository.GetQueryable()
                    .Where(p => p.IsDeleted.Equals(false) && p.IsActive.Equals(true));

                if (!string.IsNullOrEmpty(robotIds))
                {
                    foreach (var item in robotIds.Split(','))
                    {
                        if (!string.IsNullOrEmpty(item))
                        {
                            // A non-numeric entry throws here, and the call ends in the catch.
                            int robotId = int.Parse(item);
                            var robotEntity = _robotRepository.First(p => p.Id == robotId);
                            // A robot without tags matches only scenarios linked to it directly; a
                            // tagged robot also matches scenarios that share any of its tags.
                            // robotId and robotTagIdList are declared inside the loop, so each
                            // deferred filter keeps its own values.
                            if (robotEntity.Tags.Any() == false)
                            {
                                query = query.Where(p => p.Robots.Count(q => q.Id.Equals(robotId)) > 0);
                            }
                            else
                            {
                                List<int> robotTagIdList = robotEntity.Tags.Select(p => p.Id).ToList();
                                query = query.Where(p => p.Robots.Count(q => q.Id.Equals(robotId)) > 0 || p.Tags.Count(x => robotTagIdList.Contains(x.Id)) > 0);
                            }
                        }
                    }


                }

                // The owner filter is skipped for admins and for the user named Service User.
                if (forOrchestrator && !_workContext.CurrentUser.IsInRole("Admin") && _workContext.CurrentUser.Name != "Service User")
                {
                    query = query.Where(p => p.Owners.Count(q => q.Id == _workContext.CurrentUser.UserId) > 0);
                }

                result.Data = query.Select(scenario => new ScenarioListModel()
                {
                    Id = scenario.Id,
                    Name = scenario.Name,
                    Content = scenario.Content,
                    ChargeType = scenario.ChargeType,
                    Price = scenario.Price,
                    IsActive = scenario.IsActive,
                    ActiveVersion = scenario.ActiveVersion,
                    Version = scenario.Version
                }).ToList();

                // As in GetScenariosForRobot, an empty list still ends as success, with only this
                // message.
                if (result.Data.Count().Equals(0))
                {
                    result.Message = "Hiçbir senaryo için yetkiniz bulunmamaktadır.";
                    result.Success = false;
                }

                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Senaryolar bulunurken bir hata alındı.", ex);
            }
            return result;
        }
        /// <summary>
        /// Builds dashboard data for one visible scenario: per-robot success counts from a stored
        /// report query, and how often each activity appears in the scenario's decrypted content.
        /// </summary>
        public Result<ScenarioDashboardModel> GetScenarioDashboardMetrics(int id)
        {
            Result<ScenarioDashboardModel> result = new();
            List<ScenarioSuccessProcessListModel> scenarioSuccessProcessListModels = new();

            try
            {
                var query = _scenarioRepository.GetQueryable()
                    .Include(p => p.Tags)
                    .Where(p => p.IsDeleted.Equals(false) && p.Id == id);

                if (!_workContext.CurrentUser.IsInRole("Admin"))
                {
                    query = query.Where(p => p.Tags.Count(x => x.Users.Any(q => q.Id.Equals(_workContext.CurrentUser.UserId))) > 0 || p.Owners.Count(q => q.Id.Equals(_workContext.CurrentUser.UserId)) > 0);
                }

                var entity = query.FirstOrDefault();


                if (entity != null)
                {
                    // The report part has its own try. A report failure is logged and its message
                    // kept, while activity counting still runs; the Success set here is
                    // overwritten at the end.
                    try
                    {
                        // The report is looked up by its stored name and run with @ID bound to the
                        // scenario id, using the current tenant name.
                        var DBReport = _reportRepository.Single(p => p.Name == "ScenarioSuccessProcessCountScenarioPage");
                        DataTable reportData = GenericQueryHelper.ExecDataset(DBReport.DbType, DBReport.Query, new object[] { "@ID", id }, _tenantManager.GetTenantName()).Tables[0];
                        // Each row becomes one robot entry; Id and SuccessProcessCount are parsed
                        // from their string form.
                        for (int i = 0; i < reportData.Rows.Count; i++)
                        {
                            scenarioSuccessProcessListModels.Add(new ScenarioSuccessProcessListModel
                            {
                                RobotId = int.Parse(reportData.Rows[i]["Id"].ToString()),
                                RobotName = reportData.Rows[i]["Name"].ToString(),
                                SuccessProcessCount = int.Parse(reportData.Rows[i]["SuccessProcessCount"].ToString())
                            });
                        }
                        result.Success = true;
                    }
                    catch (Exception ex)
                    {
                        result.Success = false;
                        result.Message = ex.Message;
                        _logManager.Error("Senaryoların başarılı task çözme sayısı getirilirken bir hata alındı.", ex);
                    }

                    Dictionary<string, int> usageOfActivities = new();
                    XmlDocument xd = new XmlDocument();

                    // Content is decrypted before parsing; a decryption or XML error ends in the
                    // outer catch.
                    xd.LoadXml(_cryptography.Decrypt(entity.Content));
                    string queryStr = "Page/Nodes/Node";
                    // Counts activities, keyed by the first attribute of each node's Activity
                    // element. Example: nodes whose activities are A, B, A give A=2 and B=1. A
                    // node without an Activity element throws.
                    foreach (XmlNode node in xd.SelectNodes(queryStr))
                    {
                        string key = node.SelectSingleNode("Activity").Attributes[0].Value;
                        if (usageOfActivities.Keys.Contains(key))
                        {
                            usageOfActivities[key] = usageOfActivities[key] + 1;
                        }
                        else
                        {
                            usageOfActivities.Add(key, 1);
                        }
                    }


                    result.Data = new ScenarioDashboardModel()
                    {
                        Name = entity.Name,
                        UsageOfActivities = usageOfActivities,
                        ScenarioSuccessProcessListModel = scenarioSuccessProcessListModels
                    };


                    result.Success = true;
                }
                else
                {
                    result.Success = false;
                    result.Message = "Bu senaryoyu görüntülemek için yetkiniz bulunmamaktadır.";
                }
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Senaryo dashboard metrikleri getirilirken bir hata alındı.", ex);
            }
            return result;
        }

        /// <summary>
        /// Adds up activity counts across all visible scenarios into one dictionary. When no
        /// scenario is visible, it returns an empty dictionary as success, with a message.
        /// </summary>
        public Result<ScenarioDashboardModel> GetAllScenarioDashboardMetrics()
        {
            Result<ScenarioDashboardModel> result = new();
            Dictionary<string, int> usageOfActivities = new();
            try
            {
                var query = _scenarioRepository.GetQueryable()
                    .Include(p => p.Tags)
                    .Where(p => p.IsDeleted.Equals(false));

                if (!_workContext.CurrentUser.IsInRole("Admin"))
                {
                    query = query.Where(p => p.Tags.Count(x => x.Users.Any(q => q.Id.Equals(_workContext.CurrentUser.UserId))) > 0 || p.Owners.Count(q => q.Id.Equals(_workContext.CurrentUser.UserId)) > 0);
                }

                // Only id, name and content are projected, which is all the counting needs.
                var entityList = query.Select(scenario => new ScenarioListModel()
                {
                    Id = scenario.Id,
                    Name = scenario.Name,
                    Content = scenario.Content
                }).ToList();

                if (entityList.Count().Equals(0))
                {
                    result.Message = "Hiçbir senaryo için yetkiniz bulunmamaktadır.";
                }
                else
                {
                    foreach (var item in entityList)
                    {
                        XmlDocument xd = new XmlDocument();

                        // Each scenario gets its own XmlDocument, but all counts go into the
                        // shared dictionary.
                        xd.LoadXml(_cryptography.Decrypt(item.Content));
                        string queryStr = "Page/Nodes/Node";
                        foreach (XmlNode node in xd.SelectNodes(queryStr))
                        {
                            string key = node.SelectSingleNode("Activity").Attributes[0].Value;
                            if (usageOfActivities.Keys.Contains(key))
                            {
                                usageOfActivities[key] = usageOfActivities[key] + 1;
                            }
                            else
                            {
                                usageOfActivities.Add(key, 1);
                            }
                        }
                    }
                }


                result.Data = new ScenarioDashboardModel() { UsageOfActivities = usageOfActivities };
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Senaryo dashboard metrikleri getirilirken bir hata alındı.", ex);
            }
            return result;
        }

        /// <summary>
        /// Maps each active, non-deleted scenario id to a display label. The projection is loaded
        /// before filtering, so IsActive and IsDeleted are checked in memory. Example: id 12 named
        /// Payroll gives key "12" and value "(12) Payroll".
        /// </summary>
        public Result<Dictionary<string, string>> GetScenariosDictionary()
        {
            Result<Dictionary<string, string>> result = new Result<Dictionary<string, string>>();

            try
            {
                Dictionary<string, string> scenarioDict = _scenarioRepository.GetQueryable()
                    .Select(p => new
                    {
                        p.Id,
                        p.Name,
                        p.IsActive,
                        p.IsDeleted
                    })
                    .ToList()
                    .Where(p => !p.IsDeleted && p.IsActive)
                    .ToDictionary(p => p.Id.ToString(), p => "(" + p.Id.ToString() + ") " + p.Name);

                result.Data = scenarioDict;
                result.Success = true;

            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = "Senaryo listesi alınırken bir hata oluştu. Hata : " + ex.Message;
                _logManager.Error("Senaryo listesi bulunurken bir hata alındı.", ex);
            }

            return result;
        }
        #endregion Methods
    }
}
