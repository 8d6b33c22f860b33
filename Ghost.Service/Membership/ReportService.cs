/*
 * Stores report definitions (a name, SQL text, database type, path and a comma-separated list of
 * parameter names) through a repository and runs their SQL through GenericQueryHelper. The create,
 * read, update and soft-delete methods map between report entities and view models and commit
 * through the unit of work. The query methods take a report's RequiredProperties, read each named
 * property from the caller's model, and pass the results as alternating "@name"/value entries,
 * together with the report's DbType, Query and the current tenant name. Results come back as raw
 * DataTables or as figures and chart datasets for a financial dashboard. The public methods catch
 * exceptions from their main work and return the message in a Result instead of throwing, most of
 * them also logging it.
 */
using Ghost.Core;
using Ghost.Core.Data;
using Ghost.Core.Helpers;
using Ghost.Core.Logging;
using Ghost.Core.Security;
using Ghost.Core.Security.Session;
using Ghost.Core.Types;
using Ghost.Entity.Common;
using Ghost.Entity.Robotic;
using Ghost.Model.Common;
using Ghost.Model.Common.Report;
using Ghost.Model.Robotic;
using Ghost.Repository.Common;
using Ghost.Repository.Robotic;
using Ghost.Core.Enums;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
namespace Ghost.Service.Membership
{
    /// <summary>
    /// Keeps no state beyond the injected collaborators, so no call order between its methods is
    /// required.
    /// </summary>
    public class ReportService : IReportService
    {
        #region Fields
        /// <summary>
        /// Read only by GetReportFilters, which lists non-deleted robots and may narrow them to
        /// those the current user owns.
        /// </summary>
        private readonly IRobotRepository _robotRepository;
        private readonly IScenarioRepository _scenarioRepository;
        /// <summary>
        /// Source of every report definition; the dashboard methods look rows up by their Name, so
        /// those names act as keys.
        /// </summary>
        private readonly IReportRepository _reportRepository;
        private readonly IRobotScenarioTransactionRepository _robotScenarioTransactionRepository;
        /// <summary>
        /// Insert, Update and Delete queue changes on the report repository and only the Commit on
        /// this unit of work writes them.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogManager _logManager;
        /// <summary>
        /// Supplies the current user, whose Admin and Report roles and UserId decide what
        /// GetReportFilters returns.
        /// </summary>
        private readonly IWorkContext _workContext;
        /// <summary>
        /// Its GetTenantName result goes to every GenericQueryHelper.ExecDataset call in this
        /// class.
        /// </summary>
        private readonly ITenantManager _tenantManager;
        #endregion

        #region Ctor
        public ReportService(IRobotRepository robotRepository, IScenarioRepository scenarioRepository, IReportRepository reportRepository, IRobotScenarioTransactionRepository robotScenarioTransactionRepository, IUnitOfWork unitOfWork, ILogManager logManager, IWorkContext workContext, ITenantManager tenantManager)
        {
            _reportRepository = reportRepository;
            _robotRepository = robotRepository;
            _scenarioRepository = scenarioRepository;
            _robotScenarioTransactionRepository = robotScenarioTransactionRepository;
            _unitOfWork = unitOfWork;
            _logManager = logManager;
            _tenantManager = tenantManager;
            _workContext = workContext;
        }
        #endregion

        #region 
        /// <summary>
        /// Builds an edit model from a single non-deleted report, copying each stored field one for
        /// one.
        /// </summary>
        public Result<ReportUpdateModel> Get(int id)
        {
            Result<ReportUpdateModel> result = new Result<ReportUpdateModel>();
            try
            {
                ReportUpdateModel model = new ReportUpdateModel();

                // Deleted rows never match. If no row matches, report is null, the next line
                // throws, and the catch turns that into a failed result carrying the exception
                // text.
                Report report = _reportRepository.GetQueryable().Where(p => p.IsDeleted.Equals(false) && p.Id == id).FirstOrDefault();

                model.Id = report.Id;
                model.Name = report.Name;
                model.Query = report.Query;
                model.DbType = report.DbType;
                model.Path = report.Path;
                model.RequiredProperties = report.RequiredProperties;
                model.IsActive = report.IsActive;

                result.Data = model;
                result.Success = true;
            }
            catch (Exception exc)
            {
                result.Success = false;
                result.Message = exc.Message;
                _logManager.Error("Rapor bulunurken bir hata alındı.", exc);
            }

            return result;
        }

        /// <summary>
        /// Creates a report row from the create model; IsDeleted is not assigned here.
        /// </summary>
        public Result Insert(ReportCreateModel model)
        {
            Result result = new Result();
            try
            {
                Report entity = new Report
                {
                    Name = model.Name,
                    Query = model.Query,
                    DbType = model.DbType,
                    IsActive = model.IsActive,
                    Path = model.Path,
                    RequiredProperties = model.RequiredProperties,
                };

                _reportRepository.Add(entity);
                // Success and the localized message are set only after the commit returns, so a
                // failing commit produces a failed result instead.
                _unitOfWork.Commit();
                result.Success = true;
                // The "CreateSuccess" resource is a format string whose placeholder is filled with
                // the localized "Report" word; Update and Delete follow the same pattern with
                // their own resource keys.
                result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("CreateSuccess"), CultureHelper.GetCurrentCultureResourceValueByName("Report"));
            }
            catch (Exception exc)
            {
                result.Success = false;
                result.Message = exc.Message;
                _logManager.Error("Rol eklenirken bir hata alındı.", exc);
            }
            return result;
        }

        /// <summary>
        /// Overwrites every editable field of an existing report with the values from the model.
        /// </summary>
        public Result Update(ReportUpdateModel model)
        {
            Result result = new Result();
            try
            {

                // Single matches on Id alone, without the IsDeleted filter used by Get, so
                // soft-deleted rows can be loaded and edited here. If no row matches, or more than
                // one does, it throws and the catch handles it.
                Report entity = _reportRepository.Single(p => p.Id.Equals(model.Id));

                entity.Name = model.Name;
                entity.Query = model.Query;
                entity.DbType = model.DbType;
                entity.IsActive = model.IsActive;
                entity.Path = model.Path;
                entity.RequiredProperties = model.RequiredProperties;

                // Update only marks the entity as changed; nothing is written until Commit runs on
                // the next line.
                _reportRepository.Update(entity);
                _unitOfWork.Commit();

                result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("UpdateSuccess"), CultureHelper.GetCurrentCultureResourceValueByName("Report"));
                result.Success = true;
            }
            catch (Exception exc)
            {

                result.Message = exc.Message;
                _logManager.Error("Rapor güncellenemedi!", exc);
            }

            return result;
        }

        /// <summary>
        /// Soft delete: the row stays in storage with IsActive false and IsDeleted true. Every read
        /// that filters on IsDeleted then stops returning it.
        /// </summary>
        public Result Delete(int id)
        {
            Result result = new Result();

            try
            {
                // Only non-deleted rows are found, so deleting the same id twice finds nothing the
                // second time and fails through the catch with a null dereference.
                Report report = _reportRepository.GetQueryable().Where(p => p.IsDeleted.Equals(false) && p.Id == id).FirstOrDefault();
                report.IsActive = false;
                report.IsDeleted = true;
                _reportRepository.Update(report);
                _unitOfWork.Commit();
                result.Success = true;
                result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("DeleteSuccess"), CultureHelper.GetCurrentCultureResourceValueByName("Report"));
            }
            catch (Exception exc)
            {
                result.Success = false;
                result.Message = exc.Message;
                _logManager.Error("Rapor silinirken bir hata alındı.", exc);
            }
            return result;

        }

        /// <summary>
        /// Lists every non-deleted report, active or inactive, with its query text and parameter
        /// list.
        /// </summary>
        public Result<List<ReportListModel>> GetReports(int pageNumber)
        {
            Result<List<ReportListModel>> result = new Result<List<ReportListModel>>();

            try
            {
                // IsActive is copied into the list model and not used as a filter, so inactive
                // reports appear alongside active ones.
                result.Data = _reportRepository.GetAll().Where(p => p.IsDeleted.Equals(false)).Select((report) => new ReportListModel
                {
                    Id = report.Id,
                    Name = report.Name,
                    Query = report.Query,
                    DbType = report.DbType,
                    Path = report.Path,
                    RequiredProperties = report.RequiredProperties,
                    IsActive = report.IsActive
                }).ToList();
                result.Success = true;
            }
            catch (Exception exc)
            {
                result.Success = false;
                result.Message = exc.Message;
                _logManager.Error("Raporlar bulunurken bir hata alındı.", exc);
            }

            return result;
        }

        /// <summary>
        /// Builds the robot, scenario and report choices for the report screen, narrowed by the
        /// current user's roles.
        /// </summary>
        public Result<ReportIndexModel> GetReportFilters()
        {
            Result<ReportIndexModel> result = new Result<ReportIndexModel>();

            try
            {
                // Robots and scenarios stay as queryables, so the ownership filters below are
                // added to the query before the single ToList further down runs it.
                var robots = _robotRepository.GetQueryable().Where(p => p.IsDeleted == false);
                var scenarios = _scenarioRepository.GetQueryable().Where(p => p.IsDeleted == false);
                // Only reports whose Path is Api are offered, and they are loaded into a list at
                // once so the role checks below can remove entries in memory.
                var reports = _reportRepository.GetQueryable().Where(p => p.IsDeleted == false && p.Path == PathType.Api).Select(p => new ReportListModel
                {
                    Id = p.Id,
                    Name = p.Name,
                    RequiredProperties = p.RequiredProperties
                }).ToList();


                // Users outside Admin see only robots and scenarios whose Owners include an entry
                // with Id equal to their UserId.
                if (!_workContext.CurrentUser.IsInRole("Admin"))
                {
                    robots = robots.Where(p => p.Owners.Count(q => q.Id.Equals(_workContext.CurrentUser.UserId)) > 0);
                    scenarios = scenarios.Where(p => p.Owners.Count(q => q.Id.Equals(_workContext.CurrentUser.UserId)) > 0);

                    //Remove actıon report for non-admin-user
                    reports.Remove(reports.Where(p => p.Name == "Studio Kullanıcı Aksiyonları Raporu").FirstOrDefault());
                }

                // This check runs after the ownership filter and replaces both queries with every
                // non-deleted row. A Report-role user who is not Admin therefore still sees all
                // robots and scenarios.
                if (_workContext.CurrentUser.IsInRole("Report"))
                {
                    robots = _robotRepository.GetQueryable().Where(p => p.IsDeleted.Equals(false));
                    scenarios = _scenarioRepository.GetQueryable().Where(p => p.IsDeleted.Equals(false));

                    //Remove action and scenario error reports for report users
                    reports.Remove(reports.Where(p => p.Name == "Studio Kullanıcı Aksiyonları Raporu").FirstOrDefault());
                    // Report-role users lose both named reports. This holds even when the
                    // non-admin branch has already removed the first one.
                    reports.Remove(reports.Where(p => p.Name == "Bir Senaryonun Hata Raporu").FirstOrDefault());
                }

                // Display text joins id, name and state. For example, an active robot 5 named
                // "Bot" becomes "5- Bot (Aktif)", and an inactive one "5- Bot (Pasif)".
                var robotFormat = robots.Select(p => new RobotListModel
                {
                    Id = p.Id,
                    Name = p.IsActive == true ? p.Id + "- " + p.Name + " (Aktif)" : p.Id + "- " + p.Name + " (Pasif)"

                }).ToList();

                // Scenario labels use the same id prefix without a state suffix, for example "7-
                // Name".
                var scenarioFormat = scenarios.Select(p => new ScenarioListModel
                {
                    Id = p.Id,
                    Name = p.Id + "- " + p.Name

                }).ToList();

                // The three lists are handed to the caller as a single model; ReportId and the
                // other filter fields are left unset here.
                ReportIndexModel reportIndexModel = new ReportIndexModel
                {
                    RobotListModel = robotFormat,
                    ScenarioListModel = scenarioFormat,
                    ReportListModel = reports
                };

                result.Data = reportIndexModel;

                result.Success = true;
            }
            catch (Exception exc)
            {
                result.Success = false;
                result.Message = exc.Message;
                _logManager.Error("Report filtre elemanları getirilirken bir hata alındı.", exc);
            }
            return result;
        }

        /// <summary>
        /// Runs one stored report's SQL with parameter values read from the model and returns its
        /// first result table, cut to 50 rows for a preview.
        /// </summary>
        public Result<System.Data.DataTable> CreateReport(ReportIndexModel model)
        {
            Result<System.Data.DataTable> result = new Result<System.Data.DataTable>();

            try
            {
                // The report is looked up by id alone, so Single throws unless exactly one row has
                // that id, and the IsDeleted and IsActive flags are not checked.
                var report = _reportRepository.Single(p => p.Id == model.ReportId);

                System.Data.DataTable dataTable = new System.Data.DataTable();

                // The names are split on commas without trimming, so they must be stored without
                // spaces. " EndDate", with a leading space, would match no property, and First
                // would throw.
                List<string> requiredProperties = report.RequiredProperties.Split(',').ToList();

                // The array holds name/value pairs side by side, so it needs two slots per
                // parameter: three names give six entries.
                object[] queryList = new object[requiredProperties.Count * 2];

                int i = 0;
                // i always points at the next free name slot and advances by two after each
                // parameter, keeping names at even indexes and values at odd ones.
                foreach (var requiredProp in requiredProperties)
                {
                    // SelectedTags is a collection, so it is sent as a single comma-joined string
                    // rather than through the property's ToString.
                    if (requiredProp == "SelectedTags")
                    {
                        queryList[i] = "@" + requiredProp;
                        // For example, tags 3, 7 and 12 become the value "3,7,12", and an empty
                        // selection becomes an empty string.
                        queryList[i + 1] = string.Join(",", model.SelectedTags);
                        i += 2;
                        continue;
                    }

                    // The date names and every other name fill their pair the same way: they find
                    // the model's public property with exactly that name and use its ToString. A
                    // missing property makes First throw, and a null value makes ToString throw;
                    // both end in the catch.
                    if (requiredProp == "StartDate" || requiredProp == "EndDate")
                    {
                        queryList[i] = "@" + requiredProp;
                        queryList[i + 1] = model.GetType().GetProperties().Where(a => a.Name == requiredProp).First().GetValue(model, null).ToString();
                        i += 2;
                        continue;
                    }
                    else
                    {
                        queryList[i] = "@" + requiredProp;
                        queryList[i + 1] = model.GetType().GetProperties().Where(a => a.Name == requiredProp).First().GetValue(model, null).ToString();
                        i += 2;
                        continue;
                    }
                }

                // Only the first result set of the query is used.
                dataTable = GenericQueryHelper.ExecDataset(report.DbType, report.Query, queryList, _tenantManager.GetTenantName()).Tables[0];

                // The row count check comes first because CopyToDataTable throws on an empty
                // sequence. With 120 rows, a preview keeps the first 50; with 0 rows, the empty
                // table is returned as it is.
                if (model.ReportType == "preview" && dataTable.Rows.Count > 0)
                    dataTable = dataTable.AsEnumerable().Take(50).CopyToDataTable();

                result.Data = dataTable;
                result.Success = true;
            }
            catch (Exception exc)
            {
                result.Success = false;
                result.Message = exc.Message;
                _logManager.Error("Report metrikleri getirilirken bir hata alındı.", exc);
            }
            return result;
        }

        /// <summary>
        /// Computes the dashboard figures and four chart datasets for a date range and tag
        /// selection by running a fixed set of named Portal reports.
        /// </summary>
        public Result<FinancialReportModel> GetFinancialReportData(FinancialReportModel model)
        {
            Result<FinancialReportModel> result = new Result<FinancialReportModel>();

            DataTable dataTable = new DataTable();

            // These defaults apply when no model arrives, so a null model becomes a range of
            // roughly today to tomorrow after the end-date shift below.
            DateTime? startdate = DateTime.Now;
            DateTime? enddate = DateTime.Now;

            if (model != null)
            {
                // A missing StartDate or EndDate on a supplied model is replaced by the current
                // time, not by a past date.
                startdate = model.StartDate.HasValue ? model.StartDate : DateTime.Now;
                enddate = model.EndDate.HasValue ? model.EndDate : DateTime.Now;
            }

            if (model == null)
            {
                model = new FinancialReportModel();
            }

            // One day is added to the end date before any query uses it, so an end of day 10 is
            // sent as day 11. Callers get this shifted EndDate back in the result.
            model.EndDate = enddate.Value.AddDays(1);
            model.StartDate = startdate;
            // The difference is taken after the shift. A start of day 1 and a shifted end of day
            // 11, both at midnight, give a TotalDays of 10.
            var diff = model.EndDate - model.StartDate;
            var dateDiff = diff.Value.TotalDays;

            // Each figure stays 0 unless its query returns a value; the catch discards them all by
            // returning an empty model.
            decimal totalMoneySave = 0, totalTimeSaved = 0, productivity = 0, goalOfYear = 0, successProcessCount = 0, tagCount = 0, robotCount = 0, scenarioCount = 0;

            List<PerProcessModel> scenarioHourPerProcess = new List<PerProcessModel>();
            List<PerProcessModel> scenarioCostPerProcess = new List<PerProcessModel>();
            List<TagPerProcessModel> tagHourPerProcess = new List<TagPerProcessModel>();
            List<TagPerProcessModel> tagCostPerProcess = new List<TagPerProcessModel>();

            try
            {
                // Only non-deleted Portal reports are loaded, once, and every lookup below picks
                // from this list by Name.
                List<ReportListModel> reports = _reportRepository.GetQueryable().Where(p => p.IsDeleted.Equals(false) && p.Path == PathType.Portal).Select((report) => new ReportListModel
                {
                    Id = report.Id,
                    Name = report.Name,
                    Query = report.Query,
                    DbType = report.DbType,
                    IsActive = report.IsActive,
                    Path = report.Path,
                    RequiredProperties = report.RequiredProperties
                }).ToList();

                // Single requires exactly one MoneySavedDashboard report. Its RequiredProperties
                // define the parameter list reused by most of the queries below.
                var reportListModel = reports.Where(p => p.Name == "MoneySavedDashboard").Single();

                List<string> requiredProperties = reportListModel.RequiredProperties.Split(',').ToList();

                object[] queryList = new object[requiredProperties.Count * 2];

                var i = 0;

                foreach (var requiredProp in requiredProperties)
                {
                    // A selection holding only tag 0 is emptied before joining, so [0] is sent as
                    // "" while [0, 4] is sent as "0,4". The removal changes model.SelectedTags
                    // itself, so the later GoalOfYear and effort queries see the emptied list too.
                    if (requiredProp == "SelectedTags")
                    {
                        if (model.SelectedTags.Count() == 1)
                        {
                            if (model.SelectedTags.Any(p => p == 0))
                            {
                                model.SelectedTags.Remove(0);
                            }
                        }

                        queryList[i] = "@" + requiredProp;
                        queryList[i + 1] = string.Join(",", model.SelectedTags);
                        i += 2;
                        continue;
                    }

                    // Dates pass through ToString, so their text format follows the current
                    // culture.
                    if (requiredProp == "StartDate" || requiredProp == "EndDate")
                    {
                        queryList[i] = "@" + requiredProp;
                        queryList[i + 1] = model.GetType().GetProperties().Where(a => a.Name == requiredProp).First().GetValue(model, null).ToString();
                        i += 2;
                        continue;
                    }
                    else
                    {
                        queryList[i] = "@" + requiredProp;
                        queryList[i + 1] = model.GetType().GetProperties().Where(a => a.Name == requiredProp).First().GetValue(model, null).ToString();
                        i += 2;
                        continue;
                    }
                }
                //Toplam Zaman Tasarrufu (Para)
                var tMoneySaved = reports.Single(p => p.Name == "MoneySavedDashboard");

                // Each figure reads column-named values from row 0 of the first table. A query
                // that returns no rows makes Rows[0] throw, and the whole method fails.
                dataTable = GenericQueryHelper.ExecDataset(tMoneySaved.DbType, tMoneySaved.Query, queryList, _tenantManager.GetTenantName()).Tables[0];

                var totalMoneySaveForModel = dataTable.Rows[0]["TotalMoneySaved"].ToString();

                // An empty string or a database null (whose ToString is empty) counts as 0. Other
                // text is parsed as a decimal with the current culture and throws if it is not
                // numeric.
                totalMoneySave = decimal.Parse(string.IsNullOrEmpty(totalMoneySaveForModel) ? "0" : totalMoneySaveForModel);

                //Toplam Zaman Tasarrufu Süre (Saat)
                var tTimeSaved = reports.Single(p => p.Name == "TimeSaved");

                // The same queryList built from MoneySavedDashboard's parameters is reused, so
                // this report's SQL must accept exactly those parameters.
                DataTable dtTotalTimeSaved = GenericQueryHelper.ExecDataset(tTimeSaved.DbType, tTimeSaved.Query, queryList, _tenantManager.GetTenantName()).Tables[0];

                var totalTimeSavedForModel = dtTotalTimeSaved.Rows[0]["TotalTimeSaved"].ToString();

                totalTimeSaved = decimal.Parse(string.IsNullOrEmpty(totalTimeSavedForModel) ? "0" : totalTimeSavedForModel);

                //Verimlilik Oranı (1-100)
                var productivityReport = reports.Single(p => p.Name == "Producitivity");

                // The report name and the column read below are both spelled "Producitivity", and
                // each must match the stored report and its SQL alias exactly.
                DataTable dtProductivity = GenericQueryHelper.ExecDataset(productivityReport.DbType, productivityReport.Query, queryList, _tenantManager.GetTenantName()).Tables[0];

                var productivityForModel = dtProductivity.Rows[0]["Producitivity"].ToString();

                productivity = decimal.Parse(string.IsNullOrEmpty(productivityForModel) ? "0" : productivityForModel);

                //Seçili Taglere Ait Senaryo Sayıları
                var tScenarioCount = reports.Single(p => p.Name == "ScenerioCount");

                DataTable dtScenarioCount = GenericQueryHelper.ExecDataset(tScenarioCount.DbType, tScenarioCount.Query, queryList, _tenantManager.GetTenantName()).Tables[0];

                var scenarioCountFormModel = dtScenarioCount.Rows[0]["ScenerioCount"].ToString();

                scenarioCount = decimal.Parse(string.IsNullOrEmpty(scenarioCountFormModel) ? "0" : scenarioCountFormModel);

                //Seçili Taglere Ait Robot Sayıları
                var tRobotCount = reports.Single(p => p.Name == "RobotCount");

                DataTable dtRobotCount = GenericQueryHelper.ExecDataset(tRobotCount.DbType, tRobotCount.Query, queryList, _tenantManager.GetTenantName()).Tables[0];

                var robotCountForModel = dtRobotCount.Rows[0]["RobotCount"].ToString();

                robotCount = decimal.Parse(string.IsNullOrEmpty(robotCountForModel) ? "0" : robotCountForModel);

                //Yıllık Hedef
                var goalYear = reports.Single(p => p.Name == "GoalOfYear");

                // The goal query gets a fixed argument list rather than queryList: SelectedTags is
                // sent joined, the dates are sent as DateTime values rather than strings, and
                // @DateDiff is sent as the day count, or 1 when the range is zero days long.
                DataTable dtGoalOfYear = GenericQueryHelper.ExecDataset(goalYear.DbType, goalYear.Query, new object[] { "@SelectedTags", string.Join(",", model.SelectedTags), "StartDate", model.StartDate, "EndDate", model.EndDate, "@DateDiff", dateDiff != 0 ? dateDiff : 1 }, _tenantManager.GetTenantName()).Tables[0];

                var goalOfYearForModel = dtGoalOfYear.Rows[0]["GoalOfYear"].ToString();

                goalOfYear = decimal.Parse(string.IsNullOrEmpty(goalOfYearForModel) ? "0" : goalOfYearForModel);

                //Başarılı Senaryo Sayısı
                var successProcess = reports.Single(p => p.Name == "SuccessProcessCount");

                DataTable dtSuccessProcessCount = GenericQueryHelper.ExecDataset(successProcess.DbType, successProcess.Query, queryList, _tenantManager.GetTenantName()).Tables[0];

                var successProcessForModel = dtSuccessProcessCount.Rows[0]["SuccessProcessCount"].ToString();

                successProcessCount = decimal.Parse(string.IsNullOrEmpty(successProcessForModel) ? "0" : successProcessForModel);

                //Tag Sayısı
                var tagCountReport = reports.Single(p => p.Name == "TagCount");

                DataTable dtTagCount = GenericQueryHelper.ExecDataset(tagCountReport.DbType, tagCountReport.Query, queryList, _tenantManager.GetTenantName()).Tables[0];

                var tagCountForModel = dtTagCount.Rows[0]["TagCount"].ToString();

                tagCount = decimal.Parse(string.IsNullOrEmpty(tagCountForModel) ? "0" : tagCountForModel);

                //Senaryo adım süresi
                var tHourPerProcess = reports.Single(p => p.Name == "HourPerProcess");

                DataTable dtHourPerProcess = GenericQueryHelper.ExecDataset(tHourPerProcess.DbType, tHourPerProcess.Query, queryList, _tenantManager.GetTenantName()).Tables[0];

                // Each row of the result becomes a PerProcessModel through CollectionHelper; the
                // chart code below reads ScenerioName, ProcessDate and TotalSaved from these
                // items.
                scenarioHourPerProcess = CollectionHelper.ConvertDataTable<PerProcessModel>(dtHourPerProcess);

                //Tag Adım süresi
                List<string> requiredPropertiesTag = reports.Single(p => p.Name == "TagHourPerProcess").RequiredProperties.Split(',').ToList();

                // The tag reports use their own RequiredProperties. Here every name, SelectedTags
                // included, is filled by reflection and ToString, without the comma join used
                // above.
                object[] queryListTag = new object[requiredPropertiesTag.Count * 2];

                var j = 0;

                foreach (var requiredTag in requiredPropertiesTag)
                {
                    queryListTag[j] = "@" + requiredTag;
                    queryListTag[j + 1] = model.GetType().GetProperties().Where(a => a.Name == requiredTag).First().GetValue(model, null).ToString();
                    j += 2;
                    continue;
                }

                var tTagHourPerProcess = reports.Single(p => p.Name == "TagHourPerProcess");

                DataTable dtTagPerProcess = GenericQueryHelper.ExecDataset(tTagHourPerProcess.DbType, tTagHourPerProcess.Query, queryListTag, _tenantManager.GetTenantName()).Tables[0];

                tagHourPerProcess = CollectionHelper.ConvertDataTable<TagPerProcessModel>(dtTagPerProcess);

                //Senaryo para tasarrufu
                var moneyPerProcess = reports.Single(p => p.Name == "MoneyPerProcess");

                DataTable dtMoneyPerProcess = GenericQueryHelper.ExecDataset(moneyPerProcess.DbType, moneyPerProcess.Query, queryList, _tenantManager.GetTenantName()).Tables[0];

                scenarioCostPerProcess = CollectionHelper.ConvertDataTable<PerProcessModel>(dtMoneyPerProcess);

                //Tag para tasarrufu
                var requiredMoneyPropertiesTag = reports.Single(p => p.Name == "TagMoneyPerProcess").RequiredProperties.Split(',').ToList();

                // The same reflection-only pairing is repeated for the tag money report's
                // parameters.
                object[] queryMoneyListTag = new object[requiredMoneyPropertiesTag.Count * 2];

                var k = 0;

                foreach (var requiredTag in requiredMoneyPropertiesTag)
                {
                    queryMoneyListTag[k] = "@" + requiredTag;
                    queryMoneyListTag[k + 1] = model.GetType().GetProperties().Where(a => a.Name == requiredTag).First().GetValue(model, null).ToString();
                    k += 2;
                    continue;
                }

                var tTagMoneyPerProcess = reports.Single(p => p.Name == "TagMoneyPerProcess");

                DataTable dtTagMoneyPerProcess = GenericQueryHelper.ExecDataset(tTagMoneyPerProcess.DbType, tTagMoneyPerProcess.Query, queryMoneyListTag, _tenantManager.GetTenantName()).Tables[0];

                tagCostPerProcess = CollectionHelper.ConvertDataTable<TagPerProcessModel>(dtTagMoneyPerProcess);

                #region Charts

                ReportHoursSavedGraphicModel reportHourSavedGraphicModel = new ReportHoursSavedGraphicModel();
                ReportTagHoursSavedGraphicModel reportTagHoursSavedGraphicModel = new ReportTagHoursSavedGraphicModel();

                // Scenario names and process dates are deduplicated in first-seen order: the names
                // become the chart's series and the dates become its x-axis labels.
                List<string> scenarios = scenarioHourPerProcess.Select(p => p.ScenerioName).Distinct().ToList();
                List<string> labelsTime = scenarioHourPerProcess.Select(p => p.ProcessDate).Distinct().ToList();

                List<string> tags = tagHourPerProcess.Select(p => p.TagName).Distinct().ToList();
                List<string> labelsTagTime = tagHourPerProcess.Select(p => p.ProcessDate).Distinct().ToList();

                List<DatasetHour> datasetHours = new List<DatasetHour>();
                List<DatasetHour> datasetTagHours = new List<DatasetHour>();

                // Colors are random, so the same scenario can get a different color on every call.
                Random rnd = new Random();

                Dictionary<int, string> colorDictionary = new Dictionary<int, string>();
                Dictionary<int, string> colorDictionaryTag = new Dictionary<int, string>();

                // One color is drawn per distinct scenario and stored under that scenario's
                // position in the scenarios list.
                for (int l = 0; l < scenarios.Count; l++)
                {
                    // rnd.Next(0x1000000) yields a value from 0 to 16777215, which X6 writes as
                    // six hex digits; for example, 255 becomes "#0000FF".
                    var color = String.Format("#{0:X6}", rnd.Next(0x1000000));

                    colorDictionary.Add(l, color);
                }

                var colorIndex = -1;

                foreach (var scenerio in scenarios)
                {
                    colorIndex++;

                    List<decimal> totalSavedList = new List<decimal>();

                    var dataSetName = scenerio;

                    // The color is looked up by the scenario's position, since colorIndex advances
                    // once per scenario in the same order as the dictionary keys.
                    var dataSetItemColor = colorDictionary.Where(p => p.Key == colorIndex).FirstOrDefault();

                    var backGroundColor = dataSetItemColor.Value;

                    foreach (var processDate in labelsTime)
                    {
                        // Each series has one value per x-axis label, and a date with no matching
                        // row gives 0. For example, scenarios A and B over dates d1 and d2, with
                        // only A on d1 at 5, give A = [5, 0] and B = [0, 0].
                        decimal totalSaved = scenarioHourPerProcess.Where(p => p.ScenerioName.Equals(scenerio) && p.ProcessDate.Equals(processDate)).Select(p => p.TotalSaved).FirstOrDefault();

                        totalSavedList.Add(totalSaved);
                    }

                    datasetHours.Add(new DatasetHour { label = dataSetName, backgroundColor = backGroundColor, data = totalSavedList });
                }

                // Tag series repeat the scenario steps with their own color dictionary, positions
                // and date labels.
                for (int l = 0; l < tags.Count; l++)
                {
                    var color = String.Format("#{0:X6}", rnd.Next(0x1000000));

                    colorDictionaryTag.Add(l, color);
                }

                var tagColorIndex = -1;

                foreach (var tag in tags)
                {
                    tagColorIndex++;

                    List<decimal> totalSavedList = new List<decimal>();

                    var dataSetName = tag;

                    var dataSetItemColor = colorDictionaryTag.Where(p => p.Key == tagColorIndex).FirstOrDefault();

                    var backGroundColor = dataSetItemColor.Value;

                    foreach (var processDate in labelsTagTime)
                    {
                        decimal totalSaved = tagHourPerProcess.Where(p => p.TagName.Equals(tag) && p.ProcessDate.Equals(processDate)).Select(p => p.TotalSaved).FirstOrDefault();

                        totalSavedList.Add(totalSaved);
                    }

                    datasetTagHours.Add(new DatasetHour { label = dataSetName, backgroundColor = backGroundColor, data = totalSavedList });
                }


                ReportMoneySavedGraphicModel reportMoneySavedGraphicModel = new ReportMoneySavedGraphicModel();

                ReportTagMoneySavedGraphicModel reportTagMoneySavedGraphicModel = new ReportTagMoneySavedGraphicModel();

                #endregion

                List<DatasetMoney> datasetMoney = new List<DatasetMoney>();

                List<decimal> totalMoneySaveList = new List<decimal>();

                List<string> moneyColors = new List<string>();

                colorIndex = -1;

                // The money chart pairs each cost row with a color by row position, not by
                // scenario name. A row index past the number of hour-chart scenarios finds no key
                // and adds null.
                foreach (var scenerioMoney in scenarioCostPerProcess)
                {
                    colorIndex++;

                    totalMoneySaveList.Add(scenerioMoney.TotalSaved);

                    moneyColors.Add(colorDictionary.Where(p => p.Key == colorIndex).Select(s => s.Value).FirstOrDefault());
                }

                datasetMoney.Add(new DatasetMoney { label = "DataMoneySet", backgroundColor = moneyColors, data = totalMoneySaveList });

                List<DatasetMoney> datasetTagMoney = new List<DatasetMoney>();

                List<decimal> totalTagMoneySaveList = new List<decimal>();

                List<string> tagMoneyColors = new List<string>();

                tagColorIndex = -1;

                foreach (var scenerioTagMoney in tagCostPerProcess)
                {
                    tagColorIndex++;

                    totalTagMoneySaveList.Add(scenerioTagMoney.TotalSaved);

                    tagMoneyColors.Add(colorDictionaryTag.Where(p => p.Key == tagColorIndex).Select(s => s.Value).FirstOrDefault());
                }

                datasetTagMoney.Add(new DatasetMoney { label = "DataTagMoneySet", backgroundColor = tagMoneyColors, data = totalTagMoneySaveList });

                // The money chart labels are the distinct scenario names, while its data holds one
                // value per cost row.
                reportMoneySavedGraphicModel = new ReportMoneySavedGraphicModel
                {
                    datasets = datasetMoney,
                    labels = scenarioCostPerProcess.Select(p => p.ScenerioName).Distinct().ToList()

                };

                reportHourSavedGraphicModel = new ReportHoursSavedGraphicModel
                {
                    labels = labelsTime,
                    datasets = datasetHours
                };

                reportTagHoursSavedGraphicModel = new ReportTagHoursSavedGraphicModel
                {
                    labels = labelsTagTime,
                    datasets = datasetTagHours
                };

                reportTagMoneySavedGraphicModel = new ReportTagMoneySavedGraphicModel
                {
                    datasets = datasetTagMoney,
                    labels = tagCostPerProcess.Select(p => p.TagName).Distinct().ToList()
                };

                // Unlike the earlier figures, the four effort values are optional: each runs only
                // if a report with that name exists, and otherwise stays 0.
                decimal effortDayGain = 0, effortHumanGain = 0, effortHumanGainNew = 0, effortHumanGainPresent = 0;

                // FirstOrDefault here, unlike Single above, tolerates a missing report and picks
                // the first of any duplicates.
                var effortDayGainReport = reports.FirstOrDefault(p => p.Name == "EffortDayGain");

                if (effortDayGainReport != null)
                {
                    // The call uses the same fixed argument list as GoalOfYear, including the
                    // DateDiff floor of 1, and reads the column named after the report from row 0.
                    var effortDayGainReportData = GenericQueryHelper.ExecDataset(effortDayGainReport.DbType, effortDayGainReport.Query, new object[] { "@SelectedTags", string.Join(",", model.SelectedTags), "StartDate", model.StartDate, "EndDate", model.EndDate, "@DateDiff", dateDiff != 0 ? dateDiff : 1 }, _tenantManager.GetTenantName()).Tables[0].Rows[0]["EffortDayGain"].ToString();

                    effortDayGain = decimal.Parse(string.IsNullOrEmpty(effortDayGainReportData) ? "0" : effortDayGainReportData);
                }

                var effortHumanGainReport = reports.FirstOrDefault(p => p.Name == "EffortHumanGain");

                if (effortHumanGainReport != null)
                {
                    var effortHumanGainReportData = GenericQueryHelper.ExecDataset(effortHumanGainReport.DbType, effortHumanGainReport.Query, new object[] { "@SelectedTags", string.Join(",", model.SelectedTags), "StartDate", model.StartDate, "EndDate", model.EndDate,"@DateDiff", dateDiff != 0 ? dateDiff : 1}, _tenantManager.GetTenantName()).Tables[0].Rows[0]["EffortHumanGain"].ToString();

                    effortHumanGain = decimal.Parse(string.IsNullOrEmpty(effortHumanGainReportData) ? "0" : effortHumanGainReportData);
                }

                var effortHumanGainReportNew = reports.FirstOrDefault(p => p.Name == "EffortHumanGainNew");

                if (effortHumanGainReportNew != null)
                {
                    var effortHumanGainReportDataNew = GenericQueryHelper.ExecDataset(effortHumanGainReportNew.DbType, effortHumanGainReportNew.Query, new object[] { "@SelectedTags", string.Join(",", model.SelectedTags), "StartDate", model.StartDate, "EndDate", model.EndDate, "@DateDiff", dateDiff != 0 ? dateDiff : 1 }, _tenantManager.GetTenantName()).Tables[0].Rows[0]["EffortHumanGainNew"].ToString();

                    effortHumanGainNew = decimal.Parse(string.IsNullOrEmpty(effortHumanGainReportDataNew) ? "0" : effortHumanGainReportDataNew);
                }

                var effortHumanGainPresentReport = reports.FirstOrDefault(p => p.Name == "EffortHumanGainPresent");

                if (effortHumanGainPresentReport != null)
                {
                    var effortHumanGainPresentReportData = GenericQueryHelper.ExecDataset(effortHumanGainPresentReport.DbType, effortHumanGainPresentReport.Query, new object[] { "@SelectedTags", string.Join(",", model.SelectedTags), "StartDate", model.StartDate, "EndDate", model.EndDate, "@DateDiff", dateDiff != 0 ? dateDiff : 1 }, _tenantManager.GetTenantName()).Tables[0].Rows[0]["EffortHumanGainPresent"].ToString();

                    effortHumanGainPresent = decimal.Parse(string.IsNullOrEmpty(effortHumanGainPresentReportData) ? "0" : effortHumanGainPresentReportData);
                }

                // A new model is returned rather than the input; it carries the shifted dates and
                // every computed figure and chart.
                result.Data = new FinancialReportModel
                {
                    TotalMoneySave = totalMoneySave,
                    TotalTimeSaved = totalTimeSaved,
                    GoalOfYear = goalOfYear,
                    Producitivity = productivity,
                    ReportMoneySavedGraphics = reportMoneySavedGraphicModel,
                    ReportHoursSavedGraphics = reportHourSavedGraphicModel,
                    TagReportMoneySavedGraphics = reportTagMoneySavedGraphicModel,
                    TagReportHoursSavedGraphics = reportTagHoursSavedGraphicModel,
                    RobotCount = robotCount,
                    ScenerioCount = scenarioCount,
                    SuccessProcessCount = successProcessCount,
                    TagCount = tagCount,
                    StartDate = model.StartDate,
                    EndDate = model.EndDate,
                    EffortDayGain = effortDayGain,
                    EffortHumanGain = effortHumanGain,
                    EffortHumanGainNew = effortHumanGainNew,
                    EffortHumanGainPresent = effortHumanGainPresent
                };
                result.Success = true;
            }
            catch (Exception exc)
            {
                result.Message = exc.Message;
                result.Success = false;
                // On any failure the caller gets an empty model with the exception text, and
                // figures computed before the failure are dropped.
                result.Data = new FinancialReportModel();
                _logManager.Error("GetFinancialReportData getirilirken bir hata alındı.", exc);
                return result;
            }

            return result;
        }

        /// <summary>
        /// Runs the single Portal report whose Name equals model.ReportType and returns its first
        /// result table.
        /// </summary>
        public Result<DataTable> GetFinancialReportDataByReportType(FinancialReportModel model)
        {
            Result<DataTable> result = new Result<DataTable>();

            DataTable dataTable = new DataTable();

            // This query, the date defaults and the list load below run outside the try block, so
            // exceptions from them reach the caller instead of becoming a failed Result.
            var reportList = _reportRepository.GetQueryable().Where(p => p.IsDeleted.Equals(false) && p.Path == PathType.Portal);

            // The 30-day default start is used only when model is null; a supplied model without
            // StartDate falls back to the current time.
            DateTime? startdate = DateTime.Now.AddDays(-30);

            DateTime? enddate = DateTime.Now;

            if (model != null)
            {
                startdate = model.StartDate.HasValue ? model.StartDate : DateTime.Now;
                enddate = model.EndDate.HasValue ? model.EndDate : DateTime.Now;
            }

            if (model == null)
            {
                model = new FinancialReportModel();
            }

            // As in GetFinancialReportData, the end date is moved one day later before it is sent
            // as a parameter.
            model.EndDate = enddate.Value.AddDays(1);
            model.StartDate = startdate;

            List<ReportListModel> reports = reportList.Select((report) => new ReportListModel
            {
                Id = report.Id,
                Name = report.Name,
                Query = report.Query,
                DbType = report.DbType,
                IsActive = report.IsActive,
                Path = report.Path,
                RequiredProperties = report.RequiredProperties
            }).ToList();

            List<PerProcessModel> perProcessModel = new List<PerProcessModel>();

            List<PerProcessModel> scenarioCostPerProcess = new List<PerProcessModel>();

            try
            {
                // Single throws, and the catch returns a failed Result, unless exactly one Portal
                // report has this name.
                var currentReport = reports.Single(p => p.Name == model.ReportType);

                List<string> requiredProperties = currentReport.RequiredProperties.Split(',').ToList();

                object[] queryList = new object[requiredProperties.Count * 2];

                int i = 0;
                foreach (var requiredProp in requiredProperties)
                {
                    if (requiredProp == "SelectedTags")
                    {
                        queryList[i] = "@" + requiredProp;
                        queryList[i + 1] = string.Join(",", model.SelectedTags);
                        i += 2;
                        continue;
                    }

                    if (requiredProp == "StartDate" || requiredProp == "EndDate")
                    {
                        queryList[i] = "@" + requiredProp;
                        queryList[i + 1] = model.GetType().GetProperties().Where(a => a.Name == requiredProp).First().GetValue(model, null).ToString();
                        i += 2;
                        continue;
                    }
                    else
                    {
                        queryList[i] = "@" + requiredProp;
                        queryList[i + 1] = model.GetType().GetProperties().Where(a => a.Name == requiredProp).First().GetValue(model, null).ToString();
                        i += 2;
                        continue;
                    }
                }

                // Parameters are built exactly as in CreateReport, but the full first table is
                // returned with no preview limit.
                dataTable = GenericQueryHelper.ExecDataset(currentReport.DbType, currentReport.Query, queryList, _tenantManager.GetTenantName()).Tables[0];

                result.Data = dataTable;
                result.Success = true;
            }
            catch (Exception exc)
            {
                result.Success = false;
                result.Message = exc.Message;
            }
            return result;
        }

        #endregion
    }
}
