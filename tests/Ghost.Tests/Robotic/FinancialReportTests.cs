/*
 * Runs the financial dashboard and the seeded report scripts through IReportService, each check
 * against hand-worked figures. Data seeds the shared robots, scenarios, tags, owner, runs and
 * error actions on its first call. Later calls return the same entities, so every test sees
 * identical rows. Checks cover computed totals, chart series and report rows. The last test builds
 * its own two-tag robot to show that no run or error is counted twice.
 */
using Autofac;
using Ghost.Core.Data;
using Ghost.Entity.Common;
using Ghost.Entity.Robotic;
using Ghost.Model.Common;
using Ghost.Model.Common.Report;
using Ghost.Model.Robotic.Robot;
using Ghost.Repository.Common;
using Ghost.Repository.Robotic;
using Ghost.Service.Membership;
using Ghost.Service.Robotic;
using Ghost.Tests.Service;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Xunit;

namespace Ghost.Tests.Robotic
{
    /// <summary>
    /// The seeded T-SQL scripts (IF/ELSE, variables, TRY/CATCH, styles) on the SQLite replacement, in the web app's culture (tr-TR),
    /// over a tenant of their own: FinBot (tag Finance) runs Invoices (120 s and 2.5 a minute per item, 10 a day, new RPA period),
    /// OpsBot (tag Ops) runs Payroll (60 s, 1 a minute, no daily goal): 30 and 15 items (the second run failed) three and two days
    /// ago, 20 items two days ago; two "boom" errors and one "other" of Invoices today.
    /// </summary>
    public class FinancialReportTests : IClassFixture<ServiceFixture>, IDisposable
    {
        private readonly ServiceFixture _fixture;
        /// <summary>
        /// Holds the culture in effect before the constructor switched it; Dispose puts it back.
        /// </summary>
        private readonly CultureInfo _culture = CultureInfo.CurrentCulture;
        /// <summary>
        /// Static, so it is read once for the type. All tests then use the same day for their
        /// offsets, even if they run across midnight.
        /// </summary>
        private static readonly DateTime Today = DateTime.Today;

        public FinancialReportTests(ServiceFixture fixture)
        {
            _fixture = fixture;
            // xUnit creates a new instance per test and disposes it afterwards. So every test in
            // the class runs under tr-TR, and the previous culture returns at its end.
            CultureInfo.CurrentCulture = new CultureInfo("tr-TR");
        }

        public void Dispose()
        {
            CultureInfo.CurrentCulture = _culture;
        }

        /// <summary>
        /// Seeds only once per fixture database: when FinBot already exists, the insert block is
        /// skipped and the stored entities are read back.
        /// </summary>
        private (Robot fin, Robot ops, Scenario invoices, Scenario payroll, Tag finance) Data(ILifetimeScope scope)
        {
            var robots = scope.Resolve<IRobotRepository>();
            if (!robots.Find(r => r.Name == "FinBot").Any())
            {
                var fin = RoboticData.AddRobot(scope, "FinBot");
                var ops = RoboticData.AddRobot(scope, "OpsBot");
                var invoices = new Scenario { Name = "Invoices", IsActive = true, ExpectedProcessTime = 120, ExpectedProcessCost = 2.5m, ExpectedDailyProcessCount = 10, IsNewRpaPeriod = true };
                var payroll = new Scenario { Name = "Payroll", IsActive = true, ExpectedProcessTime = 60, ExpectedProcessCost = 1 };
                (fin.Tags, ops.Tags) = (new List<Tag> { new Tag { Name = "Finance", IsActive = true } }, new List<Tag> { new Tag { Name = "Ops", IsActive = true } });
                fin.Scenarios.Add(invoices);
                ops.Scenarios.Add(payroll);
                invoices.Tags.Add(fin.Tags.Single());
                payroll.Tags.Add(ops.Tags.Single());
                // FinBot and Invoices get the same owner, while OpsBot and Payroll get none. The
                // user reports in the report-screen test rely on this.
                var owner = RoboticData.AddUser(scope, "finowner");
                fin.Owners.Add(owner);
                invoices.Owners.Add(owner);
                var runs = scope.Resolve<IRobotScenarioTransactionRepository>();
                // Each tuple holds robot, scenario, start, minutes to end, items and failed.
                // InsertedDate equals StartDate, and the end times give run durations of 10, 5 and
                // 30 minutes.
                foreach (var (robot, scenario, start, minutes, count, error) in new[] { (fin, invoices, Today.AddDays(-3).AddHours(9), 10, 30, false), (fin, invoices, Today.AddDays(-2).AddHours(10), 5, 15, true), (ops, payroll, Today.AddDays(-2).AddHours(11), 30, 20, false) })
                {
                    runs.Add(new RobotScenarioTransaction { Robot = robot, Scenario = scenario, StartDate = start, InsertedDate = start, EndDate = start.AddMinutes(minutes), SuccessProcessCount = count, IsError = error });
                }
                // Committed before the actions, so the new robot and scenario carry their database
                // ids when CreateRobotAction receives them.
                scope.Resolve<IUnitOfWork>().Commit();
                foreach (var text in new[] { "boom", "boom", "other" })
                {
                    // Three error actions, two of them with the same description, which the error
                    // report groups as "boom" 2 and "other" 1.
                    Assert.True(scope.Resolve<IRobotService>().CreateRobotAction(new RobotActionCreateModel { RobotId = fin.Id, ScenarioId = invoices.Id, Type = "Error", Title = "Error", Description = text }).Success);
                }
            }
            // Reads the pair back in creation order: FinBot was added first, so it comes first.
            // Each robot has exactly one scenario and one tag.
            var robotList = robots.Find(r => r.Name == "FinBot" || r.Name == "OpsBot").OrderBy(r => r.Id).ToList();
            return (robotList[0], robotList[1], robotList[0].Scenarios.Single(), robotList[1].Scenarios.Single(), robotList[0].Tags.Single());
        }

        /// <summary>
        /// Returns the Monday of the day's week as dd.MM.yyyy. (DayOfWeek + 6) % 7 counts the days
        /// since Monday, e.g. Sunday (0) goes 6 days back, Wednesday (3) goes 2 back and Monday
        /// goes 0.
        /// </summary>
        private static string Monday(DateTime day) => day.AddDays(-(((int)day.DayOfWeek + 6) % 7)).ToString("dd.MM.yyyy");

        [Fact]
        public void FinancialDashboard_WithAllTagsAndWithOneTag_AndARangeWithoutRuns()
        {
            using (var scope = _fixture.BeginScope())
            {
                var finance = Data(scope).finance;
                var reports = scope.Resolve<IReportService>();

                // Tag id 0 selects every tag. The eight-day range from a week ago to today covers
                // all three runs.
                var all = reports.GetFinancialReportData(new FinancialReportModel { SelectedTags = new List<int> { 0 }, StartDate = Today.AddDays(-7), EndDate = Today });
                var data = all.Data;
                Assert.True(all.Success, all.Message);
                // 2.5 × 45 × 2 min + 1 × 20 × 1 min; (120 × 45 + 60 × 20) s in hours; 45 run minutes / 60 as integers; over 8 days the
                // goal is the average of 45 / (10 × 8) and 20 / 8, in percent; 6600 s / 32400 as integers; one of the two scenarios is new.
                Assert.Equal((245m, 1.83m, 0m, 2m, 2m, 153.125m, 65m, 2m), (data.TotalMoneySave, Math.Round(data.TotalTimeSaved, 2), data.Producitivity, data.ScenerioCount, data.RobotCount, data.GoalOfYear, data.SuccessProcessCount, data.TagCount));
                Assert.Equal((0m, 0m, 50m, 50m), (data.EffortDayGain, data.EffortHumanGain, data.EffortHumanGainNew, data.EffortHumanGainPresent));
                // One label per week that has runs. Distinct leaves a single label when the runs
                // three and two days ago fall in the same week.
                Assert.Equal(new[] { Monday(Today.AddDays(-2)), Monday(Today.AddDays(-3)) }.Distinct(), data.ReportHoursSavedGraphics.labels);
                // Invoices: 120 s × (30 + 15) items = 5400 s = 1.5 h, the failed run included.
                // Payroll: 60 s × 20 = 1200 s ≈ 0.33 h.
                Assert.Equal(new[] { ("Invoices", 1.5m), ("Payroll", 0.33m) }, data.ReportHoursSavedGraphics.datasets.Select(d => (d.label, d.data.Sum())));
                // Money per scenario is 2.5 × 45 × 2 min = 225 and 1 × 20 × 1 min = 20, in a
                // single dataset labelled by scenario.
                Assert.Equal(new[] { ("Invoices", 225m), ("Payroll", 20m) }, data.ReportMoneySavedGraphics.labels.Zip(data.ReportMoneySavedGraphics.datasets.Single().data, (l, d) => (l, d)));
                // The same hours grouped by tag. Each robot carries one tag, so the figures equal
                // the per-scenario ones.
                Assert.Equal(new[] { ("Finance", 1.5m), ("Ops", 0.33m) }, data.TagReportHoursSavedGraphics.datasets.Select(d => (d.label, Math.Round(d.data.Sum(), 2))));
                Assert.Equal(new[] { ("Finance", 225m), ("Ops", 20m) }, data.TagReportMoneySavedGraphics.labels.Zip(data.TagReportMoneySavedGraphics.datasets.Single().data, (l, d) => (l, d)));

                // Finance alone covers only Invoices, so the goal is 45 / (10 × 8) = 56.25 %. Its
                // one scenario is new, so the new share is 100 %.
                var one = reports.GetFinancialReportData(new FinancialReportModel { SelectedTags = new List<int> { finance.Id }, StartDate = Today.AddDays(-7), EndDate = Today }).Data;
                Assert.Equal((225m, 1.5m, 1m, 1m, 56.25m, 45m, 1m, 100m), (one.TotalMoneySave, one.TotalTimeSaved, one.ScenerioCount, one.RobotCount, one.GoalOfYear, one.SuccessProcessCount, one.TagCount, one.EffortHumanGainNew));
                Assert.Equal(new[] { "Invoices" }, one.ReportMoneySavedGraphics.labels);

                // A range from 30 to 20 days ago has no runs. The call must still succeed, with
                // zero figures and no chart labels.
                var none = reports.GetFinancialReportData(new FinancialReportModel { SelectedTags = new List<int> { 0 }, StartDate = Today.AddDays(-30), EndDate = Today.AddDays(-20) });
                Assert.True(none.Success, none.Message);
                Assert.Equal((0m, 0m, 0m, 0m, 0m, 0m), (none.Data.TotalMoneySave, none.Data.TotalTimeSaved, none.Data.GoalOfYear, none.Data.RobotCount, none.Data.EffortHumanGainNew, none.Data.EffortDayGain));
                Assert.Empty(none.Data.ReportHoursSavedGraphics.labels);
            }
        }

        [Fact]
        public void FinancialReportByType_ListsHoursAndMoneyPerScenarioAndTag()
        {
            using (var scope = _fixture.BeginScope())
            {
                Data(scope);
                var reports = scope.Resolve<IReportService>();
                // Reads one named report type over the week. An empty tag list is passed here, and
                // it still yields both scenarios.
                DataTable Table(string type) => reports.GetFinancialReportDataByReportType(new FinancialReportModel { ReportType = type, SelectedTags = new List<int>(), StartDate = Today.AddDays(-7), EndDate = Today }).Data;

                // Hours rows are grouped by scenario and tag and summed, so the check holds
                // however the rows are split. The totals are 1.5 h and 0.33 h, as on the
                // dashboard.
                var hours = Table("HourPerProcessAll").Rows.Cast<DataRow>().GroupBy(r => ((string)r["Senaryo Adı"], (string)r["Etiket"])).Select(g => (g.Key, g.Sum(r => Convert.ToDecimal(r["Süre Tasarrufu (sa)"]))));
                Assert.Equal(new[] { (("Invoices", "Finance"), 1.5m), (("Payroll", "Ops"), 0.33m) }, hours.OrderBy(h => h.Key));
                var money = Table("MoneyPerProcessAll").Rows.Cast<DataRow>().Select(r => ((string)r["Senaryo Adı"], Convert.ToDecimal(r["Finansal Tasarruf (₺)"]), (string)r["Etiket"]));
                Assert.Equal(new[] { ("Invoices", 225m, "Finance"), ("Payroll", 20m, "Ops") }, money.OrderBy(m => m.Item1));
                // Tag rows carry a week label in the Monday dd.MM.yyyy form. Payroll's run two
                // days ago must appear under Ops with that week's Monday.
                var tags = Table("TagHourPerProcess").Rows.Cast<DataRow>().Select(r => ((string)r["TagName"], (string)r["ProcessDate"])).ToList();
                Assert.Contains(("Ops", Monday(Today.AddDays(-2))), tags);
                Assert.Equal(new[] { "Finance", "Ops" }, tags.Select(t => t.Item1).Distinct().OrderBy(t => t));
            }
        }

        [Fact]
        public void ReportScreen_ScriptsWithIfElse_GiveEveryRowForId0_AndTheOnesOfTheId()
        {
            using (var scope = _fixture.BeginScope())
            {
                var (fin, ops, invoices, payroll, _) = Data(scope);
                var reports = scope.Resolve<IReportService>();
                // Both tags are selected, and the range runs to tomorrow, so the errors logged
                // today fall inside it.
                var model = new ReportIndexModel { SelectedTags = new List<int> { fin.Tags.Single().Id, ops.Tags.Single().Id }, StartDate = Today.AddDays(-7), EndDate = Today.AddDays(1) };
                // Sets the report, robot and scenario ids on the shared model before each call, so
                // each call overrides the previous values; 0 leaves robot or scenario unfiltered.
                // A failed report fails the test with the report's name and message.
                List<DataRow> Rows(string name, int robotId, int scenarioId)
                {
                    (model.ReportId, model.RobotId, model.ScenarioId) = (scope.Resolve<IReportRepository>().First(r => r.Name == name).Id, robotId, scenarioId);
                    var result = reports.CreateReport(model);
                    Assert.True(result.Success, name + ": " + result.Message);
                    return result.Data.Rows.Cast<DataRow>().ToList();
                }

                // Unfiltered, the daily scenario chart has one row per run, with durations of 10,
                // 5 and 30 minutes. Rows are sorted as text, so "10" comes before "5".
                Assert.Equal(new[] { ("Invoices", "10"), ("Invoices", "5"), ("Payroll", "30") }, Rows("Bir Senaryonun Günlük Grafiği", 0, 0).Select(r => ((string)r["Senaryo Adı"], r["Toplam Çalışma Süresi(dk)"].ToString())).OrderBy(r => r));
                // The Invoices filter keeps its two runs.
                Assert.Equal(2, Rows("Bir Senaryonun Günlük Grafiği", 0, invoices.Id).Count);
                Assert.Equal(3, Rows("Bir Robotun Günlük Grafiği", 0, 0).Count);
                // The OpsBot filter keeps its single 30-minute run.
                Assert.Equal(("OpsBot", "30"), Rows("Bir Robotun Günlük Grafiği", ops.Id, 0).Select(r => ((string)r["Robot Adı"], r["Toplam Çalışma Süresi(dk)"].ToString())).Single());
                // Of the three errors today, two say "boom": 66 % of the day's errors, as integers.
                Assert.Equal(new[] { ("boom", "2", "66"), ("other", "1", "33") }, Rows("Bir Senaryonun Hata Raporu", 0, invoices.Id).Select(r => ((string)r["Hata Detayı"], r["İlgili Hata Sayısı"].ToString(), r["Hata Oranı(%)"].ToString())).OrderBy(r => r));
                // Without a scenario id, the two descriptions still give two rows.
                Assert.Equal(2, Rows("Bir Senaryonun Hata Raporu", 0, 0).Count);
                // Payroll has no errors.
                Assert.Empty(Rows("Bir Senaryonun Hata Raporu", 0, payroll.Id));
                // Only FinBot has an owner, so the robot user report has one row, and under OpsBot
                // it has none.
                Assert.Equal("FinBot (Aktif)", Rows("Robot Kullanıcı Raporu", 0, 0).Single()["RobotAdı"]);
                Assert.Empty(Rows("Robot Kullanıcı Raporu", ops.Id, 0));
                // The owner appears in the scenario user report under the name given to AddUser.
                Assert.Equal("finowner", Rows("Senaryo Kullanıcı Raporu", 0, invoices.Id).Single()["SicilNo"]);
                Assert.Single(Rows("Senaryo Kullanıcı Raporu", 0, 0));
                // Unfiltered, both robots are listed; the Payroll filter leaves only OpsBot.
                Assert.Equal(new[] { "FinBot", "OpsBot" }, Rows("Bir Senaryoya Ait Robotlar", 0, 0).Select(r => (string)r["RobotAdi"]).OrderBy(r => r));
                Assert.Equal("OpsBot", Rows("Bir Senaryoya Ait Robotlar", 0, payroll.Id).Single()["RobotAdi"]);
                // Each robot has one scenario, so there are two rows unfiltered. FinBot's row is
                // Invoices with its status suffix.
                Assert.Equal(2, Rows("Bir Robota Ait Senaryolar", 0, 0).Count);
                Assert.Equal("Invoices (Aktif)", Rows("Bir Robota Ait Senaryolar", fin.Id, 0).Single()["SenaryoAdi"]);
            }
        }

        /// <summary>
        /// DuoBot carries two tags, both selected, and runs Ledger (3240 s, 1 a minute) once sixty days ago: 10 items in 90 minutes,
        /// with two "boom" errors and one "other" that day. Each run and error counts once, and once for each of its tags.
        /// </summary>
        [Fact]
        public void Reports_CountTheRunsOfARobotWithTwoSelectedTagsOnce()
        {
            using (var scope = _fixture.BeginScope())
            {
                var duo = RoboticData.AddRobot(scope, "DuoBot");
                // 3240 s per item at a cost of 1 a minute is 54 minutes per item.
                var ledger = new Scenario { Name = "Ledger", IsActive = true, ExpectedProcessTime = 3240, ExpectedProcessCost = 1 };
                (duo.Tags, duo.Scenarios) = (new List<Tag> { new Tag { Name = "North", IsActive = true }, new Tag { Name = "South", IsActive = true } }, new List<Scenario> { ledger });
                duo.Owners.Add(RoboticData.AddUser(scope, "duoowner"));
                // Sixty days back at 9:00, far from the FinBot and OpsBot runs within the last
                // week.
                var day = Today.AddDays(-60).AddHours(9);
                scope.Resolve<IRobotScenarioTransactionRepository>().Add(new RobotScenarioTransaction { Robot = duo, Scenario = ledger, StartDate = day, InsertedDate = day, EndDate = day.AddMinutes(90), SuccessProcessCount = 10 });
                scope.Resolve<IUnitOfWork>().Commit();
                foreach (var text in new[] { "boom", "boom", "other" })
                {
                    // Added through the repository with InsertedDate set to the run's day, so the
                    // errors fall on the same day as the run.
                    scope.Resolve<IRobotActionRepository>().Add(new RobotAction { Robot = duo, ScenarioId = ledger.Id, Type = "Error", Title = "Error", Description = text, InsertedDate = day, IsActive = true });
                }
                scope.Resolve<IUnitOfWork>().Commit();
                var reports = scope.Resolve<IReportService>();
                var tags = duo.Tags.Select(t => t.Id).ToList();

                // 1 × 10 × 54 min; 32400 s in hours; 90 run minutes / 60; 10 items over 2 days in percent; 32400 s / 32400; Ledger is not new.
                var data = reports.GetFinancialReportData(new FinancialReportModel { SelectedTags = tags, StartDate = day.Date.AddDays(-1), EndDate = day.Date }).Data;
                Assert.Equal((540m, 9m, 1m, 10m, 500m, 1m, 100m), (data.TotalMoneySave, data.TotalTimeSaved, data.Producitivity, data.SuccessProcessCount, data.GoalOfYear, data.EffortDayGain, data.EffortHumanGainPresent));

                // Both tags, the one robot and its scenario are selected, from the run's day to
                // the next day.
                var model = new ReportIndexModel { SelectedTags = tags, StartDate = day.Date, EndDate = day.Date.AddDays(1), RobotId = duo.Id, ScenarioId = ledger.Id };
                List<DataRow> Rows(string name)
                {
                    model.ReportId = scope.Resolve<IReportRepository>().First(r => r.Name == name).Id;
                    return reports.CreateReport(model).Data.Rows.Cast<DataRow>().ToList();
                }
                // Each error group appears once per tag, each with 2/3 → 66 and 1/3 → 33 as
                // integer percentages. The counts stay 2 and 1 rather than doubling.
                Assert.Equal(new[] { ("North", "boom", "2", "66"), ("North", "other", "1", "33"), ("South", "boom", "2", "66"), ("South", "other", "1", "33") },
                    Rows("Bir Senaryonun Hata Raporu").Select(r => ((string)r["Etiket Adı"], (string)r["Hata Detayı"], r["İlgili Hata Sayısı"].ToString(), r["Hata Oranı(%)"].ToString())).OrderBy(r => r));
                // The owner appears once, although the robot has two selected tags.
                Assert.Equal("duoowner", Rows("Robot Kullanıcı Raporu").Single()["SICIL"]);
            }
        }
    }
}
