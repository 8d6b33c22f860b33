/*
 * Builds the dashboard figures for one tenant from three sources: Entity Framework queries over
 * robots, robot-scenario transactions and portal reports; robot status strings read from Redis;
 * and SQL texts stored as report rows and run through GenericQueryHelper. GetDashboardMetrics
 * first narrows the base queries by the optional date window and tag selection. It then computes
 * the hourly, seven-day and top-scenario series, reads Redis, runs the stored SQL reports and
 * folds everything into one DashboardModel. The Redis and stored-query stages each have their own
 * catch, so a failure there is logged and leaves only that stage's figures empty or zero. Any
 * other failure marks the whole result unsuccessful.
 */
using BCrypt.Net;
using Ghost.Core.Data;
using Ghost.Core.Logging;
using Ghost.Core.Types;
using Ghost.Entity.Common;
using Ghost.Entity.Membership;
using Ghost.Entity.Robotic;
using Ghost.Model.Common;
using Ghost.Model.Membership;
using Ghost.Model.Robotic;
using Ghost.Repository.Common;
using Ghost.Repository.Membership;
using Ghost.Repository.Robotic;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ghost.Core;
using Ghost.Core.Extensions;
using Ghost.Service.Common;
using System;
using System.Data.Entity;
using System.Linq.Expressions;
using System.Security.Cryptography.X509Certificates;
using Ghost.Core.Helpers;

namespace Ghost.Service.Membership
{
    /// <summary>
    /// Holds no state beyond its injected dependencies; each call rebuilds every figure from the
    /// repositories, Redis and the stored report queries, and nothing is kept between calls.
    /// </summary>
    public class DashboardService : IDashboardService
    {
        private readonly IRobotRepository _robotRepository;
        private readonly IScenarioRepository _scenarioRepository;
        /// <summary>
        /// Supplies the tenant name, which is part of each Redis status key and is passed as the
        /// last argument of every GenericQueryHelper.ExecDataset call.
        /// </summary>
        private readonly ITenantManager _tenantManager;
        /// <summary>
        /// Source of the stored SQL texts; only non-deleted rows with the Portal path are used, and
        /// each one is picked out by its Name.
        /// </summary>
        private readonly IReportRepository _reportRepository;
        private readonly IRobotScenarioTransactionRepository _robotScenarioTransactionRepository;
        /// <summary>
        /// Read once per active robot to get its status string; nothing in this class writes to the
        /// store.
        /// </summary>
        private readonly IRedisStore _redisStore;
        private readonly ILogManager _logManager;

        /// <summary>
        /// Only stores the dependencies; no repository, Redis or query call is made until
        /// GetDashboardMetrics runs.
        /// </summary>
        public DashboardService(ITenantManager tenantManager, IRobotRepository robotRepository,
            IScenarioRepository scenarioRepository, IReportRepository reportRepository,
            IRobotScenarioTransactionRepository robotScenarioTransactionRepository, IRedisStore redisStore,
            ILogManager logManager)
        {
            _robotRepository = robotRepository;
            _scenarioRepository = scenarioRepository;
            _tenantManager = tenantManager;
            _reportRepository = reportRepository;
            _robotScenarioTransactionRepository = robotScenarioTransactionRepository;
            _redisStore = redisStore;
            _logManager = logManager;
        }



        /// <summary>
        /// Catches every exception, so it does not throw. It returns either Success true with Data
        /// filled, or Success false with the exception message. A null model uses the default
        /// one-month window with no tag filter and skips all stored SQL reports, so the run lists,
        /// totals and savings stay empty or zero.
        /// </summary>
        public Result<DashboardModel> GetDashboardMetrics(DashboardModel model)
        {
            // These lists are filled across the stages below. Each starts empty, so a stage that
            // fails or is skipped still yields an empty list in the result.
            List<RobotListModel> robots = new List<RobotListModel>();
            List<RobotListModel> activeRobots = new List<RobotListModel>();
            List<ScenarioListModel> scenarios = new List<ScenarioListModel>();
            List<DashboardRobotSavingModel> robotSavingModels = new List<DashboardRobotSavingModel>();

            var result = new Result<DashboardModel>();

            // These hold the raw first cell of the three total queries. They stay empty when those
            // queries are skipped or fail, and an empty string is turned into zero when the result
            // is built.
            string sumRuns = "", sumSuccessProcess = "", sumErrors = "";

            // Any exception outside the two inner stages, for example from the LINQ series
            // queries, lands in the outer catch and fails the whole call.
            try
            {
                // Soft-deleted robots are excluded here, so every count and list derived from this
                // query, TotalRobots included, ignores them.
                var robotsQuery = _robotRepository.GetQueryable().Where(p => p.IsDeleted.Equals(false));

                var robotsScenarioTransactionQuery =
                    _robotScenarioTransactionRepository.GetQueryable().Where(p => p.IsDeleted.Equals(false));

                var reportsQuery =
                    _reportRepository.GetQueryable().Where(p => p.IsDeleted.Equals(false) && p.Path == Core.Enums.PathType.Portal);

                // The default window is the month up to now. When either model date is missing,
                // the transaction query gets no date filter at all, but this default window is
                // still passed to the run-count reports.
                DateTime startDate = DateTime.Now.AddMonths(-1);
                DateTime endDate = DateTime.Now;

                if (model != null)
                {
                    // Both dates are needed; with only one of them set, the defaults stay in place
                    // and transactions are not date-filtered.
                    if (model.StartDate != null && model.EndDate != null)
                    {
                        startDate = model.StartDate.GetValueOrDefault(DateTime.Now.AddMonths(-1));
                        endDate = model.EndDate.GetValueOrDefault(DateTime.Now);
                        // Stretches the end to the close of its day so the chosen end day is
                        // included: an EndDate at 00:00 becomes 23:59 of that same day. Both
                        // comparisons below are strict, so rows inserted exactly at startDate, or
                        // at 23:59 or later, fall outside the window.
                        endDate = endDate.AddDays(1).AddMinutes(-1);
                        robotsScenarioTransactionQuery =
                            robotsScenarioTransactionQuery.Where(p => p.InsertedDate > startDate && p.InsertedDate < endDate);
                    }
                }

                if (model != null)
                {
                    // An empty tag list is treated as no tag filter, the same as null.
                    if (model.SelectedTags != null && model.SelectedTags.Count > 0)
                    {
                        // A robot passes if any one of its tags is selected. Transactions are
                        // filtered through their robot's tags, so robot counts and transaction
                        // series use the same selection.
                        robotsQuery = robotsQuery.Where(p => p.Tags.Where(x => model.SelectedTags.Contains(x.Id)).Any());
                        robotsScenarioTransactionQuery = robotsScenarioTransactionQuery.Where(p => p.Robot.Tags.Where(x => model.SelectedTags.Contains(x.Id)).Any());
                    }
                }

                // Counts runs per hour of day across all days in the window. Runs at 09:10 on two
                // different days both add to hour 9. The list has at most 24 entries ordered by
                // hour, and hours with no runs are absent rather than zero.
                var runCountsByHour = robotsScenarioTransactionQuery
                    .Select(p => p.StartDate)
                    .GroupBy(p => p.Value.Hour)
                    .Select(y => new RobotScenarioTransactionListModel()
                    {
                        Hour = y.Key,
                        HourCount = y.Count()
                    })
                    .OrderBy(p => p.Hour)
                    .ToList();

                // This is midnight seven days back. With the strict comparison below, the six
                // previous days plus today are kept, giving up to seven daily points.
                DateTime last7DaysDate = DateTime.Now.AddDays(-7).Date;

                // Sums SuccessProcessCount per calendar day, with TruncateTime dropping the time
                // part on the database side. It builds on the already date- and tag-filtered
                // query, so a custom window that ended before last week yields an empty series.
                var last7DaysList = robotsScenarioTransactionQuery.Select(p => new
                {
                    StartDate = p.StartDate,
                    SuccessProcessCount = p.SuccessProcessCount
                })
                    .Where(p => DbFunctions.TruncateTime(p.StartDate) > last7DaysDate)
                    .GroupBy(x => DbFunctions.TruncateTime(x.StartDate))
                    .Select(y => new RobotScenarioTransactionListModel()
                    {
                        StartDate = y.Key,
                        SuccessProcessCount = y.Sum(x => x.SuccessProcessCount)
                    })
                    .OrderBy(p => p.StartDate)
                    .ToList();


                // Takes the top five scenarios by total SuccessProcessCount over the filtered
                // transactions. Grouping is by scenario name, so two scenarios with the same name
                // are merged into one entry.
                var scenarioSolvedTaskList = robotsScenarioTransactionQuery
                    .Select(p => new
                    {
                        Name = p.Scenario.Name,
                        SuccessProcessCount = p.SuccessProcessCount
                    })
                    .GroupBy(x => x.Name)
                    .Select(y => new RobotScenarioTransactionListModel()
                    {
                        ScenarioName = y.Key,
                        SuccessProcessCount = y.Sum(x => x.SuccessProcessCount)
                    })
                    .OrderByDescending(y => y.SuccessProcessCount)
                    .Take(5)
                    .ToList();


                // This is a deferred projection, so nothing runs here and each reports.Single
                // below sends its own query. Single throws when a name matches no row or more than
                // one, which ends the stored-query stage in its catch.
                var reports = reportsQuery.Select(report => new ReportListModel
                {
                    Id = report.Id,
                    Name = report.Name,
                    Query = report.Query,
                    DbType = report.DbType,
                    IsActive = report.IsActive,
                    Path = report.Path
                });


                #region Redis

                try
                {
                    // Only active robots are status-checked, and their count becomes ActiveRobots.
                    // If the Redis loop fails after this ToList, the count is kept, but robots not
                    // yet reached keep a null status.
                    robots = robotsQuery.Where(p => p.IsActive.Equals(true)).Select(p => new RobotListModel
                    {
                        Id = p.Id
                    }).ToList();
                    foreach (var robot in robots)
                    {
                        // The key is robot_status_{robot id}_{tenant name}. A missing key gives an
                        // empty status, which matches none of the Ready, Running: or Paused checks
                        // at the end.
                        robot.Status = _redisStore.GetDatabase()
                                           .StringGet($"robot_status_{robot.Id}_{_tenantManager.GetTenantName()}")
                                           .HasValue
                            ? _redisStore.GetDatabase()
                                .StringGet($"robot_status_{robot.Id}_{_tenantManager.GetTenantName()}").ToString()
                            : "";
                    }
                }
                catch (Exception ex)
                {
                    // The error is logged and swallowed, so an unreachable Redis does not stop the
                    // dashboard. Robots whose status was not read count in none of the status
                    // totals.
                    this._logManager.Error(
                        "Robot statüleri Redis'ten alınırken hata alındı!",
                        ex,
                        "robot status,dashboard,redis");
                }

                #endregion


                #region Query

                try
                {
                    // Holds the tag ids joined with commas, so tags 3 and 7 give "3,7". It stays
                    // empty when the model is null and becomes null when SelectedTags is null; it
                    // is only sent to queries when the list is non-empty.
                    string selectedTags = string.Empty;
                    if (model != null)
                    {
                        selectedTags = model.SelectedTags != null ? string.Join(",", model.SelectedTags) : null;
                    }

                    DataTable scenarios_table = new DataTable();
                    DataTable robots_table = new DataTable();

                    // Everything from here to the savings loop runs only when a model is given;
                    // with a null model, scenarios, activeRobots, the three totals and the savings
                    // list stay empty. The nested model checks further down are therefore always
                    // true.
                    if (model != null)
                    {
                        if (model.SelectedTags != null && model.SelectedTags.Count > 0)
                        {
                            var scenarioRunCountDashboardWithTagsQuery =
                                reports.Single(p => p.Name == "ScenarioRunCountDashboardWithTags");

                            var robotRunCountDashboardWithTagsQuery =
                                reports.Single(p => p.Name == "RobotRunCountDashboardWithTags");

                            // Parameters are passed as alternating name and value entries, and
                            // Tables[0] takes the first result set. Both run-count reports receive
                            // the effective window, including the stretched end time.
                            scenarios_table = GenericQueryHelper.ExecDataset(
                              scenarioRunCountDashboardWithTagsQuery.DbType,
                              scenarioRunCountDashboardWithTagsQuery.Query,
                              new object[]
                              {
                                  "@SelectedTags", selectedTags,
                                  "StartDate", startDate,
                                  "EndDate", endDate
                              },
                              _tenantManager.GetTenantName()).Tables[0];
                            robots_table = GenericQueryHelper.ExecDataset(
                                robotRunCountDashboardWithTagsQuery.DbType,
                                robotRunCountDashboardWithTagsQuery.Query,
                                new object[]
                                {
                                    "@SelectedTags", selectedTags,
                                    "StartDate", startDate,
                                    "EndDate", endDate
                                },
                                _tenantManager.GetTenantName()).Tables[0];
                        }
                        else
                        {
                            var scenarioRunCountDashboardQuery =
                                reports.Single(p => p.Name == "ScenarioRunCountDashboard");

                            var robotRunCountDashboardQuery =
                                reports.Single(p => p.Name == "RobotRunCountDashboard");

                            scenarios_table = GenericQueryHelper.ExecDataset(
                                scenarioRunCountDashboardQuery.DbType,
                                scenarioRunCountDashboardQuery.Query,
                                new object[]
                                {
                                    "StartDate", startDate,
                                    "EndDate", endDate
                                },
                                _tenantManager.GetTenantName()).Tables[0];

                            robots_table = GenericQueryHelper.ExecDataset(
                                robotRunCountDashboardQuery.DbType,
                                robotRunCountDashboardQuery.Query,
                                new object[]
                                {
                                    "StartDate", startDate,
                                    "EndDate", endDate
                                },
                                _tenantManager.GetTenantName()).Tables[0];
                        }


                        // Each row must carry Id, Name and RunCount. A DBNull or non-numeric cell
                        // makes int.Parse throw, which aborts the rest of this stage, so the
                        // totals and savings are then not read either.
                        for (int i = 0; i < scenarios_table.Rows.Count; i++)
                        {
                            scenarios.Add(new ScenarioListModel()
                            {
                                Id = int.Parse(scenarios_table.Rows[i]["Id"].ToString()),
                                Name = scenarios_table.Rows[i]["Name"].ToString(),
                                NumberOfRuns = int.Parse(scenarios_table.Rows[i]["RunCount"].ToString())
                            });
                        }

                        // Fills the per-robot run counts returned in RobotListModel. This list is
                        // separate from the Redis-checked robots list that drives ActiveRobots and
                        // the status counts.
                        for (int i = 0; i < robots_table.Rows.Count; i++)
                        {
                            activeRobots.Add(new RobotListModel()
                            {
                                Id = int.Parse(robots_table.Rows[i]["Id"].ToString()),
                                Name = robots_table.Rows[i]["Name"].ToString(),
                                Description = robots_table.Rows[i]["Description"].ToString(),
                                NumberOfRuns = int.Parse(robots_table.Rows[i]["RunCount"].ToString())
                            });
                        }

                        if (model != null)
                        {
                            if (model.SelectedTags != null && model.SelectedTags.Count > 0)
                            {
                                var totalRunCountLast30DaysWithTagsQuery =
                                    reports.Single(p => p.Name == "TotalRunCountLast30DaysWithTags");

                                var totalSuccessProcessCountLast30DaysWithTagsQuery =
                                    reports.Single(p => p.Name == "TotalSuccessProcessCountLast30DaysWithTags");

                                var totalErrorCountLast30DaysWithTagsQuery =
                                    reports.Single(p => p.Name == "TotalErrorCountLast30DaysWithTags");


                                // Only the first cell of the first row is read. A DBNull cell
                                // turns into an empty string, which maps to zero later. These
                                // totals receive only the tag list, not the date window, so they
                                // ignore the dates chosen on the dashboard.
                                sumRuns = GenericQueryHelper.ExecDataset(
                                    totalRunCountLast30DaysWithTagsQuery.DbType,
                                    totalRunCountLast30DaysWithTagsQuery.Query,
                                    new object[]
                                    {
                                        "@SelectedTags", selectedTags
                                    },
                                    _tenantManager.GetTenantName()).Tables[0].Rows[0][0]?.ToString();

                                sumSuccessProcess = GenericQueryHelper.ExecDataset(
                                    totalSuccessProcessCountLast30DaysWithTagsQuery.DbType,
                                    totalSuccessProcessCountLast30DaysWithTagsQuery.Query,
                                    new object[]
                                    {
                                        "@SelectedTags", selectedTags
                                    },
                                    _tenantManager.GetTenantName()).Tables[0].Rows[0][0]?.ToString();

                                sumErrors = GenericQueryHelper.ExecDataset(
                                    totalErrorCountLast30DaysWithTagsQuery.DbType,
                                    totalErrorCountLast30DaysWithTagsQuery.Query,
                                    new object[]
                                    {
                                        "@SelectedTags", selectedTags
                                    },
                                    _tenantManager.GetTenantName()).Tables[0].Rows[0][0]?.ToString();
                            }
                            else
                            {
                                var totalRunCountLast30DaysQuery =
                                    reports.Single(p => p.Name == "TotalRunCountLast30Days");

                                var totalSuccessProcessCountLast30DaysQuery =
                                    reports.Single(p => p.Name == "TotalSuccessProcessCountLast30Days");

                                var totalErrorCountLast30DaysQuery =
                                    reports.Single(p => p.Name == "TotalErrorCountLast30Days");

                                // The untagged totals pass no parameters at all, so neither tags
                                // nor dates reach them.
                                sumRuns = GenericQueryHelper.ExecDataset(
                                    totalRunCountLast30DaysQuery.DbType,
                                    totalRunCountLast30DaysQuery.Query,
                                    new object[] { },
                                    _tenantManager.GetTenantName()).Tables[0].Rows[0][0]?.ToString();

                                sumSuccessProcess = GenericQueryHelper.ExecDataset(
                                    totalSuccessProcessCountLast30DaysQuery.DbType,
                                    totalSuccessProcessCountLast30DaysQuery.Query,
                                    new object[] { },
                                    _tenantManager.GetTenantName()).Tables[0].Rows[0][0]?.ToString();

                                sumErrors = GenericQueryHelper.ExecDataset(
                                    totalErrorCountLast30DaysQuery.DbType,
                                    totalErrorCountLast30DaysQuery.Query,
                                    new object[] { },
                                    _tenantManager.GetTenantName()).Tables[0].Rows[0][0]?.ToString();
                            }
                        }

                        // Starts empty so the loop below adds nothing if no savings query runs.
                        DataTable table = new DataTable();
                        if (model != null)
                        {
                            if (model.SelectedTags != null && model.SelectedTags.Count > 0)
                            {
                                var robotSavingLast12MonthsWithTagsQuery =
                                    reports.Single(p => p.Name == "RobotSavingLast12MonthsWithTags");

                                table = GenericQueryHelper.ExecDataset(
                                    robotSavingLast12MonthsWithTagsQuery.DbType,
                                    robotSavingLast12MonthsWithTagsQuery.Query,
                                    new object[]
                                    {
                                        "@SelectedTags", selectedTags
                                    },
                                    _tenantManager.GetTenantName()).Tables[0];
                            }
                            else
                            {
                                var robotSavingLast12MonthsQuery =
                                    reports.Single(p => p.Name == "RobotSavingLast12Months");
                                table = GenericQueryHelper.ExecDataset(
                                    robotSavingLast12MonthsQuery.DbType,
                                    robotSavingLast12MonthsQuery.Query,
                                    new object[] { },
                                    _tenantManager.GetTenantName()).Tables[0];
                            }
                        }

                        // Rows are labelled by position, not by a date from the data: row i gets
                        // the month i - 12 months from now, so row 0 is twelve months back and row
                        // 11 is the previous month. The report must return one row per month,
                        // oldest first, for the labels to line up. An empty SUM1 (DBNull) becomes
                        // 0.
                        for (int i = 0; i < table.Rows.Count; i++)
                        {
                            robotSavingModels.Add(new DashboardRobotSavingModel()
                            {
                                Saving = table.Rows[i]["SUM1"].ToString() != "" ? decimal.Parse(table.Rows[i]["SUM1"].ToString()) : 0,
                                Date = DateTime.Now.AddMonths(i - 12).ToString("MM.yyyy")
                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The error is logged and swallowed. Figures already gathered are kept,
                    // anything not reached keeps its empty or zero default, and Success is still
                    // set to true.
                    this._logManager.Error(
                        "Dashboard metrik verileri Query ile DB'den alınırken hata alındı!",
                        ex,
                        "dashboard,dashboard query, metric");
                }

                #endregion

                // TotalRobots counts all non-deleted robots matching the tags, active or not. The
                // status buckets match substrings of the Redis value: "Ready", "Running:" with its
                // colon, and "Paused", which is reported as CrashedRobots. An empty total becomes
                // zero, but any other text must parse as an int or the outer catch fails the call.
                // StartDate and EndDate echo the model's values, not the stretched window.
                result.Data = new DashboardModel()
                {
                    TotalRobots = robotsQuery.Count(),
                    ActiveRobots = robots.Count(),
                    ReadyRobots = robots.Where(p => p.Status != null && p.Status.Contains("Ready")).Count(),
                    BusyRobots = robots.Where(p => p.Status != null && p.Status.Contains("Running:")).Count(),
                    CrashedRobots =
                        robots.Where(p => p.Status != null && p.Status.Contains("Paused")).Count(),
                    TotalRunCount = !sumRuns.Equals("")
                        ? int.Parse(sumRuns)
                        : 0,
                    TotalSuccessProcessCount = !sumSuccessProcess.Equals("")
                        ? int.Parse(sumSuccessProcess)
                        : 0,
                    TotalErrorCount = !sumErrors.Equals("")
                        ? int.Parse(sumErrors)
                        : 0,
                    RobotListModel = activeRobots,
                    ScenarioListModel = scenarios,
                    RobotScenarioTransactionListModel = runCountsByHour,
                    ScenarioSolvedTaskListModel = scenarioSolvedTaskList,
                    RobotScenarioTransactionHourModel = last7DaysList,
                    DashboardRobotSavingModel = robotSavingModels,
                    StartDate = model?.StartDate,
                    EndDate = model?.EndDate,
                };

                // This line is reached even when the Redis or stored-query stage failed, because
                // their catches do not touch result.
                result.Success = true;

            }
            catch (Exception ex)
            {
                // Data is not assigned on this path, so callers must check Success before reading
                // it.
                result.Success = false;
                result.Message = ex.Message;
                this._logManager.Error("Dashboard metrikleri getirilirken bir hata alındı.",ex,"");
            }
            return result;
        }
    }
}
