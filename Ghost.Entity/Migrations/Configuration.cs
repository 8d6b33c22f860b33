/*
 * Seeds the database behind GhostContext through Entity Framework 6 migrations, with schema
 * changes applied as automatic migrations. Seed defines four local functions that capture the
 * context and then calls them under guards. Configuration rows are checked one name at a time,
 * while roles, reports and notification categories are added only when their table holds no rows
 * at all. Every Add only stages an entity, and nothing reaches the database until the single
 * SaveChanges at the end. Each report row stores a T-SQL batch in Query, the parameter names it
 * expects in RequiredProperties, and a Path value.
 */
using Ghost.Core.Enums;
using Ghost.Entity.Common;
using Ghost.Entity.Infrastructure;
using Ghost.Entity.Membership;
using Ghost.Entity.Messaging;
using System;
using System.Data.Entity.Migrations;
using System.Linq;

namespace Ghost.Entity.Migrations
{
    /// <summary>
    /// Holds the migration settings for GhostContext. Inside this class the bare name Configuration
    /// means this migrations class itself, so the seeded configuration entity below has to be
    /// written with its full namespace.
    /// </summary>
    internal sealed class Configuration : DbMigrationsConfiguration<Ghost.Entity.GhostContext>
    {
        public Configuration()
        {
            // With automatic migrations on, EF compares the model to the database and applies the
            // difference without an explicit migration class. A change that would drop data still
            // fails, because AutomaticMigrationDataLossAllowed keeps its default of false here.
            AutomaticMigrationsEnabled = true;
        }

        /// <summary>
        /// EF calls this after migrations bring the database to the latest version, and it does so
        /// on every such update, not only the first. Each block must therefore cope with rows that
        /// already exist. The guards work at different levels: a configuration is skipped by name,
        /// but the role, report and category blocks skip everything once their table holds even one
        /// row. The local functions only stage entities, and the final SaveChanges writes them all
        /// together.
        /// </summary>
        protected override void Seed(Ghost.Entity.GhostContext context)
        {
            #region Methods
            // Adds one active configuration row unless a row with that name already exists. The
            // audit fields record it as inserted by user id 0 with the fixed label 'EF Seed', the
            // same as AddRole. Reports and notification categories use user id 1 instead.
            void AddConfiguration(string name, string label, string value)
            {
                // Any is sent to the database as an EXISTS query, so it only sees rows that have
                // been saved. Two calls with the same name before SaveChanges would both pass this
                // test. String Equals becomes SQL equality, so whether 'pagesize' matches
                // 'PageSize' depends on the column's collation.
                if (!context.Configurations.Any(p => p.Name.Equals(name)))
                {
                    // The fully qualified type is required here. The bare name Configuration would
                    // bind to the enclosing migrations class, which has no Name, Label or Value.
                    context.Configurations.Add(new Ghost.Entity.Infrastructure.Configuration()
                    {
                        Name = name,
                        Label = label,
                        Value = value,
                        InsertedDate = DateTime.Now,
                        InsertedUserId = 0,
                        InsertedUser = "EF Seed",
                        IsActive = true
                    });
                }
            }

            // Adds a role without checking for duplicates itself. It relies on the empty-table
            // guard in the role block, so it must not be called where Roles may already hold the
            // same name.
            void AddRole(string name)
            {
                context.Roles.Add(new Role()
                {
                    Name = name,
                    InsertedDate = DateTime.Now,
                    InsertedUserId = 0,
                    InsertedUser = "EF Seed",
                    IsActive = true
                });
            }

            // Adds five fixed notification categories in one call. Like AddRole, it does no
            // per-row check, so the caller's empty-table guard is what stops a second Seed run
            // from inserting them again. All five use the same audit values, with inserted and
            // updated user id 1 and timestamps taken from DateTime.Now as each property is set.
            void AddNotificationCategory()
            {
                // DateTime.Now stores local time, not UTC, so these dates follow the clock of the
                // machine that runs the migration.
                context.NotificationCategories.Add(new NotificationCategory()
                {
                    Name = "Robotlar",
                    Desription = "Robotlar ile alakalı bildirim kategorisidir.",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                });
                context.NotificationCategories.Add(new NotificationCategory()
                {
                    Name = "Etiketler",
                    Desription = "Etiketler ile alakalı bildirim kategorisidir.",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                });
                context.NotificationCategories.Add(new NotificationCategory()
                {
                    Name = "Senaryolar",
                    Desription = "Senaryolar ile alakalı bildirim kategorisidir.",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                });
                context.NotificationCategories.Add(new NotificationCategory()
                {
                    Name = "Tanımlar",
                    Desription = "Tanımlar ile alakalı bildirim kategorisidir.",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                });
                context.NotificationCategories.Add(new NotificationCategory()
                {
                    Name = "Robot Uyandı - Kapandı",
                    Desription = "Robot Uyandı - Kapandı bildirimleri ile alakalı bildirim kategorisidir.",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                });
            }

            // Stages every report definition. Each Report pairs a T-SQL batch with the parameter
            // names in RequiredProperties and a Path value, and all of them use DbType
            // GhostOrganization and the same audit fields. Names such as @StartDate, @EndDate,
            // @SelectedTags, @RobotId and @ScenarioId are not declared in the text unless noted
            // below, so they must be bound when the batch runs. SET DATEFORMAT dmy, at the head of
            // many batches, makes SQL Server read date strings day first. The NOLOCK hints read
            // rows that are not yet committed.
            void AddReports()
            {
                // Returns one row per robot and scenario for robots that carry a selected tag.
                // @SelectedTags is compared as text with LIKE against each tag id between commas,
                // so 12 does not select tags 1 and 2. Run and
                // error counts come from transactions inserted between @StartDate and @EndDate,
                // but a robot is kept only when its LastRunTime also falls in that range. Success
                // rate example: 20 runs with 3 errors give 100 × 17 / 20 = 85.00. A robot with no
                // runs in range reaches the rate with NULL counts, so its rate is NULL; the ISNULL
                // only replaces the divisor. Run time sums the seconds of runs whose EndDate falls
                // on the same day as InsertedDate or later than it. Any other run, including one
                // with NULL EndDate, adds 0. The *1.0 keeps the division decimal, so 135 seconds
                // give 2.25 minutes instead of 2.
                context.Reports.Add(new Report()
                {
                    Name = "Robotlar Genel Özet",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "SelectedTags,StartDate,EndDate",
                    Query = @"SET DATEFORMAT dmy 
SELECT R.Id as [Robot Id], R.[Name] as [Robot Adı],R.Description as [Robot Açıklama], R.LastRunTime as [Son Çalışma Zamanı],
S.[Name] as [Senaryo Adı],NumberOfRun as [Robot Çalışma Sayısı],NumberOfError as [Hata Sayısı],
CAST(100*(CONVERT(Decimal, NumberOfRun-NumberOfError)/ISNULL(CONVERT(decimal, NumberOfRun),1)) AS decimal(10,2)) as [Başarı Oranı(%)] ,
RobotDurum as [Robot Durumu], totalRunTime as [Toplam Çalışma Süresi(dk)] FROM
(
        SELECT R.Id, R.Name, R.Description,R.LastRunTime,(CASE R.IsActive WHEN 1 THEN 'Aktif' ELSE 'Pasif' END) AS RobotDurum FROM Robots R (NOLOCK)
         WHERE EXISTS (SELECT 1 FROM TagRobots as TR 
		 INNER JOIN Tags T (NOLOCK) ON T.Id  = TR.Tag_Id WHERE TR.Robot_Id=R.Id AND ',' + @SelectedTags + ',' like '%,' + Convert(varchar(10), TR.Tag_Id) + ',%')
  ) AS R
LEFT JOIN
(
        SELECT R.Id ID, R.[Name],RST.Scenario_Id,
        COUNT(RST.Robot_Id) AS NumberOfRun,
        SUM(CASE RST.IsError WHEN 1 THEN  1 ELSE 0 END) AS NumberOfError,
		Cast((SUM(CASE WHEN ((cast(RST.EndDate AS DATE) = cast(RST.InsertedDate AS DATE)) OR (RST.InsertedDate < RST.EndDate)) THEN DATEDIFF(S,RST.InsertedDate,RST.ENDDATE)
 ELSE 0 END)*1.0/60) AS decimal(10,2)) AS totalRunTime
        from RobotScenarioTransactions RST (nolock)
        INNER JOIN Robots R (NOLOCK) ON R.Id = RST.Robot_Id AND RST.InsertedDate Between @StartDate AND @EndDate 
		WHERE EXISTS (SELECT 1 FROM TagRobots as TR
        INNER JOIN Tags T (NOLOCK) ON T.Id  = TR.Tag_Id WHERE TR.Robot_Id=R.Id AND ',' + @SelectedTags + ',' like '%,' + Convert(varchar(10), TR.Tag_Id) + ',%')
        GROUP BY R.[Name], RST.Scenario_Id , R.Id
) AS RESULTS ON RESULTS.ID = R.Id
LEFT JOIN Scenarios S (NOLOCK) ON S.Id = RESULTS.Scenario_Id
  where
R.LastRunTime Between @StartDate AND @EndDate",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.Api

                });
                // Returns one row per scenario and robot, limited to robots with a selected tag.
                // The inner query groups transactions inserted in range by Scenario_Id, robot
                // name, robot id and IsActive. TaskAdedi sums SuccessProcessCount, and
                // MAX(InsertedDate) gives the last run. A correlated subquery reads the scenario's
                // IsActive, shown as 'Aktif' for 1 and 'Pasif' otherwise, NULL included. The inner
                // join to Scenarios drops groups whose scenario has no row. Every group has at
                // least one run, so the rate's divisor is never NULL: 40 runs with 10 errors give
                // 75.00.
                context.Reports.Add(new Report()
                {
                    Name = "Senaryoların Toplam Çalışma Süresi",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "SelectedTags,StartDate,EndDate",
                    Query = @"SET DATEFORMAT dmy 
SELECT 
S.Id as [Senaryo Id] ,S.[Name] as [Senaryo Adı], LastRunDate as [Son Çalışma Zamanı],totalRunMin as [Toplam Çalışma Süresi(dk)] 
,NumberOfRun as [Robot Çalışma Sayısı],NumberOfError as [Hata Sayısı],
CAst(100*(CONVERT(Decimal, NumberOfRun-NumberOfError)/ISNULL(CONVERT(decimal, NumberOfRun),1)) as decimal(10,2)) as [Başarı Oranı(%)] , 
(CASE SenaryoDurumu WHEN 1 THEN 'Aktif' ELSE 'Pasif' END) AS [Senaryo Durumu],RESULTS.[TaskAdedi],RESULTS.[RobotAdı], RESULTS.[RobotId]
FROM 
Scenarios S (NOLOCK)
INNER JOIN
(
        SELECT RST.Scenario_Id,
        COUNT(RST.Scenario_Id) AS NumberOfRun,   
        SUM(RST.SuccessProcessCount) AS [TaskAdedi], 
        SUM(CASE RST.IsError WHEN 1 THEN  1 ELSE 0 END) AS NumberOfError, 
		CAST((SUM(CASE WHEN ((cast(RST.EndDate AS DATE) = cast(RST.InsertedDate AS DATE)) OR (RST.InsertedDate < RST.EndDate)) THEN DATEDIFF(S,RST.InsertedDate,RST.ENDDATE)
 ELSE 0 END)*1.0/60) AS decimal(10,2)) AS totalRunMin, 
        MAX(RST.InsertedDate) LastRunDate , 
        (Select IsActive from Scenarios as s where s.Id=RST.Scenario_Id ) AS SenaryoDurumu, R.Name as [RobotAdı], R.Id as [RobotId]
        from RobotScenarioTransactions RST (nolock)
        INNER JOIN Robots R (NOLOCK) ON R.Id = RST.Robot_Id  AND RST.InsertedDate Between @StartDate AND @EndDate 
        WHERE EXISTS (SELECT 1 FROM TagRobots as TR 
        INNER JOIN Tags T (NOLOCK) ON T.Id  = TR.Tag_Id WHERE TR.Robot_Id=R.Id AND ',' + @SelectedTags + ',' like '%,' + Convert(varchar(10), TR.Tag_Id) + ',%')
        GROUP BY  RST.Scenario_Id,R.IsActive, R.Name, R.Id
) AS RESULTS
ON S.Id = RESULTS.Scenario_Id",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.Api

                });
                // Daily totals per scenario over transactions inserted in range, with no tag
                // filter. @ScenarioId 0 takes the first branch, which covers every scenario. Any
                // other value takes the second branch, which differs only by S.Id = @ScenarioId in
                // the join, so any change to columns or rules must be made in both. Each row is
                // one scenario on one calendar day of InsertedDate: a scenario run on two days
                // gives two rows. Run minutes use the same-day-or-later rule of the first report,
                // and Task Adedi sums SuccessProcessCount.
                context.Reports.Add(new Report()
                {
                    Name = "Bir Senaryonun Günlük Grafiği",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "ScenarioId,StartDate,EndDate",
                    Query = @"SET DATEFORMAT dmy 
IF(@ScenarioId = 0) 
	SELECT RST.Scenario_Id [Senaryo Id], S.Name [Senaryo Adı], cast(RST.InsertedDate as date) [Çalışma günü], 
	CAST((SUM(CASE WHEN ((cast(RST.EndDate AS DATE) = cast(RST.InsertedDate AS DATE)) OR (RST.InsertedDate < RST.EndDate)) THEN DATEDIFF(S,RST.InsertedDate,RST.ENDDATE) 
 ELSE 0 END)*1.0/60) AS decimal(10,2)) AS [Toplam Çalışma Süresi(dk)],
	Count(RST.Robot_Id) AS [Robot Çalışma Sayısı],
	SUM(CASE RST.IsError WHEN 1 THEN 1 ELSE 0 END) AS [Hata Sayısı], 
	(Select (CASE IsActive WHEN 1 THEN 'Aktif' 
			ELSE 'Pasif' END) from Scenarios as s where s.Id=RST.Scenario_Id )
	AS [Senaryo Durumu], SUM(RST.SuccessProcessCount) [Task Adedi] 
	FROM RobotScenarioTransactions AS RST WITH(NOLOCK) INNER JOIN Scenarios AS S
	WITH(NOLOCK) ON S.Id = RST.Scenario_Id AND RST.InsertedDate BETWEEN @StartDate AND @EndDate
	GROUP BY RST.Scenario_Id, cast(RST.InsertedDate as date), S.Name
ELSE 
	SELECT RST.Scenario_Id [Senaryo Id], S.Name [Senaryo Adı], cast(RST.InsertedDate as date) [Çalışma günü],
	CAST((SUM(CASE WHEN ((cast(RST.EndDate AS DATE) = cast(RST.InsertedDate AS DATE)) OR (RST.InsertedDate < RST.EndDate)) THEN DATEDIFF(S,RST.InsertedDate,RST.ENDDATE) ELSE 0 END)*1.0/60) AS decimal(10,2)) AS [Toplam Çalışma Süresi(dk)],
	Count(RST.Robot_Id) AS [Robot Çalışma Sayısı],
	SUM(CASE RST.IsError WHEN 1 THEN 1 ELSE 0 END) AS [Hata Sayısı], 
	(Select (CASE IsActive WHEN 1 THEN 'Aktif'
			ELSE 'Pasif' END) from Scenarios as s where s.Id=RST.Scenario_Id )
	As [Senaryo Durumu], SUM(RST.SuccessProcessCount) [Task Adedi] 
	FROM RobotScenarioTransactions AS RST WITH(NOLOCK) INNER JOIN Scenarios AS S
	WITH(NOLOCK) ON S.Id = RST.Scenario_Id AND RST.InsertedDate BETWEEN @StartDate AND @EndDate AND S.Id = @ScenarioId
	GROUP BY RST.Scenario_Id, cast(RST.InsertedDate as date), S.Name",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.Api

                });
                // Daily rows per robot, split by tag, scenario and Message text. @RobotId 0 covers
                // every robot; any other value limits the Robots join to that id, and the branches
                // are otherwise identical. The inner join to TagRobots drops robots without tags
                // and repeats each run once per tag, so a robot with two tags shows its runs in
                // two rows. Here run time counts only runs whose EndDate falls on the InsertedDate
                // day. A run inserted at 23:50 that ends at 00:10 adds 0, as does a NULL EndDate.
                context.Reports.Add(new Report()
                {
                    Name = "Bir Robotun Günlük Grafiği",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "RobotId,StartDate,EndDate",
                    Query = @"SET DATEFORMAT dmy 
IF (@RobotId = 0) 
SELECT T.Name as [Etiket Adı] , R.Id as [Robot Id] , R.Description as [Robot Açıklaması] ,R.[Name] as [Robot Adı],R.Machine as [Terminal Adı] , S.Name AS [Senaryo Adı], cast(RST.InsertedDate as date) [Çalışma Günü],
CAST((SUM(CASE WHEN cast(RST.EndDate AS DATE) = cast(RST.InsertedDate AS DATE) THEN DATEDIFF(S,RST.InsertedDate,RST.ENDDATE) ELSE 0 END)*1.0/60) as decimal(10,2)) AS [Toplam Çalışma Süresi(dk)],
Count(RST.Robot_Id) AS [Robot Çalışma Sayısı], SUM(CASE RST.IsError WHEN 1 THEN 1 ELSE 0 END) AS [Hata Sayısı],
CASE r.IsActive
WHEN 1 THEN 'Aktif'
ELSE 'Pasif'
END AS [Robot Durumu], RST.Message AS [Mesaj]
from RobotScenarioTransactions RST (nolock)
INNER JOIN Robots R (NOLOCK) ON R.Id = RST.Robot_Id AND R.Id = RST.Robot_Id and RST.InsertedDate Between @StartDate AND @EndDate
INNER JOIN TagRobots as TR ON TR.Robot_Id=R.Id
LEFT JOIN Tags T WITH(NOLOCK) ON TR.Tag_Id = T.Id
LEFT JOIN Scenarios S WITH(NOLOCK) ON RST.Scenario_Id = S.Id
GROUP BY S.Name, RST.Message, R.[Name], cast(RST.InsertedDate as date), t.Name ,r.Id , r.Description, r.Machine,r.IsActive
ELSE 
SELECT T.Name as [Etiket Adı], R.Id as [Robot Id], R.Description as [Robot Açıklaması], R.[Name] as [Robot Adı],R.Machine as [Terminal Adı] , S.Name AS [Senaryo Adı], cast(RST.InsertedDate as date) [Çalışma Günü],
CAST((SUM(CASE WHEN cast(RST.EndDate AS DATE) = cast(RST.InsertedDate AS DATE) THEN DATEDIFF(S,RST.InsertedDate,RST.ENDDATE) ELSE 0 END)*1.0/60) as decimal(10,2)) AS [Toplam Çalışma Süresi(dk)],
Count(RST.Robot_Id) AS [Robot Çalışma Sayısı], SUM(CASE RST.IsError WHEN 1 THEN 1 ELSE 0 END) AS [Hata Sayısı],
CASE r.IsActive
WHEN 1 THEN 'Aktif'
ELSE 'Pasif'
END AS [Robot Durumu], RST.Message AS [Mesaj]
from RobotScenarioTransactions RST (nolock)
INNER JOIN Robots R (NOLOCK) ON R.Id = @RobotId AND R.Id = RST.Robot_Id and RST.InsertedDate Between @StartDate AND @EndDate
INNER JOIN TagRobots as TR ON TR.Robot_Id=R.Id
LEFT JOIN Tags T WITH(NOLOCK) ON TR.Tag_Id = T.Id
LEFT JOIN Scenarios S WITH(NOLOCK) ON RST.Scenario_Id = S.Id
GROUP BY S.Name, RST.Message, R.[Name], cast(RST.InsertedDate as date), t.Name ,r.Id , r.Description, r.Machine,r.IsActive",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.Api

                });
                // Finds the five scenarios with the most transactions inserted in range. The first
                // statement counts per Scenario_Id into #TEMP. The second joins those counts to
                // Scenarios for names and sorts them by count, highest first. Scenario ids with no
                // Scenarios row drop out at the join, so fewer than five rows can come back. When
                // counts tie at the cut, the query does not fix which scenario makes the top five.
                context.Reports.Add(new Report()
                {
                    Name = "ScenarioRunCountDashboard",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "-",
                    Query = @"SELECT TOP 5 Scenario_Id = T.Scenario_Id, RunCount = COUNT(*)
into #TEMP 
FROM [dbo].[RobotScenarioTransactions] AS T WITH (NOLOCK)
WHERE T.InsertedDate BETWEEN @StartDate AND @EndDate
GROUP BY Scenario_Id
ORDER BY COUNT(*) DESC

SELECT S.Id, S.Name, TMP.RunCount FROM Scenarios AS S WITH(NOLOCK)
INNER JOIN #TEMP AS TMP ON TMP.Scenario_Id = S.Id ORDER BY TMP.RunCount DESC

DROP TABLE #TEMP",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.Portal

                });
                // Top five scenarios by runs in range, limited to scenarios that ScenarioRobots
                // links to at least one robot carrying a listed tag. STRING_SPLIT turns
                // @SelectedTags into rows of #TAG_LIST, one per comma-separated item. Unlike the
                // later dashboards, there is no all-tags fallback here. Once a scenario qualifies,
                // all of its runs in range count, including runs by robots without a listed tag.
                // Tag_Id is compared with the split text, so each item is converted to int, and an
                // item such as 'x' raises a conversion error.
                context.Reports.Add(new Report()
                {
                    Name = "ScenarioRunCountDashboardWithTags",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "SelectedTags",
                    Query = @"SELECT * INTO #TAG_LIST FROM STRING_SPLIT(@SelectedTags,',')
SELECT TOP 5 Scenario_Id = T.Scenario_Id, RunCount = COUNT(*)
into #TEMP 
FROM [RobotScenarioTransactions] AS T WITH (NOLOCK)
WHERE Scenario_Id in (Select Scenario_Id from [dbo].[ScenarioRobots] Where 
Robot_Id IN (Select Id From[dbo].[Robots] R 
INNER JOIN TagRobots TR ON TR.Robot_Id=R.Id 
Where TR.Tag_Id IN (SELECT * FROM #TAG_LIST))) AND T.InsertedDate BETWEEN @StartDate AND @EndDate
GROUP BY Scenario_Id
ORDER BY COUNT(*) DESC


SELECT S.Id, S.Name, TMP.RunCount FROM Scenarios AS S WITH(NOLOCK)
INNER JOIN #TEMP AS TMP ON TMP.Scenario_Id = S.Id 
ORDER BY TMP.RunCount DESC
DROP TABLE #TEMP
DROP TABLE #TAG_LIST",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.Portal

                });
                // Run counts per robot for transactions inserted in range, highest first. There is
                // no TOP, so every robot with at least one run comes back. Counting is done in
                // #TEMP by Robot_Id. The join to Robots adds Name and Description and drops ids
                // with no Robots row. The ORDER BY inside SELECT INTO does not set the output
                // order; the final ORDER BY on TMP.RunCount does.
                context.Reports.Add(new Report()
                {
                    Name = "RobotRunCountDashboard",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "-",
                    Query = @"SET DATEFORMAT dmy 
SELECT Robot_Id = T.Robot_Id, RunCount = COUNT(*)
into #TEMP 
FROM [RobotScenarioTransactions] AS T WITH (NOLOCK)
WHERE T.InsertedDate BETWEEN @StartDate AND @EndDate
GROUP BY Robot_Id
ORDER BY COUNT(*) DESC

SELECT R.Id,R.Name, R.Description, TMP.RunCount FROM Robots AS R WITH(NOLOCK)
INNER JOIN #TEMP AS TMP ON TMP.Robot_Id = R.Id ORDER BY TMP.RunCount DESC

DROP TABLE #TEMP",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.Portal
                });
                // Top five robots by runs in range, among robots that have at least one tag listed
                // in @SelectedTags. The IN subquery only tests membership, so a robot holding two
                // listed tags still counts each run once. As in the scenario version, #TAG_LIST
                // holds exactly the split items with no all-tags fallback, and both temp tables
                // are dropped at the end.
                context.Reports.Add(new Report()
                {
                    Name = "RobotRunCountDashboardWithTags",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "SelectedTags",
                    Query = @"SELECT * INTO #TAG_LIST FROM STRING_SPLIT(@SelectedTags,',')
SELECT TOP 5 Robot_Id = T.Robot_Id, RunCount = COUNT(*)
into #TEMP 
FROM [RobotScenarioTransactions] AS T WITH (NOLOCK)
WHERE Robot_Id in (Select Id From [dbo].[Robots] R 
INNER JOIN TagRobots TR ON TR.Robot_Id=R.Id 
Where TR.Tag_Id IN (SELECT * FROM #TAG_LIST)) AND T.InsertedDate BETWEEN 
@StartDate AND @EndDate
GROUP BY Robot_Id
ORDER BY COUNT(*) DESC

SELECT R.Id, R.Name,R.Description, TMP.RunCount FROM Robots AS R WITH(NOLOCK)
INNER JOIN #TEMP AS TMP ON TMP.Robot_Id = R.Id ORDER BY TMP.RunCount DESC
DROP TABLE #TEMP
DROP TABLE #TAG_LIST",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.Portal

                });
                // Returns one count of transactions whose StartDate is at or after one calendar
                // month before the server's current time; InsertedDate is not used. DATEADD(month,
                // -1) keeps the time of day and clamps the day, so when the previous month is
                // shorter, the window starts on its last day. Rows with a NULL StartDate fail the
                // comparison and are not counted. RequiredProperties is null because the batch
                // takes no parameters.
                context.Reports.Add(new Report()
                {
                    Name = "TotalRunCountLast30Days",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = null,
                    Query = @"SELECT COUNT(*) FROM [dbo].[RobotScenarioTransactions]
						   WHERE StartDate >= DATEADD(month,-1,GETDATE())",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.Portal

                });
                // Sums SuccessProcessCount over the same StartDate window as the run count. SUM
                // skips NULL counts and returns NULL, not 0, when no transaction falls in the
                // window.
                context.Reports.Add(new Report()
                {
                    Name = "TotalSuccessProcessCountLast30Days",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = null,
                    Query = @"SELECT SUM(SuccessProcessCount) FROM [dbo].[RobotScenarioTransactions]
						   WHERE StartDate >= DATEADD(month,-1,GETDATE())",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.Portal

                });
                // Counts errors over the same window. The CASE maps IsError 1 to 1 and everything
                // else, NULL included, to 0. The result is therefore 0 when runs exist without
                // errors, and NULL only when no run is in the window.
                context.Reports.Add(new Report()
                {
                    Name = "TotalErrorCountLast30Days",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = null,
                    Query = @"SELECT SUM(CASE IsError WHEN 1 THEN 1 ELSE 0 END) FROM [dbo].[RobotScenarioTransactions]
							WHERE StartDate >= DATEADD(month,-1,GETDATE())",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.Portal

                });
                // Tag-filtered error count for the same window. A run qualifies once through its
                // robot's tags, matched by LIKE on the tag id text between commas in @SelectedTags.
                context.Reports.Add(new Report()
                {
                    Name = "TotalErrorCountLast30DaysWithTags",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "SelectedTags",
                    Query = @"SELECT SUM(CASE IsError WHEN 1 THEN 1 ELSE 0 END) 
FROM [RobotScenarioTransactions] RST
INNER JOIN Robots R (NOLOCK) ON R.Id = RST.Robot_Id
AND EXISTS (SELECT 1 FROM TagRobots TR
INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id AND  ',' + @SelectedTags + ',' like '%,' + Convert(varchar(10), TR.Tag_Id) + ',%')
WHERE StartDate >= DATEADD(month,-1,GETDATE())",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.Portal

                });
                // Tag-filtered sum of SuccessProcessCount, built like the tag-filtered error count
                // above. The EXISTS sits inside the Robots join, so each run counts once however
                // many listed tags its robot holds. That join removes runs of robots with no
                // listed tag. When nothing matches, SUM gives NULL.
                context.Reports.Add(new Report()
                {
                    Name = "TotalSuccessProcessCountLast30DaysWithTags",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "SelectedTags",
                    Query = @"SELECT SUM(SuccessProcessCount) 
FROM [RobotScenarioTransactions] RST
INNER JOIN Robots R (NOLOCK) ON R.Id = RST.Robot_Id
AND EXISTS (SELECT 1 FROM TagRobots TR
INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id AND  ',' + @SelectedTags + ',' like '%,' + Convert(varchar(10), TR.Tag_Id) + ',%')
WHERE StartDate >= DATEADD(month,-1,GETDATE())",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.Portal

                });


                // Tag-filtered run count with the same join and StartDate window. COUNT(*) returns
                // 0, not NULL, when nothing matches.
                context.Reports.Add(new Report()
                {
                    Name = "TotalRunCountLast30DaysWithTags",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "SelectedTags",
                    Query = @"SELECT COUNT(*)
FROM [RobotScenarioTransactions] RST
INNER JOIN Robots R (NOLOCK) ON R.Id = RST.Robot_Id
AND EXISTS (SELECT 1 FROM TagRobots TR
INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id AND  ',' + @SelectedTags + ',' like '%,' + Convert(varchar(10), TR.Tag_Id) + ',%')
WHERE StartDate >= DATEADD(month,-1,GETDATE())",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.Portal

                });
                // Thirteen UNION ALL branches, each returning one SUM1 row for one month. M =
                // DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0) is midnight on the first day of
                // the current month. For k from 12 down to 1, branch k runs from k to k−1 months
                // before M, and BETWEEN includes both ends. The last branch takes the current
                // month through YEAR and MONTH. R keeps, for each robot name, the active,
                // undeleted row with the highest Id and a listed tag. SUM1 adds Price × (runs −
                // errors), so Price 2.5 with 10 runs and 2 errors adds 20. A month without priced
                // runs gives NULL.
                context.Reports.Add(new Report()
                {
                    Name = "RobotSavingLast12MonthsWithTags",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "SelectedTags",
                    Query = @"SELECT SUM(S.Price*(NumberOfRun-NumberOfError)) AS SUM1 FROM
(
	SELECT R.Name, R.Description,R.LastRunTime FROM Robots R (NOLOCK)
	INNER JOIN ( SELECT [NAME], MAX(Id) Id FROM Robots (NOLOCK) GROUP BY Name ) AS RMAX 
	ON RMAX.NAME = R.[NAME] AND R.Id = RMAX.Id  AND R.IsActive = 1 AND IsDeleted = 0
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id AND ',' + @SelectedTags + ',' like '%,' + Convert(varchar(10), TR.Tag_Id) + ',%') 
) AS R
LEFT JOIN
(
	SELECT R.[Name],RST.Scenario_Id, 
	COUNT(RST.Robot_Id) AS NumberOfRun,
	SUM(CASE RST.IsError WHEN 1 THEN  1 ELSE 0 END) AS NumberOfError 
	from RobotScenarioTransactions RST (nolock)
	INNER JOIN Robots R (NOLOCK) ON R.Id = RST.Robot_Id and RST.InsertedDate BETWEEN dateadd(MONTH, -12, DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0)) and dateadd(MONTH, -11, DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0))
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id AND ',' + @SelectedTags + ',' like '%,' + Convert(varchar(10), TR.Tag_Id) + ',%')
	GROUP BY R.[Name], RST.Scenario_Id 
) AS RESULTS ON RESULTS.Name = R.Name
LEFT JOIN Scenarios S (NOLOCK) ON S.Id = RESULTS.Scenario_Id and S.Price is not null

UNION ALL
	
SELECT SUM(S.Price*(NumberOfRun-NumberOfError)) AS SUM1 FROM
(
	SELECT R.Name, R.Description,R.LastRunTime FROM Robots R (NOLOCK)
	INNER JOIN ( SELECT [NAME], MAX(Id) Id FROM Robots (NOLOCK) GROUP BY Name ) AS RMAX 
	ON RMAX.NAME = R.[NAME] AND R.Id = RMAX.Id  AND R.IsActive = 1 AND IsDeleted = 0
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id AND ',' + @SelectedTags + ',' like '%,' + Convert(varchar(10), TR.Tag_Id) + ',%') 
) AS R
LEFT JOIN
(
	SELECT R.[Name],RST.Scenario_Id, 
	COUNT(RST.Robot_Id) AS NumberOfRun,
	SUM(CASE RST.IsError WHEN 1 THEN  1 ELSE 0 END) AS NumberOfError 
	from RobotScenarioTransactions RST (nolock)
	INNER JOIN Robots R (NOLOCK) ON R.Id = RST.Robot_Id and RST.InsertedDate BETWEEN dateadd(MONTH, -11, DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0)) and dateadd(MONTH, -10, DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0))
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id AND ',' + @SelectedTags + ',' like '%,' + Convert(varchar(10), TR.Tag_Id) + ',%')
	GROUP BY R.[Name], RST.Scenario_Id 
) AS RESULTS ON RESULTS.Name = R.Name
LEFT JOIN Scenarios S (NOLOCK) ON S.Id = RESULTS.Scenario_Id and S.Price is not null

UNION ALL

SELECT SUM(S.Price*(NumberOfRun-NumberOfError)) AS SUM1 FROM
(
	SELECT R.Name, R.Description,R.LastRunTime FROM Robots R (NOLOCK)
	INNER JOIN ( SELECT [NAME], MAX(Id) Id FROM Robots (NOLOCK) GROUP BY Name ) AS RMAX 
	ON RMAX.NAME = R.[NAME] AND R.Id = RMAX.Id  AND R.IsActive = 1 AND IsDeleted = 0
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id AND ',' + @SelectedTags + ',' like '%,' + Convert(varchar(10), TR.Tag_Id) + ',%') 
) AS R
LEFT JOIN
(
	SELECT R.[Name],RST.Scenario_Id, 
	COUNT(RST.Robot_Id) AS NumberOfRun,
	SUM(CASE RST.IsError WHEN 1 THEN  1 ELSE 0 END) AS NumberOfError 
	from RobotScenarioTransactions RST (nolock)
	INNER JOIN Robots R (NOLOCK) ON R.Id = RST.Robot_Id and RST.InsertedDate BETWEEN dateadd(MONTH, -10, DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0)) and dateadd(MONTH, -9, DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0))
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id AND ',' + @SelectedTags + ',' like '%,' + Convert(varchar(10), TR.Tag_Id) + ',%')
	GROUP BY R.[Name], RST.Scenario_Id 
) AS RESULTS ON RESULTS.Name = R.Name
LEFT JOIN Scenarios S (NOLOCK) ON S.Id = RESULTS.Scenario_Id and S.Price is not null

UNION ALL

SELECT SUM(S.Price*(NumberOfRun-NumberOfError)) AS SUM1 FROM
(
	SELECT R.Name, R.Description,R.LastRunTime FROM Robots R (NOLOCK)
	INNER JOIN ( SELECT [NAME], MAX(Id) Id FROM Robots (NOLOCK) GROUP BY Name ) AS RMAX 
	ON RMAX.NAME = R.[NAME] AND R.Id = RMAX.Id  AND R.IsActive = 1 AND IsDeleted = 0
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id AND ',' + @SelectedTags + ',' like '%,' + Convert(varchar(10), TR.Tag_Id) + ',%')
) AS R
LEFT JOIN
(
	SELECT R.[Name],RST.Scenario_Id, 
	COUNT(RST.Robot_Id) AS NumberOfRun,
	SUM(CASE RST.IsError WHEN 1 THEN  1 ELSE 0 END) AS NumberOfError 
	from RobotScenarioTransactions RST (nolock)
	INNER JOIN Robots R (NOLOCK) ON R.Id = RST.Robot_Id and RST.InsertedDate BETWEEN dateadd(MONTH, -9, DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0)) and dateadd(MONTH, -8, DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0))
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id AND ',' + @SelectedTags + ',' like '%,' + Convert(varchar(10), TR.Tag_Id) + ',%')
	GROUP BY R.[Name], RST.Scenario_Id 
) AS RESULTS ON RESULTS.Name = R.Name
LEFT JOIN Scenarios S (NOLOCK) ON S.Id = RESULTS.Scenario_Id and S.Price is not null

UNION ALL

SELECT SUM(S.Price*(NumberOfRun-NumberOfError)) AS SUM1 FROM
(
	SELECT R.Name, R.Description,R.LastRunTime FROM Robots R (NOLOCK)
	INNER JOIN ( SELECT [NAME], MAX(Id) Id FROM Robots (NOLOCK) GROUP BY Name ) AS RMAX 
	ON RMAX.NAME = R.[NAME] AND R.Id = RMAX.Id  AND R.IsActive = 1 AND IsDeleted = 0
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id AND ',' + @SelectedTags + ',' like '%,' + Convert(varchar(10), TR.Tag_Id) + ',%')
) AS R
LEFT JOIN
(
	SELECT R.[Name],RST.Scenario_Id, 
	COUNT(RST.Robot_Id) AS NumberOfRun,
	SUM(CASE RST.IsError WHEN 1 THEN  1 ELSE 0 END) AS NumberOfError 
	from RobotScenarioTransactions RST (nolock)
	INNER JOIN Robots R (NOLOCK) ON R.Id = RST.Robot_Id and RST.InsertedDate BETWEEN dateadd(MONTH, -8, DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0)) and dateadd(MONTH, -7, DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0))
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id AND ',' + @SelectedTags + ',' like '%,' + Convert(varchar(10), TR.Tag_Id) + ',%')
	GROUP BY R.[Name], RST.Scenario_Id 
) AS RESULTS ON RESULTS.Name = R.Name
LEFT JOIN Scenarios S (NOLOCK) ON S.Id = RESULTS.Scenario_Id and S.Price is not null

UNION ALL	

SELECT SUM(S.Price*(NumberOfRun-NumberOfError)) AS SUM1 FROM
(
	SELECT R.Name, R.Description,R.LastRunTime FROM Robots R (NOLOCK)
	INNER JOIN ( SELECT [NAME], MAX(Id) Id FROM Robots (NOLOCK) GROUP BY Name ) AS RMAX 
	ON RMAX.NAME = R.[NAME] AND R.Id = RMAX.Id  AND R.IsActive = 1 AND IsDeleted = 0
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id AND ',' + @SelectedTags + ',' like '%,' + Convert(varchar(10), TR.Tag_Id) + ',%')
) AS R
LEFT JOIN
(
	SELECT R.[Name],RST.Scenario_Id, 
	COUNT(RST.Robot_Id) AS NumberOfRun,
	SUM(CASE RST.IsError WHEN 1 THEN  1 ELSE 0 END) AS NumberOfError 
	from RobotScenarioTransactions RST (nolock)
	INNER JOIN Robots R (NOLOCK) ON R.Id = RST.Robot_Id and RST.InsertedDate BETWEEN dateadd(MONTH, -7, DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0)) and dateadd(MONTH, -6, DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0))
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id AND ',' + @SelectedTags + ',' like '%,' + Convert(varchar(10), TR.Tag_Id) + ',%')
	GROUP BY R.[Name], RST.Scenario_Id 
) AS RESULTS ON RESULTS.Name = R.Name
LEFT JOIN Scenarios S (NOLOCK) ON S.Id = RESULTS.Scenario_Id and S.Price is not null

UNION ALL

SELECT SUM(S.Price*(NumberOfRun-NumberOfError)) AS SUM1 FROM
(
	SELECT R.Name, R.Description,R.LastRunTime FROM Robots R (NOLOCK)
	INNER JOIN ( SELECT [NAME], MAX(Id) Id FROM Robots (NOLOCK) GROUP BY Name ) AS RMAX 
	ON RMAX.NAME = R.[NAME] AND R.Id = RMAX.Id  AND R.IsActive = 1 AND IsDeleted = 0
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id AND ',' + @SelectedTags + ',' like '%,' + Convert(varchar(10), TR.Tag_Id) + ',%')
) AS R
LEFT JOIN
(
	SELECT R.[Name],RST.Scenario_Id, 
	COUNT(RST.Robot_Id) AS NumberOfRun,
	SUM(CASE RST.IsError WHEN 1 THEN  1 ELSE 0 END) AS NumberOfError 
	from RobotScenarioTransactions RST (nolock)
	INNER JOIN Robots R (NOLOCK) ON R.Id = RST.Robot_Id and RST.InsertedDate BETWEEN dateadd(MONTH, -6, DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0)) and dateadd(MONTH, -5, DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0))
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id AND ',' + @SelectedTags + ',' like '%,' + Convert(varchar(10), TR.Tag_Id) + ',%')
	GROUP BY R.[Name], RST.Scenario_Id 
) AS RESULTS ON RESULTS.Name = R.Name
LEFT JOIN Scenarios S (NOLOCK) ON S.Id = RESULTS.Scenario_Id and S.Price is not null

UNION ALL

SELECT SUM(S.Price*(NumberOfRun-NumberOfError)) AS SUM1 FROM
(
	SELECT R.Name, R.Description,R.LastRunTime FROM Robots R (NOLOCK)
	INNER JOIN ( SELECT [NAME], MAX(Id) Id FROM Robots (NOLOCK) GROUP BY Name ) AS RMAX 
	ON RMAX.NAME = R.[NAME] AND R.Id = RMAX.Id  AND R.IsActive = 1 AND IsDeleted = 0
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id AND ',' + @SelectedTags + ',' like '%,' + Convert(varchar(10), TR.Tag_Id) + ',%')
) AS R
LEFT JOIN
(
	SELECT R.[Name],RST.Scenario_Id, 
	COUNT(RST.Robot_Id) AS NumberOfRun,
	SUM(CASE RST.IsError WHEN 1 THEN  1 ELSE 0 END) AS NumberOfError 
	from RobotScenarioTransactions RST (nolock)
	INNER JOIN Robots R (NOLOCK) ON R.Id = RST.Robot_Id and RST.InsertedDate BETWEEN dateadd(MONTH, -5, DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0)) and dateadd(MONTH, -4, DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0))
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id AND ',' + @SelectedTags + ',' like '%,' + Convert(varchar(10), TR.Tag_Id) + ',%')
	GROUP BY R.[Name], RST.Scenario_Id 
) AS RESULTS ON RESULTS.Name = R.Name
LEFT JOIN Scenarios S (NOLOCK) ON S.Id = RESULTS.Scenario_Id and S.Price is not null

UNION ALL

SELECT SUM(S.Price*(NumberOfRun-NumberOfError)) AS SUM1 FROM
(
	SELECT R.Name, R.Description,R.LastRunTime FROM Robots R (NOLOCK)
	INNER JOIN ( SELECT [NAME], MAX(Id) Id FROM Robots (NOLOCK) GROUP BY Name ) AS RMAX 
	ON RMAX.NAME = R.[NAME] AND R.Id = RMAX.Id  AND R.IsActive = 1 AND IsDeleted = 0
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id AND ',' + @SelectedTags + ',' like '%,' + Convert(varchar(10), TR.Tag_Id) + ',%')
) AS R
LEFT JOIN
(
	SELECT R.[Name],RST.Scenario_Id, 
	COUNT(RST.Robot_Id) AS NumberOfRun,
	SUM(CASE RST.IsError WHEN 1 THEN  1 ELSE 0 END) AS NumberOfError 
	from RobotScenarioTransactions RST (nolock)
	INNER JOIN Robots R (NOLOCK) ON R.Id = RST.Robot_Id and RST.InsertedDate BETWEEN dateadd(MONTH, -4, DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0)) and dateadd(MONTH, -3, DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0))
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id AND ',' + @SelectedTags + ',' like '%,' + Convert(varchar(10), TR.Tag_Id) + ',%')
	GROUP BY R.[Name], RST.Scenario_Id 
) AS RESULTS ON RESULTS.Name = R.Name
LEFT JOIN Scenarios S (NOLOCK) ON S.Id = RESULTS.Scenario_Id and S.Price is not null

UNION ALL

SELECT SUM(S.Price*(NumberOfRun-NumberOfError)) AS SUM1 FROM
(
	SELECT R.Name, R.Description,R.LastRunTime FROM Robots R (NOLOCK)
	INNER JOIN ( SELECT [NAME], MAX(Id) Id FROM Robots (NOLOCK) GROUP BY Name ) AS RMAX 
	ON RMAX.NAME = R.[NAME] AND R.Id = RMAX.Id  AND R.IsActive = 1 AND IsDeleted = 0
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id AND ',' + @SelectedTags + ',' like '%,' + Convert(varchar(10), TR.Tag_Id) + ',%')
) AS R
LEFT JOIN
(
	SELECT R.[Name],RST.Scenario_Id, 
	COUNT(RST.Robot_Id) AS NumberOfRun,
	SUM(CASE RST.IsError WHEN 1 THEN  1 ELSE 0 END) AS NumberOfError 
	from RobotScenarioTransactions RST (nolock)
	INNER JOIN Robots R (NOLOCK) ON R.Id = RST.Robot_Id and RST.InsertedDate BETWEEN dateadd(MONTH, -3, DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0)) and dateadd(MONTH, -2, DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0))
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id AND ',' + @SelectedTags + ',' like '%,' + Convert(varchar(10), TR.Tag_Id) + ',%')
	GROUP BY R.[Name], RST.Scenario_Id 
) AS RESULTS ON RESULTS.Name = R.Name
LEFT JOIN Scenarios S (NOLOCK) ON S.Id = RESULTS.Scenario_Id and S.Price is not null

UNION ALL

SELECT SUM(S.Price*(NumberOfRun-NumberOfError)) AS SUM1 FROM
(
	SELECT R.Name, R.Description,R.LastRunTime FROM Robots R (NOLOCK)
	INNER JOIN ( SELECT [NAME], MAX(Id) Id FROM Robots (NOLOCK) GROUP BY Name ) AS RMAX 
	ON RMAX.NAME = R.[NAME] AND R.Id = RMAX.Id  AND R.IsActive = 1 AND IsDeleted = 0
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id AND ',' + @SelectedTags + ',' like '%,' + Convert(varchar(10), TR.Tag_Id) + ',%')
) AS R
LEFT JOIN
(
	SELECT R.[Name],RST.Scenario_Id, 
	COUNT(RST.Robot_Id) AS NumberOfRun,
	SUM(CASE RST.IsError WHEN 1 THEN  1 ELSE 0 END) AS NumberOfError 
	from RobotScenarioTransactions RST (nolock)
	INNER JOIN Robots R (NOLOCK) ON R.Id = RST.Robot_Id and RST.InsertedDate BETWEEN dateadd(MONTH, -2, DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0)) and dateadd(MONTH, -1, DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0))
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id AND ',' + @SelectedTags + ',' like '%,' + Convert(varchar(10), TR.Tag_Id) + ',%')
	GROUP BY R.[Name], RST.Scenario_Id 
) AS RESULTS ON RESULTS.Name = R.Name
LEFT JOIN Scenarios S (NOLOCK) ON S.Id = RESULTS.Scenario_Id and S.Price is not null

UNION ALL
	
SELECT SUM(S.Price*(NumberOfRun-NumberOfError)) AS SUM1 FROM
(
	SELECT R.Name, R.Description,R.LastRunTime FROM Robots R (NOLOCK)
	INNER JOIN ( SELECT [NAME], MAX(Id) Id FROM Robots (NOLOCK) GROUP BY Name ) AS RMAX 
	ON RMAX.NAME = R.[NAME] AND R.Id = RMAX.Id  AND R.IsActive = 1 AND IsDeleted = 0
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id AND ',' + @SelectedTags + ',' like '%,' + Convert(varchar(10), TR.Tag_Id) + ',%')
) AS R
LEFT JOIN
(
	SELECT R.[Name],RST.Scenario_Id, 
	COUNT(RST.Robot_Id) AS NumberOfRun,
	SUM(CASE RST.IsError WHEN 1 THEN  1 ELSE 0 END) AS NumberOfError 
	from RobotScenarioTransactions RST (nolock)
	INNER JOIN Robots R (NOLOCK) ON R.Id = RST.Robot_Id and RST.InsertedDate BETWEEN dateadd(MONTH, -1, DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0)) and dateadd(MONTH, 0, DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0))
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id AND ',' + @SelectedTags + ',' like '%,' + Convert(varchar(10), TR.Tag_Id) + ',%')
	GROUP BY R.[Name], RST.Scenario_Id 
) AS RESULTS ON RESULTS.Name = R.Name
LEFT JOIN Scenarios S (NOLOCK) ON S.Id = RESULTS.Scenario_Id and S.Price is not null

UNION ALL
	
SELECT SUM(S.Price*(NumberOfRun-NumberOfError)) AS SUM1 FROM
(
	SELECT R.Name, R.Description,R.LastRunTime FROM Robots R (NOLOCK)
	INNER JOIN ( SELECT [NAME], MAX(Id) Id FROM Robots (NOLOCK) GROUP BY Name ) AS RMAX 
	ON RMAX.NAME = R.[NAME] AND R.Id = RMAX.Id  AND R.IsActive = 1 AND IsDeleted = 0
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id AND ',' + @SelectedTags + ',' like '%,' + Convert(varchar(10), TR.Tag_Id) + ',%')
) AS R
LEFT JOIN
(
	SELECT R.[Name],RST.Scenario_Id, 
	COUNT(RST.Robot_Id) AS NumberOfRun,
	SUM(CASE RST.IsError WHEN 1 THEN  1 ELSE 0 END) AS NumberOfError 
	from RobotScenarioTransactions RST (nolock)
	INNER JOIN Robots R (NOLOCK) ON R.Id = RST.Robot_Id and YEAR(RST.InsertedDate) = YEAR(GETDATE()) and MONTH(RST.InsertedDate) = MONTH(GETDATE())
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id AND ',' + @SelectedTags + ',' like '%,' + Convert(varchar(10), TR.Tag_Id) + ',%')
	GROUP BY R.[Name], RST.Scenario_Id 
) AS RESULTS ON RESULTS.Name = R.Name
LEFT JOIN Scenarios S (NOLOCK) ON S.Id = RESULTS.Scenario_Id and S.Price is not null",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.Portal

                });

                // Uses the same thirteen-month layout and formula as the tagged version, without a
                // tag filter. The EXISTS over TagRobots and Tags still requires the robot to carry
                // at least one tag, so robots without tags never contribute.
                context.Reports.Add(new Report()
                {
                    Name = "RobotSavingLast12Months",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = null,
                    Query = @"SELECT SUM(S.Price*(NumberOfRun-NumberOfError)) AS SUM1 FROM
(
	SELECT R.Name, R.Description,R.LastRunTime FROM Robots R (NOLOCK)
	INNER JOIN ( SELECT [NAME], MAX(Id) Id FROM Robots (NOLOCK) GROUP BY Name ) AS RMAX 
	ON RMAX.NAME = R.[NAME] AND R.Id = RMAX.Id  AND R.IsActive = 1 AND IsDeleted = 0
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id)
) AS R
LEFT JOIN
(
	SELECT R.[Name],RST.Scenario_Id, 
	COUNT(RST.Robot_Id) AS NumberOfRun,
	SUM(CASE RST.IsError WHEN 1 THEN  1 ELSE 0 END) AS NumberOfError 
	from RobotScenarioTransactions RST (nolock)
	INNER JOIN Robots R (NOLOCK) ON R.Id = RST.Robot_Id and RST.InsertedDate BETWEEN dateadd(MONTH, -12, DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0)) and dateadd(MONTH, -11, DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0))
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id)
	GROUP BY R.[Name], RST.Scenario_Id 
) AS RESULTS ON RESULTS.Name = R.Name
LEFT JOIN Scenarios S (NOLOCK) ON S.Id = RESULTS.Scenario_Id and S.Price is not null

	UNION ALL
	
	SELECT SUM(S.Price*(NumberOfRun-NumberOfError)) AS SUM1 FROM
(
	SELECT R.Name, R.Description,R.LastRunTime FROM Robots R (NOLOCK)
	INNER JOIN ( SELECT [NAME], MAX(Id) Id FROM Robots (NOLOCK) GROUP BY Name ) AS RMAX 
	ON RMAX.NAME = R.[NAME] AND R.Id = RMAX.Id  AND R.IsActive = 1 AND IsDeleted = 0
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id)
) AS R
LEFT JOIN
(
	SELECT R.[Name],RST.Scenario_Id, 
	COUNT(RST.Robot_Id) AS NumberOfRun,
	SUM(CASE RST.IsError WHEN 1 THEN  1 ELSE 0 END) AS NumberOfError 
	from RobotScenarioTransactions RST (nolock)
	INNER JOIN Robots R (NOLOCK) ON R.Id = RST.Robot_Id and RST.InsertedDate BETWEEN dateadd(MONTH, -11, DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0)) and dateadd(MONTH, -10, DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0))
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id)
	GROUP BY R.[Name], RST.Scenario_Id 
) AS RESULTS ON RESULTS.Name = R.Name
LEFT JOIN Scenarios S (NOLOCK) ON S.Id = RESULTS.Scenario_Id and S.Price is not null

	UNION ALL

	SELECT SUM(S.Price*(NumberOfRun-NumberOfError)) AS SUM1 FROM
(
	SELECT R.Name, R.Description,R.LastRunTime FROM Robots R (NOLOCK)
	INNER JOIN ( SELECT [NAME], MAX(Id) Id FROM Robots (NOLOCK) GROUP BY Name ) AS RMAX 
	ON RMAX.NAME = R.[NAME] AND R.Id = RMAX.Id  AND R.IsActive = 1 AND IsDeleted = 0
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id)
) AS R
LEFT JOIN
(
	SELECT R.[Name],RST.Scenario_Id, 
	COUNT(RST.Robot_Id) AS NumberOfRun,
	SUM(CASE RST.IsError WHEN 1 THEN  1 ELSE 0 END) AS NumberOfError 
	from RobotScenarioTransactions RST (nolock)
	INNER JOIN Robots R (NOLOCK) ON R.Id = RST.Robot_Id and RST.InsertedDate BETWEEN dateadd(MONTH, -10, DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0)) and dateadd(MONTH, -9, DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0))
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id)
	GROUP BY R.[Name], RST.Scenario_Id 
) AS RESULTS ON RESULTS.Name = R.Name
LEFT JOIN Scenarios S (NOLOCK) ON S.Id = RESULTS.Scenario_Id and S.Price is not null

	UNION ALL

	SELECT SUM(S.Price*(NumberOfRun-NumberOfError)) AS SUM1 FROM
(
	SELECT R.Name, R.Description,R.LastRunTime FROM Robots R (NOLOCK)
	INNER JOIN ( SELECT [NAME], MAX(Id) Id FROM Robots (NOLOCK) GROUP BY Name ) AS RMAX 
	ON RMAX.NAME = R.[NAME] AND R.Id = RMAX.Id  AND R.IsActive = 1 AND IsDeleted = 0
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id)
) AS R
LEFT JOIN
(
	SELECT R.[Name],RST.Scenario_Id, 
	COUNT(RST.Robot_Id) AS NumberOfRun,
	SUM(CASE RST.IsError WHEN 1 THEN  1 ELSE 0 END) AS NumberOfError 
	from RobotScenarioTransactions RST (nolock)
	INNER JOIN Robots R (NOLOCK) ON R.Id = RST.Robot_Id and RST.InsertedDate BETWEEN dateadd(MONTH, -9, DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0)) and dateadd(MONTH, -8, DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0))
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id)
	GROUP BY R.[Name], RST.Scenario_Id 
) AS RESULTS ON RESULTS.Name = R.Name
LEFT JOIN Scenarios S (NOLOCK) ON S.Id = RESULTS.Scenario_Id and S.Price is not null

	UNION ALL

	SELECT SUM(S.Price*(NumberOfRun-NumberOfError)) AS SUM1 FROM
(
	SELECT R.Name, R.Description,R.LastRunTime FROM Robots R (NOLOCK)
	INNER JOIN ( SELECT [NAME], MAX(Id) Id FROM Robots (NOLOCK) GROUP BY Name ) AS RMAX 
	ON RMAX.NAME = R.[NAME] AND R.Id = RMAX.Id  AND R.IsActive = 1 AND IsDeleted = 0
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id)
) AS R
LEFT JOIN
(
	SELECT R.[Name],RST.Scenario_Id, 
	COUNT(RST.Robot_Id) AS NumberOfRun,
	SUM(CASE RST.IsError WHEN 1 THEN  1 ELSE 0 END) AS NumberOfError 
	from RobotScenarioTransactions RST (nolock)
	INNER JOIN Robots R (NOLOCK) ON R.Id = RST.Robot_Id and RST.InsertedDate BETWEEN dateadd(MONTH, -8, DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0)) and dateadd(MONTH, -7, DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0))
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id)
	GROUP BY R.[Name], RST.Scenario_Id 
) AS RESULTS ON RESULTS.Name = R.Name
LEFT JOIN Scenarios S (NOLOCK) ON S.Id = RESULTS.Scenario_Id and S.Price is not null
	
	UNION ALL

	SELECT SUM(S.Price*(NumberOfRun-NumberOfError)) AS SUM1 FROM
(
	SELECT R.Name, R.Description,R.LastRunTime FROM Robots R (NOLOCK)
	INNER JOIN ( SELECT [NAME], MAX(Id) Id FROM Robots (NOLOCK) GROUP BY Name ) AS RMAX 
	ON RMAX.NAME = R.[NAME] AND R.Id = RMAX.Id  AND R.IsActive = 1 AND IsDeleted = 0
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id)
) AS R
LEFT JOIN
(
	SELECT R.[Name],RST.Scenario_Id, 
	COUNT(RST.Robot_Id) AS NumberOfRun,
	SUM(CASE RST.IsError WHEN 1 THEN  1 ELSE 0 END) AS NumberOfError 
	from RobotScenarioTransactions RST (nolock)
	INNER JOIN Robots R (NOLOCK) ON R.Id = RST.Robot_Id and RST.InsertedDate BETWEEN dateadd(MONTH, -7, DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0)) and dateadd(MONTH, -6, DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0))
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id)
	GROUP BY R.[Name], RST.Scenario_Id 
) AS RESULTS ON RESULTS.Name = R.Name
LEFT JOIN Scenarios S (NOLOCK) ON S.Id = RESULTS.Scenario_Id and S.Price is not null

	UNION ALL

	SELECT SUM(S.Price*(NumberOfRun-NumberOfError)) AS SUM1 FROM
(
	SELECT R.Name, R.Description,R.LastRunTime FROM Robots R (NOLOCK)
	INNER JOIN ( SELECT [NAME], MAX(Id) Id FROM Robots (NOLOCK) GROUP BY Name ) AS RMAX 
	ON RMAX.NAME = R.[NAME] AND R.Id = RMAX.Id  AND R.IsActive = 1 AND IsDeleted = 0
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id)
) AS R
LEFT JOIN
(
	SELECT R.[Name],RST.Scenario_Id, 
	COUNT(RST.Robot_Id) AS NumberOfRun,
	SUM(CASE RST.IsError WHEN 1 THEN  1 ELSE 0 END) AS NumberOfError 
	from RobotScenarioTransactions RST (nolock)
	INNER JOIN Robots R (NOLOCK) ON R.Id = RST.Robot_Id and RST.InsertedDate BETWEEN dateadd(MONTH, -6, DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0)) and dateadd(MONTH, -5, DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0))
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id)
	GROUP BY R.[Name], RST.Scenario_Id 
) AS RESULTS ON RESULTS.Name = R.Name
LEFT JOIN Scenarios S (NOLOCK) ON S.Id = RESULTS.Scenario_Id and S.Price is not null

	UNION ALL

	SELECT SUM(S.Price*(NumberOfRun-NumberOfError)) AS SUM1 FROM
(
	SELECT R.Name, R.Description,R.LastRunTime FROM Robots R (NOLOCK)
	INNER JOIN ( SELECT [NAME], MAX(Id) Id FROM Robots (NOLOCK) GROUP BY Name ) AS RMAX 
	ON RMAX.NAME = R.[NAME] AND R.Id = RMAX.Id  AND R.IsActive = 1 AND IsDeleted = 0
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id)
) AS R
LEFT JOIN
(
	SELECT R.[Name],RST.Scenario_Id, 
	COUNT(RST.Robot_Id) AS NumberOfRun,
	SUM(CASE RST.IsError WHEN 1 THEN  1 ELSE 0 END) AS NumberOfError 
	from RobotScenarioTransactions RST (nolock)
	INNER JOIN Robots R (NOLOCK) ON R.Id = RST.Robot_Id and RST.InsertedDate BETWEEN dateadd(MONTH, -5, DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0)) and dateadd(MONTH, -4, DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0))
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id)
	GROUP BY R.[Name], RST.Scenario_Id 
) AS RESULTS ON RESULTS.Name = R.Name
LEFT JOIN Scenarios S (NOLOCK) ON S.Id = RESULTS.Scenario_Id and S.Price is not null

	UNION ALL

	SELECT SUM(S.Price*(NumberOfRun-NumberOfError)) AS SUM1 FROM
(
	SELECT R.Name, R.Description,R.LastRunTime FROM Robots R (NOLOCK)
	INNER JOIN ( SELECT [NAME], MAX(Id) Id FROM Robots (NOLOCK) GROUP BY Name ) AS RMAX 
	ON RMAX.NAME = R.[NAME] AND R.Id = RMAX.Id  AND R.IsActive = 1 AND IsDeleted = 0
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id)
) AS R
LEFT JOIN
(
	SELECT R.[Name],RST.Scenario_Id, 
	COUNT(RST.Robot_Id) AS NumberOfRun,
	SUM(CASE RST.IsError WHEN 1 THEN  1 ELSE 0 END) AS NumberOfError 
	from RobotScenarioTransactions RST (nolock)
	INNER JOIN Robots R (NOLOCK) ON R.Id = RST.Robot_Id and RST.InsertedDate BETWEEN dateadd(MONTH, -4, DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0)) and dateadd(MONTH, -3, DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0))
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id)
	GROUP BY R.[Name], RST.Scenario_Id 
) AS RESULTS ON RESULTS.Name = R.Name
LEFT JOIN Scenarios S (NOLOCK) ON S.Id = RESULTS.Scenario_Id and S.Price is not null

	UNION ALL

	SELECT SUM(S.Price*(NumberOfRun-NumberOfError)) AS SUM1 FROM
(
	SELECT R.Name, R.Description,R.LastRunTime FROM Robots R (NOLOCK)
	INNER JOIN ( SELECT [NAME], MAX(Id) Id FROM Robots (NOLOCK) GROUP BY Name ) AS RMAX 
	ON RMAX.NAME = R.[NAME] AND R.Id = RMAX.Id  AND R.IsActive = 1 AND IsDeleted = 0
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id)
) AS R
LEFT JOIN
(
	SELECT R.[Name],RST.Scenario_Id, 
	COUNT(RST.Robot_Id) AS NumberOfRun,
	SUM(CASE RST.IsError WHEN 1 THEN  1 ELSE 0 END) AS NumberOfError 
	from RobotScenarioTransactions RST (nolock)
	INNER JOIN Robots R (NOLOCK) ON R.Id = RST.Robot_Id and RST.InsertedDate BETWEEN dateadd(MONTH, -3, DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0)) and dateadd(MONTH, -2, DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0))
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id)
	GROUP BY R.[Name], RST.Scenario_Id 
) AS RESULTS ON RESULTS.Name = R.Name
LEFT JOIN Scenarios S (NOLOCK) ON S.Id = RESULTS.Scenario_Id and S.Price is not null

	UNION ALL

	SELECT SUM(S.Price*(NumberOfRun-NumberOfError)) AS SUM1 FROM
(
	SELECT R.Name, R.Description,R.LastRunTime FROM Robots R (NOLOCK)
	INNER JOIN ( SELECT [NAME], MAX(Id) Id FROM Robots (NOLOCK) GROUP BY Name ) AS RMAX 
	ON RMAX.NAME = R.[NAME] AND R.Id = RMAX.Id  AND R.IsActive = 1 AND IsDeleted = 0
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id)
) AS R
LEFT JOIN
(
	SELECT R.[Name],RST.Scenario_Id, 
	COUNT(RST.Robot_Id) AS NumberOfRun,
	SUM(CASE RST.IsError WHEN 1 THEN  1 ELSE 0 END) AS NumberOfError 
	from RobotScenarioTransactions RST (nolock)
	INNER JOIN Robots R (NOLOCK) ON R.Id = RST.Robot_Id and RST.InsertedDate BETWEEN dateadd(MONTH, -2, DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0)) and dateadd(MONTH, -1, DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0))
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id)
	GROUP BY R.[Name], RST.Scenario_Id 
) AS RESULTS ON RESULTS.Name = R.Name
LEFT JOIN Scenarios S (NOLOCK) ON S.Id = RESULTS.Scenario_Id and S.Price is not null

	UNION ALL
	
	SELECT SUM(S.Price*(NumberOfRun-NumberOfError)) AS SUM1 FROM
(
	SELECT R.Name, R.Description,R.LastRunTime FROM Robots R (NOLOCK)
	INNER JOIN ( SELECT [NAME], MAX(Id) Id FROM Robots (NOLOCK) GROUP BY Name ) AS RMAX 
	ON RMAX.NAME = R.[NAME] AND R.Id = RMAX.Id  AND R.IsActive = 1 AND IsDeleted = 0
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id)
) AS R
LEFT JOIN
(
	SELECT R.[Name],RST.Scenario_Id, 
	COUNT(RST.Robot_Id) AS NumberOfRun,
	SUM(CASE RST.IsError WHEN 1 THEN  1 ELSE 0 END) AS NumberOfError 
	from RobotScenarioTransactions RST (nolock)
	INNER JOIN Robots R (NOLOCK) ON R.Id = RST.Robot_Id and RST.InsertedDate BETWEEN dateadd(MONTH, -1, DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0)) and dateadd(MONTH, 0, DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0))
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id)
	GROUP BY R.[Name], RST.Scenario_Id 
) AS RESULTS ON RESULTS.Name = R.Name
LEFT JOIN Scenarios S (NOLOCK) ON S.Id = RESULTS.Scenario_Id and S.Price is not null

	UNION ALL
	
	SELECT SUM(S.Price*(NumberOfRun-NumberOfError)) AS SUM1 FROM
(
	SELECT R.Name, R.Description,R.LastRunTime FROM Robots R (NOLOCK)
	INNER JOIN ( SELECT [NAME], MAX(Id) Id FROM Robots (NOLOCK) GROUP BY Name ) AS RMAX 
	ON RMAX.NAME = R.[NAME] AND R.Id = RMAX.Id  AND R.IsActive = 1 AND IsDeleted = 0
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id)
) AS R
LEFT JOIN
(
	SELECT R.[Name],RST.Scenario_Id, 
	COUNT(RST.Robot_Id) AS NumberOfRun,
	SUM(CASE RST.IsError WHEN 1 THEN  1 ELSE 0 END) AS NumberOfError 
	from RobotScenarioTransactions RST (nolock)
	INNER JOIN Robots R (NOLOCK) ON R.Id = RST.Robot_Id and YEAR(RST.InsertedDate) = YEAR(GETDATE()) and MONTH(RST.InsertedDate) = MONTH(GETDATE())
	AND EXISTS (SELECT 1 FROM TagRobots as TR
	INNER JOIN Tags T (NOLOCK) ON T.Id = TR.Tag_Id WHERE TR.Robot_Id=R.Id)
	GROUP BY R.[Name], RST.Scenario_Id 
) AS RESULTS ON RESULTS.Name = R.Name
LEFT JOIN Scenarios S (NOLOCK) ON S.Id = RESULTS.Scenario_Id and S.Price is not null",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.Portal
                });

                // Total whole hours run by the robot @ID. DATEDIFF(MINUTE) counts minute
                // boundaries crossed, so 10:00:59 to 10:01:00 counts as 1. The sum is an integer
                // and /60 truncates: 150 minutes give 2, and 59 give 0. Runs with a NULL EndDate
                // are excluded, and a robot with no finished run yields NULL.
                context.Reports.Add(new Report()
                {
                    Name = "RobotTimeOfRunsRobotProfile",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "ID",
                    Query = @"Select SUM(DATEDIFF(MINUTE, StartDate, EndDate))/60 As RunTime From [dbo].[RobotScenarioTransactions] With (NOLOCK) Where Robot_Id = @ID and EndDate is not null",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.ApiWithNoUpdate
                });
                // Per-robot totals of SuccessProcessCount for the scenario @ID, with no date
                // limit. Sums are built per Robot_Id in #TEMP and then joined to Robots for the
                // name, which drops ids with no Robots row. A robot whose runs all have a NULL
                // SuccessProcessCount appears with NULL.
                context.Reports.Add(new Report()
                {
                    Name = "ScenarioSuccessProcessCountScenarioPage",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "ID",
                    Query = @"SELECT Robot_Id = T.Robot_Id, SuccessProcessCount = SUM(SuccessProcessCount)
into #TEMP 
FROM [dbo].[RobotScenarioTransactions] AS T WITH (NOLOCK)
WHERE Scenario_Id = @ID 
GROUP BY Robot_Id
ORDER BY SUM(SuccessProcessCount) DESC

SELECT R.Id, R.Name, TMP.SuccessProcessCount FROM Robots AS R WITH(NOLOCK)
INNER JOIN #TEMP AS TMP ON TMP.Robot_Id = R.Id
DROP TABLE #TEMP",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.PortalWithNoUpdate
                });
                // Studio user actions inserted in range, oldest first, each with the user's full
                // name. The LEFT JOIN keeps actions whose User_Id has no Users row, with NULL name
                // columns. The full name is also NULL when FirstName or LastName is NULL, under
                // the default null-concatenation setting. ActivityTime is the number of minutes
                // since the previous action with the same NtUser, found by LAG over InsertedDate
                // within the filtered range. Actions at 09:00 and 09:25 give NULL and 25.
                context.Reports.Add(new Report()
                {
                    Name = "Studio Kullanıcı Aksiyonları Raporu",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "StartDate,EndDate",
                    Query = @"SET DATEFORMAT dmy
SELECT (U.FirstName + ' ' + U.LastName) Name,U.UserName,NtUser,Machine,Domain,IpAddress,MacAddress,ActivityType,ActivityTitle,ActivityDescription,Scenario_Id,GhwName,UA.InsertedDate, (DATEDIFF(MINUTE,LAG(UA.InsertedDate) over (partition by UA.NtUser order by UA.InsertedDate), UA.InsertedDate) ) as 'ActivityTime' FROM [dbo].[UserActions] UA
Left Join [dbo].[Users] U On UA.User_Id = U.Id
Where UA.InsertedDate BETWEEN @StartDate and @EndDate  Order By UA.InsertedDate",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.Api

                });
                // Returns jobs in the Hangfire Job table of the Ghost_Organization database whose
                // StateName is 'Scheduled', together with State data. Arguments must contain ':' +
                // @RobotId + ',' and must also contain @TenantName somewhere. @RobotId is
                // concatenated with text, so it must be bound as a string; an int would force the
                // literal to int and fail. With @RobotId '12', ':12,' matches but ':112,' does
                // not. The tenant test is a plain substring, so a short tenant name also matches
                // longer names that contain it. Each State row of a matching job is returned.
                context.Reports.Add(new Report()
                {
                    Name = "ScheduledJobQuery",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "RobotId,TenantName",
                    Query = @"select j.Id, j.InvocationData, j.Arguments, s.Data from [Ghost_Organization].[Hangfire].Job j WITH (NOLOCK) inner join [Ghost_Organization].[Hangfire].State s
WITH (NOLOCK)
 on s.JobId = j.Id
 where j.Arguments like '%:' + @RobotId +',%' and j.Arguments like '%' + @TenantName +'%' and j.StateName='Scheduled'",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.ApiWithNoUpdate
                });
                // Recurring jobs for one robot and tenant, each with its cron expression. A Set
                // row whose Key contains 'recurring-jobs' supplies the job id in Value. The Hash
                // row keyed 'recurring-job:' plus that id, with Field 'Cron', supplies the
                // schedule. WHERE 1=1 filters nothing; the AND lines do the matching. Value must
                // start with 'RobotId:' + @RobotId + '-', so '12' matches 'RobotId:12-' but not
                // 'RobotId:123-'. Value must also contain 'TenantName:' + @TenantName.
                context.Reports.Add(new Report()
                {
                    Name = "PeriodicJobQuery",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "RobotId,TenantName",
                    Query = @"SELECT HFS.[Value],HFH.[Value] AS Cron
FROM [Ghost_Organization].[Hangfire].[Set] AS HFS
WITH(NOLOCK) ,[Ghost_Organization].[Hangfire].[Hash] AS HFH WITH(NOLOCK)
WHERE 1=1
AND HFH.[Key] = 'recurring-job:' + HFS.[Value]
AND HFS.[Key] like '%recurring-jobs%'
AND HFS.[Value] like 'RobotId:' + @RobotId + '-%'
AND HFS.[Value] like '%TenantName:' + @TenantName + '%'
AND HFH.[Field] = 'Cron'",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.ApiWithNoUpdate
                });
                // All scheduled jobs of a tenant, with the same tables and tenant substring test
                // as ScheduledJobQuery but no robot filter. There are no NOLOCK hints here, so the
                // reads follow the session's isolation level. As in that report, the join is on
                // JobId alone, so each State row of a matching job comes back.
                context.Reports.Add(new Report()
                {
                    Name = "ScheduledJobCalendarListQuery",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "TenantName",
                    Query = @"select j.Id, j.InvocationData, j.Arguments, s.Data from [Ghost_Organization].[Hangfire].Job j inner join [Ghost_Organization].[Hangfire].State s on s.JobId = j.Id
 where StateName = 'Scheduled' and j.Arguments like '%' + @TenantName +'%'",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.ApiWithNoUpdate
                });
                // Scheduled jobs of one robot and tenant. The robot test ':' + @RobotId + ',' is
                // the same as in ScheduledJobQuery, so @RobotId must be text and '12' does not
                // match ':112,'. The only difference from that report is that the NOLOCK hints are
                // absent.
                context.Reports.Add(new Report()
                {
                    Name = "ScheduledJobCalendarListQueryWithRobotId",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "RobotId,TenantName",
                    Query = @"select j.Id, j.InvocationData, j.Arguments, s.Data from [Ghost_Organization].[Hangfire].Job j inner join [Ghost_Organization].[Hangfire].State s on s.JobId = j.Id
 where StateName = 'Scheduled' and j.Arguments like '%:' + @RobotId + ',%' and j.Arguments like '%' + @TenantName +'%'",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.ApiWithNoUpdate
                });
                // Every recurring job of a tenant with its cron expression. Value must begin with
                // 'RobotId:' for any robot and contain 'TenantName:' + @TenantName. Set and Hash
                // rows are paired exactly as in PeriodicJobQuery.
                context.Reports.Add(new Report()
                {
                    Name = "RecurringJobCalendarListQuery",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "TenantName",
                    Query = @"SELECT HFS.[Value],HFH.[Value] AS Cron
FROM [Ghost_Organization].[Hangfire].[Set] AS HFS
WITH(NOLOCK) ,[Ghost_Organization].[Hangfire].[Hash] AS HFH WITH(NOLOCK)
WHERE 1=1
AND HFH.[Key] = 'recurring-job:' + HFS.[Value]
AND HFS.[Key] like '%recurring-jobs%'
AND HFH.[Field] = 'Cron'
AND HFS.[Value] like 'RobotId:%'
AND HFS.[Value] like '%TenantName:' + @TenantName + '%'",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.ApiWithNoUpdate
                });
                // Recurring jobs of one robot and tenant. The conditions are those of
                // PeriodicJobQuery in a different order, so the two return the same rows for the
                // same inputs.
                context.Reports.Add(new Report()
                {
                    Name = "RecurringJobCalendarListQueryWithRobotId",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "RobotId,TenantName",
                    Query = @"SELECT HFS.[Value],HFH.[Value] AS Cron
FROM [Ghost_Organization].[Hangfire].[Set] AS HFS
WITH(NOLOCK) ,[Ghost_Organization].[Hangfire].[Hash] AS HFH WITH(NOLOCK)
WHERE 1=1
AND HFH.[Key] = 'recurring-job:' + HFS.[Value]
AND HFS.[Key] like '%recurring-jobs%'
AND HFH.[Field] = 'Cron'
AND HFS.[Value] like 'RobotId:' +@RobotId + '-%'
AND HFS.[Value] like '%TenantName:' + @TenantName + '%'",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.ApiWithNoUpdate
                });
                // Reads RobotActions of Type 'Error' in range. @ScenarioId 0 covers all scenarios;
                // both branches must keep the filter in the inner and the outer query. H sums
                // errors per tag, scenario and day. Each outer row shows its own count and its
                // share of its tag's total: 2 of 8 gives 25.00. CONVERT to DATE ignores style 108 and
                // just drops the time. CONVERT(CHAR(8), x, 108) gives zero-padded hh:mi:ss text,
                // so MAX returns the latest time in the group.
                context.Reports.Add(new Report()
                {
                    Name = "Bir Senaryonun Hata Raporu",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "ScenarioId,StartDate,EndDate",
                    Query = @"SET DATEFORMAT dmy 
IF(@ScenarioId = 0) 
	Select H.EtiketAdi [Etiket Adı], S.Name [Senaryo Adı],R.Name [Robot Sicili],S.Id [Senaryo Id], CONVERT(DATE,RA.InsertedDate,108) AS [Hata Alınan Tarih], MAX(CONVERT(CHAR(8),RA.InsertedDate,108)) AS [Hata Alınan Saat],RA.Description AS [Hata Detayı] , Count(*) [İlgili Hata Sayısı], H.totalErrorByDay [Toplam Hata Sayısı], CAST((COUNT(*)) * 100 / h.totalErrorByDay as decimal(10,2)) [Hata Oranı(%)], (CASE S.IsActive WHEN 1 THEN 'Aktif' ELSE 'Pasif' END) AS [Senaryo Durumu]
from RobotActions AS RA WITH(NOLOCK) INNER JOIN Scenarios AS S WITH(NOLOCK) ON S.Id=RA.ScenarioId 
INNER JOIN Robots AS R WITH(NOLOCK) ON R.Id = RA.Robot_Id 
INNER JOIN TagRobots TR ON TR.Robot_Id=R.Id 
INNER JOIN TAGS AS T WITH(NOLOCK) ON T.Id = TR.Tag_Id 
INNER JOIN (select TEMP.EtiketAdi, TEMP.SenaryoId,TEMP.HataAlinanTarih,SUM(TEMP.ilgilihata) totalErrorByDay from (Select TT.Name EtiketAdi, S.Name SenaryoAdi,R.Name RobotSicili,S.Id SenaryoId,CONVERT(DATE,RA.InsertedDate,108) AS HataAlinanTarih, MAX(CONVERT(CHAR(8),RA.InsertedDate,108)) AS HataAlinanSaat,RA.Description AS HataDetayi,Count(*) ilgilihata from RobotActions AS RA WITH(NOLOCK) INNER JOIN Scenarios AS S WITH(NOLOCK) ON S.Id=RA.ScenarioId INNER JOIN Robots AS R WITH(NOLOCK) ON R.Id = RA.Robot_Id 
INNER JOIN TagRobots AS TR ON TR.Robot_Id=R.Id INNER JOIN Tags AS TT WITH(NOLOCK) ON TT.Id = TR.Tag_Id
 WHERE RA.Type='Error' AND RA.InsertedDate Between @StartDate AND @EndDate group by CONVERT(DATE,RA.InsertedDate,108), ra.Description,s.Name,r.Name,s.Id ,TT.Name ) as TEMP group by TEMP.HataAlinanTarih , TEMP.SenaryoId , TEMP.EtiketAdi) 
AS H ON H.SenaryoId = S.Id AND H.HataAlinanTarih = CONVERT(DATE,RA.InsertedDate,108) AND H.EtiketAdi = T.Name WHERE RA.Type='Error' AND RA.InsertedDate Between @StartDate AND @EndDate group by CONVERT(DATE,RA.InsertedDate,108), ra.Description,s.Name,r.Name,s.Id,H.totalErrorByDay, H.EtiketAdi,S.IsActive

ELSE 
Select H.EtiketAdi [Etiket Adı], S.Name [Senaryo Adı],R.Name [Robot Sicili],S.Id [Senaryo Id], CONVERT(DATE,RA.InsertedDate,108) AS [Hata Alınan Tarih], MAX(CONVERT(CHAR(8),RA.InsertedDate,108)) AS [Hata Alınan Saat],RA.Description AS [Hata Detayı] , Count(*) [İlgili Hata Sayısı], H.totalErrorByDay [Toplam Hata Sayısı], CAST((COUNT(*)) * 100 / h.totalErrorByDay as decimal(10,2)) [Hata Oranı(%)], (CASE S.IsActive WHEN 1 THEN 'Aktif' ELSE 'Pasif' END) AS [Senaryo Durumu]
from RobotActions AS RA WITH(NOLOCK) INNER JOIN Scenarios AS S WITH(NOLOCK) ON S.Id=RA.ScenarioId 
INNER JOIN Robots AS R WITH(NOLOCK) ON R.Id = RA.Robot_Id 
INNER JOIN TagRobots TR ON TR.Robot_Id=R.Id 
INNER JOIN TAGS AS T WITH(NOLOCK) ON T.Id = TR.Tag_Id 
INNER JOIN (select TEMP.EtiketAdi, TEMP.SenaryoId,TEMP.HataAlinanTarih,SUM(TEMP.ilgilihata) totalErrorByDay from (Select TT.Name EtiketAdi, S.Name SenaryoAdi,R.Name RobotSicili,S.Id SenaryoId,CONVERT(DATE,RA.InsertedDate,108) AS HataAlinanTarih, MAX(CONVERT(CHAR(8),RA.InsertedDate,108)) AS HataAlinanSaat,RA.Description AS HataDetayi,Count(*) ilgilihata from RobotActions AS RA WITH(NOLOCK) INNER JOIN Scenarios AS S WITH(NOLOCK) ON S.Id=RA.ScenarioId INNER JOIN Robots AS R WITH(NOLOCK) ON R.Id = RA.Robot_Id 
INNER JOIN TagRobots AS TR ON TR.Robot_Id=R.Id INNER JOIN Tags AS TT WITH(NOLOCK) ON TT.Id = TR.Tag_Id
 WHERE RA.Type='Error' AND RA.InsertedDate Between @StartDate AND @EndDate AND RA.ScenarioId = @ScenarioId group by CONVERT(DATE,RA.InsertedDate,108), ra.Description,s.Name,r.Name,s.Id ,TT.Name ) as TEMP group by TEMP.HataAlinanTarih , TEMP.SenaryoId , TEMP.EtiketAdi) 
AS H ON H.SenaryoId = S.Id AND H.HataAlinanTarih = CONVERT(DATE,RA.InsertedDate,108) AND H.EtiketAdi = T.Name WHERE RA.Type='Error' AND RA.InsertedDate Between @StartDate AND @EndDate AND RA.ScenarioId = @ScenarioId group by CONVERT(DATE,RA.InsertedDate,108), ra.Description,s.Name,r.Name,s.Id,H.totalErrorByDay, H.EtiketAdi,S.IsActive",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.Api

                });
                // Daily detail for runs inserted in range. MAIN groups runs by tag name, scenario,
                // robot and day, so a robot with two listed tags gives two rows for the same runs.
                // OrtalamaIslemSuresi averages, per run, the seconds from StartDate to EndDate
                // divided by SuccessProcessCount, using 0 when that count is 0. ACT attaches the
                // robot's RobotActions for that scenario, and only actions on the row's day are
                // counted. Manual counts 'Trigger'; scheduled is 'Run' minus 'Trigger', so 5 runs
                // and 2 triggers give 2 and 3.
                context.Reports.Add(new Report()
                {
                    Name = "Robotlar Detay Raporu",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "SelectedTags,StartDate,EndDate",
                    Query = @"SET DATEFORMAT dmy
SELECT EtiketBilgisi as [Etiket Bilgisi],SenaryoAdi as [Senaryo Adı],RobotAdi as [Robot Adı], TerminalAdi as [Terminal Adı],CalistigiTarih as [Çalışma Günü],TaskAdeti as [Task Adedi],SonÇalışmaZamanı as [Son Çalışma Zamanı], [ToplamÇalışmaSüresi(dk)] as [Toplam Çalışma Süresi(dk)],RobotÇalışmaSayısı as [Robot Çalışma Sayısı],HataSayısı as [Hata Sayısı], 
SUM(CASE WHEN ACT.Tip='Trigger' and CalistigiTarih = CONVERT(VARCHAR(10), ACT.InsertedDate, 111) THEN 1 ELSE 0 END) AS [Günlük Manuel Tetikleme], 
(SUM(CASE WHEN ACT.Tip='Run' and CalistigiTarih = CONVERT(VARCHAR(10), ACT.InsertedDate, 111) THEN 1 ELSE 0 END) -SUM(CASE WHEN ACT.Tip='Trigger' and CalistigiTarih = CONVERT(VARCHAR(10), ACT.InsertedDate, 111) THEN 1 ELSE 0 END)) AS [Günlük Schedule Tetikleme],
CAST(100*(CONVERT(Decimal, RobotÇalışmaSayısı-HataSayısı)/ISNULL(CONVERT(decimal, RobotÇalışmaSayısı),1)) as decimal(10,2)) as [Başarı Oranı(%)],
AVG(OrtalamaIslemSuresi) as [Ortalama İşlem Süresi],
(CASE [RobotDurumu] WHEN 1 THEN 'Aktif' ELSE 'Pasif' END)AS [Robot Durumu]
FROM(
SELECT T.Name AS EtiketBilgisi,S.Id SenaryoId,S.Name AS SenaryoAdi,R.Id AS RobotId,R.Name as RobotAdi,R.Machine AS TerminalAdi,cast(RST.InsertedDate AS DATE) CalistigiTarih, CONVERT(CHAR(8),MAX(RST.EndDate),108) as SonÇalışmaZamanı, CAST((SUM(CASE WHEN ((cast(RST.EndDate AS DATE) = cast(RST.InsertedDate AS DATE)) OR (RST.InsertedDate < RST.EndDate)) THEN DATEDIFF(S,RST.InsertedDate,RST.ENDDATE) 
ELSE 0 END)*1.0/60) AS decimal(10,2)) AS [ToplamÇalışmaSüresi(dk)], 
Count(RST.Robot_Id) AS RobotÇalışmaSayısı, SUM(RST.SuccessProcessCount) AS TaskAdeti, SUM(CASE RST.IsError WHEN 1 THEN 1 ELSE 0 END) AS HataSayısı,
AVG(CASE WHEN RST.SuccessProcessCount =0 THEN 0 ELSE DATEDIFF(s,StartDate,EndDate)/RST.SuccessProcessCount END) AS OrtalamaIslemSuresi, 
R.IsActive AS [RobotDurumu]
FROM RobotScenarioTransactions RST WITH(NOLOCK)
INNER JOIN Robots R WITH(NOLOCK) ON R.Id = RST.Robot_Id AND RST.InsertedDate Between @StartDate AND @EndDate
INNER JOIN TagRobots TR ON TR.Robot_Id=R.Id
INNER JOIN Tags T WITH(NOLOCK) ON T.Id = TR.Tag_Id AND ',' + @SelectedTags + ',' like '%,' + CONVERT(VARCHAR(10), TR.Tag_Id) + ',%' 
INNER JOIN Scenarios S WITH(NOLOCK) ON S.Id = RST.Scenario_Id
GROUP BY T.Name,S.Id,S.Name,R.Id,R.Name,R.Machine,cast(RST.InsertedDate as date),R.IsActive
) AS MAIN
LEFT JOIN
(
SELECT RA.Robot_Id,RA.ScenarioId,RA.Type As Tip , RA.InsertedDate
from RobotActions RA WITH(NOLOCK)
WHERE RA.InsertedDate Between @StartDate AND @EndDate
) AS ACT ON ACT.Robot_Id = MAIN.RobotId AND ACT.ScenarioId = MAIN.SenaryoId
GROUP BY EtiketBilgisi,SenaryoAdi,RobotAdi,TerminalAdi,CalistigiTarih,TaskAdeti,SonÇalışmaZamanı,[ToplamÇalışmaSüresi(dk)],RobotÇalışmaSayısı,HataSayısı,[RobotDurumu]",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.Api

                });
                // Total money saved by scenarios run in range by robots with a selected tag. When
                // @SelectedTags is NULL, '0' or empty, every tag id is added to #TAG_LIST, so any
                // tagged robot qualifies. Per scenario, the query sums ExpectedProcessCost ×
                // SuccessProcessCount × ExpectedProcessTime / 60, reading NULLs as 0. The float
                // cast keeps the fraction, so cost 2, 30 successes and time 90 give 2 × 30 × 1.5 =
                // 90.00. EXISTS counts each run once. With no qualifying scenario, the final SUM
                // returns NULL.
                context.Reports.Add(new Report()
                {
                    Name = "MoneySavedDashboard",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "SelectedTags,StartDate,EndDate",
                    Query = @"
SELECT * INTO #TAG_LIST FROM STRING_SPLIT(@SelectedTags,',')

IF Isnull(@SelectedTags,'0')='0' or Isnull(@SelectedTags,'')=''
BEGIN
Insert Into #TAG_LIST
Select CONVERT(varchar,Isnull(Id,0)) From Tags
END
SET DATEFORMAT dmy
SELECT 
TotalMoneySaved as TotalMoneySaved
INTO #TEMP
FROM Scenarios S (NOLOCK)
INNER JOIN
(
        SELECT RST.Scenario_Id, 
        cast(sum(Isnull(R.ExpectedProcessCost,0) * Isnull(SuccessProcessCount,0) * (cast(Isnull(r.ExpectedProcessTime,0) as float)/60) ) as decimal(18,2)) as TotalMoneySaved
        from RobotScenarioTransactions RST (nolock)
	INNER JOIN Scenarios R (NOLOCK) ON R.Id = RST.Scenario_Id
	AND EXISTS (SELECT 1 FROM TagRobots TR
	LEFT JOIN Tags T on T.Id=TR.Tag_Id WHERE RST.Robot_Id=TR.Robot_Id AND T.Id IN (SELECT * FROM #TAG_LIST))
   where 
	RST.InsertedDate Between @StartDate AND @EndDate
	GROUP BY RST.Scenario_Id 
) AS RESULTS ON S.Id = RESULTS.Scenario_Id
Select sum(Isnull(tmp.TotalMoneySaved,0)) TotalMoneySaved from #TEMP tmp


DROP TABLE #TEMP
DROP TABLE #TAG_LIST",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.Portal
                });
                // Total hours saved. Per scenario, ExpectedProcessTime × SuccessProcessCount is
                // summed over runs in range by robots with a selected tag. The grand total is then
                // divided by 3600.00, so 7200 becomes 2. The tag list and fallback work as in
                // MoneySavedDashboard, but NULL factors are not replaced, so a NULL
                // ExpectedProcessTime leaves that product out of the SUM. No qualifying scenario
                // gives NULL. Any error inside the TRY, such as a tag item that is not a number,
                // makes the CATCH return a single 0.
                context.Reports.Add(new Report()
                {
                    Name = "TimeSaved",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "SelectedTags,StartDate,EndDate",
                    Query = @"BEGIN TRY
SELECT * INTO #TAG_LIST FROM STRING_SPLIT(@SelectedTags,',')

IF Isnull(@SelectedTags,'0')='0' or Isnull(@SelectedTags,'')=''
BEGIN
Insert Into #TAG_LIST
Select CONVERT(varchar,Id) From Tags
END
SET DATEFORMAT dmy
SELECT 
TotalTimeSaved
INTO #TEMP
FROM Scenarios S (NOLOCK)
INNER JOIN
(
SELECT RST.Scenario_Id,
			sum(R.ExpectedProcessTime * SuccessProcessCount) as TotalTimeSaved
        from RobotScenarioTransactions RST (nolock)
	INNER JOIN Scenarios R (NOLOCK) ON R.Id = RST.Scenario_Id
	AND EXISTS (SELECT 1 FROM TagRobots TR
	LEFT JOIN Tags T on T.Id=TR.Tag_Id WHERE RST.Robot_Id=TR.Robot_Id AND T.Id IN (SELECT * FROM #TAG_LIST))
   where 
	RST.InsertedDate Between @StartDate AND @EndDate
	GROUP BY RST.Scenario_Id 
) AS RESULTS ON S.Id = RESULTS.Scenario_Id
Select sum(tmp.TotalTimeSaved)/3600.00 TotalTimeSaved from #TEMP tmp

DROP TABLE #TEMP
DROP TABLE #TAG_LIST
END TRY
BEGIN CATCH
SELECT 0 AS TotalTimeSaved
END CATCH",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.Portal
                });

                // Whole hours of robot run time in range, for robots with a selected tag. #TEMP
                // holds per-robot sums of DATEDIFF(MINUTE, StartDate, EndDate), which skip runs
                // with NULL dates. The total is divided by 60 in integer arithmetic, so 125 and 50
                // minutes give 175 / 60 = 2. The tag list and fallback follow MoneySavedDashboard,
                // and EXISTS counts each run once. No qualifying run gives NULL.
                context.Reports.Add(new Report()
                {
                    Name = "Producitivity",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "SelectedTags,StartDate,EndDate",
                    Query = @"SET DATEFORMAT dmy

SELECT * INTO #TAG_LIST FROM STRING_SPLIT(@SelectedTags,',')

IF Isnull(@SelectedTags,'0')='0' or Isnull(@SelectedTags,'')=''
BEGIN
Insert Into #TAG_LIST
Select CONVERT(varchar,Id) From Tags
END
SELECT RST.Robot_Id,sum(DATEDIFF(MINUTE,RST.StartDate,RST.EndDate)) as total
INTO #TEMP
FROM [RobotScenarioTransactions] RST 
WHERE RST.InsertedDate Between @StartDate AND @EndDate
AND EXISTS (SELECT 1 FROM TagRobots TR WITH(NOLOCK) 
INNER JOIN Tags T WITH(NOLOCK) 
ON T.Id = TR.Tag_Id AND TR.Tag_Id IN (SELECT * FROM #TAG_LIST) WHERE TR.Robot_Id = RST.Robot_Id)
group by RST.Robot_Id
order by Robot_Id
Select Sum(Total)/60 Producitivity
from #TEMP
DROP TABLE #TAG_LIST
Drop Table #TEMP",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.Portal
                });
                // Average goal percentage across scenarios run in range by robots with a selected
                // tag. Each scenario's success total is divided by ExpectedDailyProcessCount ×
                // @DateDiff. When the expected count is 0 or NULL, it is divided by @DateDiff
                // alone. The result is only then multiplied by 100. If both sides are integers the
                // division truncates first, so 450 against 300 gives 1 × 100 = 100, not 150.
                // @DateDiff must be bound at run time, and 0 raises a divide-by-zero error. AVG
                // then averages the per-scenario values.
                context.Reports.Add(new Report()
                {
                    Name = "GoalOfYear",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "SelectedTags,StartDate,EndDate",
                    Query = @"SET DATEFORMAT dmy
SELECT * INTO #TAG_LIST FROM STRING_SPLIT(@SelectedTags,',')

IF Isnull(@SelectedTags,'0')='0' or Isnull(@SelectedTags,'')=''
BEGIN
Insert Into #TAG_LIST
Select CONVERT(varchar,Id) From Tags
END
select 
avg(GoalOfYear) GoalOfYear
From 
(SELECT RST.Scenario_Id,
sum(SuccessProcessCount)/ (case when ExpectedDailyProcessCount<> 0 then ExpectedDailyProcessCount
* @DateDiff else @DateDiff end) * 100 as GoalOfYear
from RobotScenarioTransactions RST (nolock)
INNER JOIN Scenarios R (NOLOCK) ON R.Id = RST.Scenario_Id 
AND EXISTS (SELECT 1 FROM TagRobots TR
Inner join dbo.Tags T ON TR.Tag_Id = t.Id WHERE TR.Robot_Id = RST.Robot_Id AND T.Id IN (SELECT * FROM #TAG_LIST))
where 
RST.InsertedDate Between @StartDate AND @EndDate
GROUP BY RST.Scenario_Id,ExpectedDailyProcessCount) As Result
DROP TABLE #TAG_LIST",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.Portal

                });
                // Top weekly hours saved per scenario. DATEDIFF from the '1/1/1900' literal,
                // divided by 7 and multiplied back, floors StartDate to a seven-day block; a run
                // 10 days after that base falls in the block starting at day 7. Hours are time ×
                // successes / 3600.00, so 120 × 90 gives 3.00. #TEMP1 sums positive totals per
                // scenario name and week as dd.MM.yyyy text. A row is kept only when its week is
                // in that scenario's top five and the scenario is in that week's top five.
                // CONVERT(DATETIME) reads the text day first because of SET DATEFORMAT dmy.
                context.Reports.Add(new Report()
                {
                    Name = "HourPerProcess",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "SelectedTags,StartDate,EndDate",
                    Query = @" SELECT * INTO #TAG_LIST FROM STRING_SPLIT(@SelectedTags,',')

IF Isnull(@SelectedTags,'0')='0' or Isnull(@SelectedTags,'')=''
BEGIN
Insert Into #TAG_LIST
Select CONVERT(varchar,Id) From Tags
END
SET DATEFORMAT dmy
SELECT 
TotalSaved,results.Name,StartDate
INTO #TEMP
FROM Scenarios S (NOLOCK)
INNER JOIN
(
        SELECT RST.Scenario_Id,r.Name,
		DATEADD(DD, CONVERT(INT, (DATEDIFF(DD, '1/1/1900', RST.StartDate)/7)) * 7, '1/1/1900') StartDate,
        sum(R.ExpectedProcessTime * SuccessProcessCount)/3600.00 as TotalSaved
        from RobotScenarioTransactions RST (nolock)
	INNER JOIN Scenarios R (NOLOCK) ON R.Id = RST.Scenario_Id
	WHERE  r.Id in (Select Scenario_Id from [ScenarioRobots] Where 
	Robot_Id IN (Select Robot_Id From TagRobots TR
	Where TR.Tag_Id IN (SELECT * FROM #TAG_LIST))) 
	AND RST.InsertedDate Between @StartDate AND @EndDate 
	GROUP BY RST.Scenario_Id,Name,StartDate ,CONVERT(INT, DATEDIFF(DD, '1/1/1900', StartDate)/7)
) AS RESULTS ON S.Id = RESULTS.Scenario_Id

Select tmp.Name as ScenerioName ,sum(tmp.TotalSaved) TotalSaved , 
FORMAT(StartDate,'dd.MM.yyyy') ProcessDate
INTO #TEMP1 from #TEMP tmp 
where TotalSaved>0
group by tmp.Name,FORMAT(StartDate,'dd.MM.yyyy')
order by CONVERT(DATETIME, FORMAT(StartDate,'dd.MM.yyyy')) desc ,Name

SELECT ScenerioName, convert(decimal(10,2),TotalSaved) TotalSaved,ProcessDate FROM #TEMP1 tmp WHERE tmp.ProcessDate IN
    ( SELECT TOP 5 tmp1.ProcessDate
     FROM #TEMP1 tmp1
	WHERE tmp1.ScenerioName = tmp.ScenerioName
      ORDER BY tmp1.TotalSaved DESC
	)
and
	tmp.ScenerioName IN
    ( SELECT TOP 5 tmp1.ScenerioName
     FROM #TEMP1 tmp1
	WHERE tmp1.ProcessDate = tmp.ProcessDate and  tmp1.TotalSaved>0
      ORDER BY tmp1.TotalSaved DESC
	)
	order by CONVERT(DATETIME, ProcessDate)

DROP TABLE #TEMP
DROP TABLE #TEMP1
DROP TABLE #TAG_LIST",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.Portal
                });
                // Top five scenario names by money saved in range. A scenario qualifies through
                // ScenarioRobots when it is linked to a robot with a selected tag, and then all of
                // its runs in range count. The amount is ExpectedProcessCost × SuccessProcessCount
                // × ExpectedProcessTime / 60 with float division, without NULL replacement. #TEMP
                // rows with totals of 0, less or NULL are dropped before summing by name, so two
                // scenarios with the same name merge. Ties at fifth place are cut without a fixed
                // order.
                context.Reports.Add(new Report()
                {
                    Name = "MoneyPerProcess",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "SelectedTags,StartDate,EndDate",
                    Query = @" SELECT * INTO #TAG_LIST FROM STRING_SPLIT(@SelectedTags,',')

IF Isnull(@SelectedTags,'0')='0' or Isnull(@SelectedTags,'')=''
BEGIN
Insert Into #TAG_LIST
Select CONVERT(varchar,Id) From Tags
END
SET DATEFORMAT dmy
SELECT 
TotalSaved,results.Name,StartDate
INTO #TEMP
FROM Scenarios S (NOLOCK)
INNER JOIN
(
        SELECT RST.Scenario_Id,r.Name,RST.StartDate,
        CAST(sum(R.ExpectedProcessCost * SuccessProcessCount * (cast(r.ExpectedProcessTime as float)/60)) as decimal(18,2) ) as TotalSaved
        from RobotScenarioTransactions RST (nolock)
	INNER JOIN Scenarios R (NOLOCK) ON R.Id = RST.Scenario_Id
	WHERE  r.Id in (Select Scenario_Id from [ScenarioRobots] Where  
Robot_Id IN (Select TR.Robot_Id From dbo.TagRobots TR 
Where TR.Tag_Id IN (SELECT * FROM #TAG_LIST)))
	AND RST.InsertedDate Between @StartDate AND @EndDate 
	GROUP BY RST.Scenario_Id,Name,StartDate
) AS RESULTS ON S.Id = RESULTS.Scenario_Id
Select top 5 tmp.Name as ScenerioName ,sum(tmp.TotalSaved) TotalSaved
 from #TEMP tmp 
 where TotalSaved>0
group by tmp.Name
order by TotalSaved desc
DROP TABLE #TEMP
DROP TABLE #TAG_LIST",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.Portal

                });
                // Daily robot performance per selected tag, robot, scenario and day, for runs
                // inserted in range. Every tag of a robot is joined, but the LEFT JOIN to Tags
                // fills a name only for tags in @SelectedTags. Rows for other tags collapse into a
                // NULL TagName group that the outer WHERE removes, so each selected tag's row
                // counts each run once while tag names differ. RobotRunTime is seconds × 1.0 / 60,
                // so 90 seconds give 1.5 minutes, and runs with a NULL StartDate or EndDate add
                // nothing.
                context.Reports.Add(new Report()
                {
                    Name = "Robot Performans Verileri",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "StartDate,EndDate,SelectedTags",
                    Query = @" SET DATEFORMAT dmy
SELECT * FROM (
SELECT SUM(DATEDIFF(S, [StartDate],[EndDate])*1.0/60) as RobotRunTime, t.Name as TagName ,rst.Robot_Id,r.Name as RobotName, (CASE R.IsActive WHEN 1 THEN 'Aktif' ELSE 'Pasif' END) AS [Robot Durumu], convert ( date,rst.InsertedDate) as StartDate,s.Name as ScenarioName, count (TR.Robot_Id) as NumberOfRun,
SUM ( SuccessProcessCount) as 'Task Sayisi'
FROM [dbo].[RobotScenarioTransactions] rst WITH(NOLOCK)
INNER join Robots r WITH(NOLOCK) on r.Id=rst.Robot_Id
INNER JOIN TagRobots TR ON TR.Robot_Id=r.Id
left join Tags t  WITH(NOLOCK) on t.Id=TR.Tag_Id and ',' + @SelectedTags + ',' like '%,' + Convert(varchar(10), TR.Tag_Id) + ',%' 
Left join Scenarios s WITH(NOLOCK) on s.Id=rst.Scenario_Id 
where RST.InsertedDate Between @StartDate AND @EndDate
group by t.Name , RST.Robot_Id,r.Name, convert ( date,rst.InsertedDate),s.Name,r.IsActive
) AS TEMP WHERE TEMP.TagName IS NOT NULL",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.Api

                });
                // Users assigned to robots that carry a selected tag. @RobotId 0 lists every such
                // robot; any other value lists only that robot. The DISTINCT subquery yields each
                // robot once, so a robot with several selected tags does not repeat its users. The
                // robot name gets ' (Aktif)' or ' (Pasif)' from IsActive. Robots with no
                // RobotUsers row are left out, and AdSoyad is NULL when either name part is NULL.
                context.Reports.Add(new Report()
                {
                    Name = "Robot Kullanıcı Raporu",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "SelectedTags,RobotId",
                    Query = @"IF(@RobotId = 0)
SELECT R.[Id] as RobotId 
		,(CASE WHEN R.IsActive = 1 THEN r.Name+' (Aktif)' Else r.Name+' (Pasif)' end) as RobotAdı
		,U.UserName AS SICIL
        ,U.FirstName+ ' '+U.LastName AS AdSoyad  
FROM Robots AS R WITH(NOLOCK) 
INNER JOIN (SELECT DISTINCT TR.Robot_Id FROM TagRobots TR 
INNER JOIN Tags AS T WITH(NOLOCK) ON TR.Tag_Id = T.Id AND ',' + @SelectedTags + ',' like '%,' + CONVERT(VARCHAR(10), TR.Tag_Id) + ',%') AS TR ON TR.Robot_Id=R.Id 
INNER JOIN RobotUsers AS RU WITH(NOLOCK) ON RU.Robot_Id = R.Id 
INNER JOIN Users AS U WITH(NOLOCK) ON U.Id = RU.User_Id

ELSE 

SELECT R.[Id] as RobotId 
		,(CASE WHEN R.IsActive = 1 THEN r.Name+' (Aktif)' Else r.Name+' (Pasif)' end) as RobotAdı
		,U.UserName AS SICIL
        ,U.FirstName+ ' '+U.LastName AS AdSoyad  
FROM Robots AS R WITH(NOLOCK) 
INNER JOIN (SELECT DISTINCT TR.Robot_Id FROM TagRobots TR 
INNER JOIN Tags AS T WITH(NOLOCK) ON TR.Tag_Id = T.Id AND ',' + @SelectedTags + ',' like '%,' + CONVERT(VARCHAR(10), TR.Tag_Id) + ',%') AS TR ON TR.Robot_Id=R.Id 
INNER JOIN RobotUsers AS RU WITH(NOLOCK) ON RU.Robot_Id = R.Id 
INNER JOIN Users AS U WITH(NOLOCK) ON U.Id = RU.User_Id
WHERE R.Id = @RobotId",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.Api

                });
                // Users assigned to scenarios, skipping users with IsDeleted set. @ScenarioId 0
                // lists every scenario; any other value lists just that one. The first branch
                // filters deleted users in WHERE and the second in the join, and with inner joins
                // both give the same rows. Scenarios without users are left out, and no tag filter
                // applies.
                context.Reports.Add(new Report()
                {
                    Name = "Senaryo Kullanıcı Raporu",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "ScenarioId",
                    Query = @"IF(@ScenarioId = 0)
SELECT S.Id AS SenaryoId
        ,S.Name AS SenaryoAdi
        ,U.UserName AS SicilNo
        ,U.FirstName + ' ' + U.LastName AS AdiSoyadi
FROM Scenarios AS S WITH(NOLOCK) 
INNER JOIN ScenarioUsers AS SU WITH(NOLOCK) ON SU.Scenario_Id = S.Id 
INNER JOIN Users AS U WITH(NOLOCK) ON U.Id = SU.User_Id
where U.IsDeleted = 0
ELSE 
SELECT S.Id AS SenaryoId
        ,S.Name AS SenaryoAdi
        ,U.UserName AS SicilNo
        ,U.FirstName + ' ' + U.LastName AS AdiSoyadi
FROM Scenarios AS S WITH(NOLOCK) 
INNER JOIN ScenarioUsers AS SU WITH(NOLOCK) ON SU.Scenario_Id = S.Id 
INNER JOIN Users AS U WITH(NOLOCK) ON U.Id = SU.User_Id and U.IsDeleted = 0
WHERE S.Id = @ScenarioId",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.Api

                });
                // Robots with a selected tag and the scenarios ScenarioRobots links them to.
                // @ScenarioId 0 covers every scenario; any other value covers only that one. One
                // row comes back per selected tag of the robot and per linked scenario, so a robot
                // with two selected tags on one scenario appears twice. Scenario names carry '
                // (Aktif)' or ' (Pasif)', and the last column gives the robot's state as a word.
                context.Reports.Add(new Report()
                {
                    Name = "Bir Senaryoya Ait Robotlar",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "SelectedTags,ScenarioId",
                    Query = @"IF(@ScenarioId = 0)
SELECT T.Name AS EtiketAdi
        ,SR.Scenario_Id AS SenaryoId
        ,(CASE WHEN S.IsActive = 1 THEN S.Name+' (Aktif)' ELSE S.Name+' (Pasif)' END) AS SenaryoAdi
        ,R.Id AS RobotId
        ,R.Name AS RobotAdi
        ,(CASE WHEN R.IsActive = 1 THEN 'Aktif' ELSE 'Pasif' END) as RobotDurumu 
FROM Robots AS R WITH(NOLOCK) 
INNER JOIN TagRobots TR ON TR.Robot_Id=R.Id 
INNER JOIN Tags AS T ON TR.Tag_Id = T.Id AND ',' + @SelectedTags + ',' like '%,' + CONVERT(VARCHAR(10), TR.Tag_Id) + ',%' 
INNER JOIN ScenarioRobots AS SR ON R.Id = SR.Robot_Id 
INNER JOIN Scenarios AS S ON SR.Scenario_Id = S.Id

ELSE 

SELECT T.Name AS EtiketAdi
        ,SR.Scenario_Id AS SenaryoId
        ,(CASE WHEN S.IsActive = 1 THEN S.Name+' (Aktif)' ELSE S.Name+' (Pasif)' END) AS SenaryoAdi
        ,R.Id AS RobotId
        ,R.Name AS RobotAdi
        ,(CASE WHEN R.IsActive = 1 THEN 'Aktif' ELSE 'Pasif' END) as RobotAktifMi
FROM Robots AS R WITH(NOLOCK) 
INNER JOIN TagRobots TR ON TR.Robot_Id=R.Id 
INNER JOIN Tags AS T ON TR.Tag_Id = T.Id AND ',' + @SelectedTags + ',' like '%,' + CONVERT(VARCHAR(10), TR.Tag_Id) + ',%'
INNER JOIN ScenarioRobots AS SR ON R.Id = SR.Robot_Id 
INNER JOIN Scenarios AS S ON SR.Scenario_Id = S.Id 
AND S.Id = @ScenarioId",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.Api

                });
                // The same robot-scenario pairs, seen from the robot side. @RobotId 0 covers every
                // robot with a selected tag; any other value covers only that robot, filtered in
                // WHERE. Robot and scenario names both carry their active state as a suffix, and
                // Senaryo Durumu shows the scenario's state on its own. Rows repeat per selected
                // tag, as in the scenario-side report.
                context.Reports.Add(new Report()
                {
                    Name = "Bir Robota Ait Senaryolar",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "SelectedTags,RobotId",
                    Query = @"IF(@RobotId = 0)
SELECT T.Name AS EtiketAdi
        ,R.Id AS RobotId
        ,(CASE WHEN R.IsActive = 1 THEN R.Name+' (Aktif)' ELSE R.Name+' (Pasif)' END) AS RobotAdi
        ,SR.Scenario_Id AS SenaryoId
        ,(CASE WHEN S.IsActive = 1 THEN S.Name+' (Aktif)' ELSE S.Name+' (Pasif)' END) AS SenaryoAdi
        ,(CASE WHEN S.IsActive = 1 THEN 'Aktif' ELSE 'Pasif' END) as 'Senaryo Durumu'
FROM Robots AS R WITH(NOLOCK) 
INNER JOIN TagRobots TR ON TR.Robot_Id=R.Id 
INNER JOIN Tags AS T ON TR.Tag_Id = T.Id AND ',' + @SelectedTags + ',' like '%,' + CONVERT(VARCHAR(10), TR.Tag_Id) + ',%'
INNER JOIN ScenarioRobots AS SR ON R.Id = SR.Robot_Id 
INNER JOIN Scenarios AS S ON SR.Scenario_Id = S.Id

ELSE 

SELECT T.Name AS EtiketAdi
        ,R.Id AS RobotId
        ,(CASE WHEN R.IsActive = 1 THEN R.Name+' (Aktif)' ELSE R.Name+' (Pasif)' END) AS RobotAdi
        ,SR.Scenario_Id AS SenaryoId
        ,(CASE WHEN S.IsActive = 1 THEN S.Name+' (Aktif)' ELSE S.Name+' (Pasif)' END) AS SenaryoAdi
        ,(CASE WHEN S.IsActive = 1 THEN 'Aktif' ELSE 'Pasif' END) as 'Senaryo Durumu'
FROM Robots AS R WITH(NOLOCK) 
INNER JOIN TagRobots TR ON TR.Robot_Id=R.Id 
INNER JOIN Tags AS T ON TR.Tag_Id = T.Id AND ',' + @SelectedTags + ',' like '%,' + CONVERT(VARCHAR(10), TR.Tag_Id) + ',%'
INNER JOIN ScenarioRobots AS SR ON R.Id = SR.Robot_Id 
INNER JOIN Scenarios AS S ON SR.Scenario_Id = S.Id
WHERE R.Id = @RobotId",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.Api

                });
                // Number of scenarios that had at least one run in range with SuccessProcessCount
                // above 0. Only scenarios with ExpectedProcessCost above 0 that are linked through
                // ScenarioRobots to a robot with a selected tag are counted. #TEMP gets one row
                // per scenario, and the final COUNT counts those rows, so the result is 0, not
                // NULL, when none qualify. A NULL ExpectedProcessCost fails the > 0 test.
                context.Reports.Add(new Report()
                {
                    Name = "ScenerioCount",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "SelectedTags,StartDate,EndDate",
                    Query = @"SELECT * INTO #TAG_LIST FROM STRING_SPLIT(@SelectedTags,',')
IF Isnull(@SelectedTags, '0')= '0' or Isnull(@SelectedTags, '')= ''
BEGIN
Insert Into #TAG_LIST
Select CONVERT(varchar, Id) From Tags
END
SET DATEFORMAT dmy
SELECT Scenario_Id, ScenerioCount INTO #TEMP FROM Scenarios S (NOLOCK)
INNER JOIN(
SELECT RST.Scenario_Id, count(Scenario_Id) as ScenerioCount from RobotScenarioTransactions RST (nolock)
INNER JOIN Scenarios R(NOLOCK) ON R.Id = RST.Scenario_Id
WHERE r.Id in(
Select Scenario_Id from [ScenarioRobots] Where
Robot_Id IN(Select Id From [Robots] Rbt
INNER JOIN TagRobots TR on Rbt.Id=TR.Robot_Id Where TR.Tag_Id IN(
SELECT * FROM #TAG_LIST)))
and r.ExpectedProcessCost > 0
and SuccessProcessCount > 0
AND RST.InsertedDate Between @StartDate AND @EndDate
GROUP BY RST.Scenario_Id) AS RESULTS ON S.Id = RESULTS.Scenario_Id
Select count(tmp.ScenerioCount)ScenerioCount from #TEMP tmp
DROP TABLE #TEMP
DROP TABLE #TAG_LIST",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.Portal
                });

                // Number of distinct robot names with runs in range whose robot carries a selected
                // tag. The WHERE on TR.Tag_Id rejects the NULL rows the LEFT JOIN would keep, so
                // robots without tags drop out. Grouping is by Rbt.Name, so two robot rows sharing
                // a name count once, and the outer count(1) gives 0 when no group exists. The tag
                // list and fallback follow MoneySavedDashboard.
                context.Reports.Add(new Report()
                {
                    Name = "RobotCount",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "SelectedTags,StartDate,EndDate",
                    Query = @" SELECT * INTO #TAG_LIST FROM STRING_SPLIT(@SelectedTags,',')

IF Isnull(@SelectedTags, '0')= '0' or Isnull(@SelectedTags, '')= ''
BEGIN
Insert Into #TAG_LIST
Select CONVERT(varchar, Id) From Tags
END
SET DATEFORMAT dmy
select count(1)
RobotCount from(
SELECT rbt.Name ,
	
        count(rbt.Name) as RobotCount
        from RobotScenarioTransactions RST (nolock)
	INNER JOIN Robots Rbt (NOLOCK) ON Rbt.Id = RST.Robot_Id
	LEFT JOIN TagRobots TR on Rbt.Id=TR.Robot_Id
	Where TR.Tag_Id IN (SELECT * FROM #TAG_LIST)
	AND RST.InsertedDate Between @StartDate AND @EndDate 
	GROUP BY Rbt.Name) as A

	DROP TABLE #TAG_LIST


				",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.Portal
                });
                // Weekly hours saved per scenario and tag, without the top-five filter of
                // HourPerProcess. Each run is joined to every tag its robot carries and kept for
                // each tag in #TAG_LIST, so a run whose robot holds two selected tags adds its
                // hours to two rows. Weeks use the same seven-day flooring from the '1/1/1900'
                // base. Output hours are cast to decimal(10,2), only positive totals are shown,
                // and rows are ordered newest week first, then by scenario name.
                context.Reports.Add(new Report()
                {
                    Name = "HourPerProcessAll",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "SelectedTags,StartDate,EndDate",
                    Query = @"
SET DATEFORMAT dmy
SELECT * INTO #TAG_LIST FROM STRING_SPLIT(@SelectedTags,',')

IF Isnull(@SelectedTags,'0')='0' or Isnull(@SelectedTags,'')=''
BEGIN
Insert Into #TAG_LIST
Select CONVERT(varchar,Id) From dbo.Tags
END
SELECT 
TotalSaved,results.Name,StartDate,TagName
INTO #TEMP
FROM Scenarios S (NOLOCK)
INNER JOIN
(
        SELECT RST.Scenario_Id,r.Name,
		DATEADD(DD, CONVERT(INT, (DATEDIFF(DD, '1/1/1900', RST.StartDate)/7)) * 7, '1/1/1900') StartDate,
        sum(R.ExpectedProcessTime * SuccessProcessCount)/3600.00 as TotalSaved, T.[Name] TagName
        from RobotScenarioTransactions RST (nolock)
	    INNER JOIN Scenarios R (NOLOCK) ON R.Id = RST.Scenario_Id
        INNER JOIN Robots RB on rb.Id = RST.Robot_Id
        INNER JOIN TagRobots TR ON TR.Robot_Id=RB.Id
        Inner join dbo.Tags T ON TR.Tag_Id = t.Id
	where RST.InsertedDate Between @StartDate AND @EndDate 
	AND T.Id IN (SELECT * FROM #TAG_LIST)
	GROUP BY RST.Scenario_Id,R.Name,StartDate ,CONVERT(INT, DATEDIFF(DD, '1/1/1900', StartDate)/7),T.Name
 ) AS RESULTS ON S.Id = RESULTS.Scenario_Id

Select tmp.Name as [Senaryo Adı], cast(sum(tmp.TotalSaved) as decimal(10,2)) as [Süre Tasarrufu (sa)] , 
FORMAT(StartDate,'dd.MM.yyyy') [Tarih] ,
 tmp.TagName As [Etiket] from #TEMP tmp 
where TotalSaved>0
group by tmp.Name,FORMAT(StartDate,'dd.MM.yyyy') ,tmp.TagName
order by CONVERT(DATETIME, FORMAT(StartDate,'dd.MM.yyyy')) desc ,Name

DROP TABLE #TEMP
DROP TABLE #TAG_LIST
				",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.Portal
                });
                // Money saved per scenario name and tag for runs in range, with no top-five cut.
                // As in HourPerProcessAll, each run counts once for each selected tag its robot
                // carries. The amount per group is ExpectedProcessCost × SuccessProcessCount ×
                // ExpectedProcessTime / 60 in float arithmetic, cast to decimal(18,2). #TEMP rows
                // with totals of 0, less or NULL are dropped before summing by name and tag, and
                // the result has no ORDER BY.
                context.Reports.Add(new Report()
                {
                    Name = "MoneyPerProcessAll",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "SelectedTags,StartDate,EndDate",
                    Query = @"SET DATEFORMAT dmy
SELECT * INTO #TAG_LIST FROM STRING_SPLIT(@SelectedTags,',')

IF Isnull(@SelectedTags,'0')='0' or Isnull(@SelectedTags,'')=''
BEGIN
Insert Into #TAG_LIST
Select CONVERT(varchar,Id) From Tags
END
SELECT 
TotalSaved,results.Name,StartDate, TagName
INTO #TEMP
FROM Scenarios S (NOLOCK)
INNER JOIN
(
        SELECT RST.Scenario_Id,r.Name,RST.StartDate,
        CAST(sum(R.ExpectedProcessCost * SuccessProcessCount * (cast(r.ExpectedProcessTime as float)/60)) as decimal(18,2) ) as TotalSaved, T.[Name] TagName
                from RobotScenarioTransactions RST (nolock)
                   INNER JOIN Scenarios R (NOLOCK) ON R.Id = RST.Scenario_Id
                   INNER JOIN Robots RB on rb.Id = RST.Robot_Id
                   INNER JOIN TagRobots TR ON TR.Robot_Id=RB.Id
                   Inner join dbo.Tags T ON TR.Tag_Id = t.Id
	where 
RST.InsertedDate Between @StartDate AND @EndDate AND T.Id IN (SELECT * FROM #TAG_LIST)
	GROUP BY RST.Scenario_Id,r.Name,StartDate,t.Name
) AS RESULTS ON S.Id = RESULTS.Scenario_Id
Select tmp.Name as [Senaryo Adı] , sum(tmp.TotalSaved) as [Finansal Tasarruf (₺)],
 tmp.TagName [Etiket] from #TEMP tmp 
where TotalSaved>0
group by tmp.Name ,TagName

DROP TABLE #TEMP
DROP TABLE #TAG_LIST
				",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.Portal
                });

                // Number of selected tags that saw at least one run in range from a robot carrying
                // them. #TEMP gets one row per such tag id, and the final COUNT counts those rows.
                // With tags 3, 5 and 8 selected and runs only from robots tagged 3 and 8, the
                // result is 2. Under the all-tags fallback, it counts every tag that any run in
                // range touched.
                context.Reports.Add(new Report()
                {
                    Name = "TagCount",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "SelectedTags,StartDate,EndDate",
                    Query = @"
SET DATEFORMAT dmy
SELECT * INTO #TAG_LIST FROM STRING_SPLIT(@SelectedTags,',')
IF Isnull(@SelectedTags,'0')='0' or Isnull(@SelectedTags,'')=''
BEGIN
Insert Into #TAG_LIST
Select CONVERT(varchar,Id) From Tags
END
SELECT 

 T.Id,count
	(1) as TagCount
	INTO #TEMP
        from [RobotScenarioTransactions] RST 
INNER JOIN TagRobots TR WITH(NOLOCK) 
ON TR.Robot_Id = RST.Robot_Id AND RST.InsertedDate Between @StartDate AND @EndDate
INNER JOIN Tags T WITH(NOLOCK) 
ON T.Id = TR.Tag_Id AND TR.Tag_Id IN (SELECT * FROM #TAG_LIST)
group by t.Id
Select count(TagCount) TagCount from #TEMP

DROP TABLE #TAG_LIST
Drop Table #TEMP


				",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.Portal
                });
                // Total SuccessProcessCount in range for robots with a selected tag. Sums are
                // built per robot in #TEMP and then added up, and the EXISTS test counts each run
                // once however many selected tags its robot holds. NULL counts are skipped, and no
                // qualifying run gives NULL rather than 0.
                context.Reports.Add(new Report()
                {
                    Name = "SuccessProcessCount",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "SelectedTags,StartDate,EndDate",
                    Query = @"
SET DATEFORMAT dmy
SELECT * INTO #TAG_LIST FROM STRING_SPLIT(@SelectedTags,',')
IF Isnull(@SelectedTags,'0')='0' or Isnull(@SelectedTags,'')=''
BEGIN
Insert Into #TAG_LIST
Select CONVERT(varchar,Id) From Tags
END
SELECT RST.Robot_Id,sum(SuccessProcessCount) as total
INTO #TEMP
FROM [RobotScenarioTransactions] RST 
WHERE RST.InsertedDate Between
@StartDate AND @EndDate
AND EXISTS (SELECT 1 FROM TagRobots TR WITH(NOLOCK) 
INNER JOIN Tags T WITH(NOLOCK) 
ON T.Id = TR.Tag_Id AND TR.Tag_Id IN (SELECT * FROM #TAG_LIST) WHERE TR.Robot_Id = RST.Robot_Id)
group by RST.Robot_Id
order by Robot_Id
Select Sum(Total) SuccessProcessCount from #TEMP

DROP TABLE #TAG_LIST
Drop Table #TEMP
				",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.Portal
                });
                // Returns a fixed set of columns from every Scenarios row, read with NOLOCK. The
                // query has no WHERE clause, so deleted and inactive scenarios are included.
                context.Reports.Add(new Report()
                {
                    Name = "Etiket Bazlı Senaryo Raporu",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "SelectedTags",
                    Query = @"SELECT [Id]
      ,[Name]
      ,[UpdatedUser]
      ,[UpdatedDate]
      ,[IsActive]
      ,[IsDeleted]
      ,[InsertedUser]
      ,[InsertedDate]
      ,[ActiveVersion]
      ,[Version]
      ,[LastPublishDate]
      ,[Tag_Id]
  FROM Scenarios with (NOLOCK)",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.Api

                });
                // Weekly hours saved per main tag. The batch declares its own @SelectedTags as
                // '0', so the fallback always fills #TAG_LIST with every tag id. Hours come
                // through TagScenarios, so a scenario's runs count under each tag linked to it,
                // and only tags with a NULL MainTag_Id are kept. ProcessDate is the week start as
                // dd.mm.yyyy text from style 104, and the ordering converts it back with the same
                // style. Only positive totals are returned. On any error, the CATCH returns one
                // row with an empty name and 0.0.
                context.Reports.Add(new Report()
                {
                    Name = "TagHourPerProcess",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "StartDate,EndDate",
                    Query = @"BEGIN TRY
SET DATEFORMAT dmy
declare @SelectedTags nvarchar(10) ='0'
SELECT * INTO #TAG_LIST FROM STRING_SPLIT(@SelectedTags,',')
IF Isnull(@SelectedTags,'0')='0' or Isnull(@SelectedTags,'')=''
BEGIN
Insert Into #TAG_LIST
Select CONVERT(varchar,Id) From Tags
END
SELECT * FROM (SELECT
TS.Tag_Id,T.Name AS TagName,CONVERT(VARCHAR(10),DATEADD(DD, CONVERT(VARCHAR(10), (DATEDIFF(DD, '1/1/1900', StartDate)/7),104)*7 , '1/1/1900'),104) as ProcessDate,
sum(S.ExpectedProcessTime * SuccessProcessCount)/3600.00 AS TotalSaved
FROM [dbo].Tags AS T
INNER JOIN [dbo].TagScenarios AS TS ON t.Id=TS.Tag_Id
INNER JOIN [dbo].Scenarios AS S ON S.Id=TS.Scenario_Id
INNER JOIN RobotScenarioTransactions RST (nolock) ON TS.Scenario_Id = RST.Scenario_Id  
WHERE TS.Scenario_Id in (Select Scenario_Id from [ScenarioRobots]
Where Robot_Id IN (Select TR.Robot_Id From [dbo].TagRobots TR
 Where TR.Tag_Id IN (SELECT * FROM #TAG_LIST))) AND RST.InsertedDate
   Between @StartDate AND @EndDate 
   AND T.MainTag_Id is null
 GROUP BY TS.Tag_Id,T.Name,
 CONVERT(VARCHAR(10), DATEDIFF(DD, '1/1/1900', StartDate)/7,104)) AS result
WHERE result.TotalSaved>0
 order by CONVERT(DATETIME,CONVERT(VARCHAR(10), result.ProcessDate, 104)) asc

DROP TABLE #TAG_LIST
END TRY
BEGIN CATCH
SELECT '' AS TagName, 0.0 TotalSaved, '01-01-1900' AS ProcessDate
END CATCH",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.Portal

                });
                // Money saved per main tag for runs in range, largest first. The local
                // @SelectedTags set to '0' again makes #TAG_LIST hold every tag id. Each run adds
                // ExpectedProcessCost × SuccessProcessCount × ExpectedProcessTime / 60 to every
                // tag that TagScenarios links to its scenario. The join to Tags keeps only tags
                // whose MainTag_Id is NULL. Rows with totals of 0, less or NULL are dropped before
                // summing per tag id and name. The output columns are ID, TagName and TotalSaved.
                context.Reports.Add(new Report()
                {
                    Name = "TagMoneyPerProcess",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "StartDate,EndDate",
                    Query = @"declare @SelectedTags nvarchar(10) ='0'
SELECT * INTO #TAG_LIST FROM STRING_SPLIT(@SelectedTags,',')

IF Isnull(@SelectedTags,'0')='0' or Isnull(@SelectedTags,'')=''
BEGIN
Insert Into #TAG_LIST
Select CONVERT(varchar,Id) From Tags
END
SET DATEFORMAT dmy
Select
RESULTS.Tag_Id,RESULTS.Name,RESULTS.TotalSaved
INTO #TAGTEMP
From
Tags T (NOLOCK)
INNER JOIN(
	SELECT R.Tag_Id,ts.Name,RST.StartDate,
        CAST(sum(S.ExpectedProcessCost * SuccessProcessCount * (cast(S.ExpectedProcessTime as float)/60)) as decimal(18,2) ) as TotalSaved
                from Tags as ts (nolock)
                   INNER JOIN TagScenarios R ON ts.Id=R.Tag_Id
                   INNER JOIN Scenarios S ON R.Scenario_Id=S.Id
                   INNER JOIN RobotScenarioTransactions RST (nolock) ON R.Scenario_Id = RST.Scenario_Id
	WHERE  r.Scenario_Id in (Select Scenario_Id from [ScenarioRobots]
Where Robot_Id IN (Select Rbt.Robot_Id From TagRobots Rbt Where Rbt.Tag_Id
IN (SELECT * FROM #TAG_LIST))) 
	AND RST.InsertedDate Between @StartDate AND @EndDate 
	GROUP BY R.Tag_Id,StartDate,ts.Name
) as RESULTS ON T.Id=RESULTS.Tag_Id and T.MainTag_Id is null
Select tmp.Tag_Id as ID,tmp.Name as TagName ,sum(tmp.TotalSaved) TotalSaved
 from #TAGTEMP tmp
where TotalSaved>0
group by tmp.Tag_Id,tmp.Name
order by TotalSaved desc

DROP TABLE #TAG_LIST
DROP TABLE #TAGTEMP",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.Portal
                });

                // One row per scenario and selected tag, for scenarios inserted in range. Every
                // TagScenarios link is joined, but the LEFT JOIN to Tags matches only selected
                // ids. Links to other tags get a NULL name and the outer WHERE removes them, so
                // scenarios without a selected tag vanish. AnaEtiket is the tag's own name when
                // MainTag_Id is NULL, and otherwise the name of the tag it points to: a tag with
                // MainTag_Id 2 shows the name of tag 2. The date range here tests the scenario's
                // InsertedDate.
                context.Reports.Add(new Report()
                {
                    Name = "Senaryolar Genel Özet Raporu",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "StartDate,EndDate,SelectedTags",
                    Query = @"SET DATEFORMAT dmy
SELECT * FROM (
SELECT
s.Id as 'Senaryo Id',
s.Name as 'Senaryo Adı',
s.InsertedDate as 'İlk Oluşturulma Tarihi',s.InsertedUser as 'İlk Oluşturan Kullanıcı', s.InsertedUserId 'İlk Oluşturan Kullanıcı Id', s.UpdatedDate as 'Son Güncelleme Tarihi',s.UpdatedUser 'Son Güncelleme Yapan Kullanıcı Adı',
s.UpdatedUserId 'Son Güncelleme Yapan Kullanici Id', CASE s.IsDeleted WHEN 1 THEN 'Evet' ELSE 'Hayır' END AS 'Senaryo Silinmiş mi' , s.ActiveVersion as 'Aktif Versiyon', s.Version as 'Versiyon', s.Description as 'Senaryo Açıklama', s.LastPublishDate as 'Senaryo Son Devreye Alım Tarihi', CASE s.IsActive WHEN 1 THEN 'Aktif' ELSE 'Pasif' END AS 'Senaryo Durumu',
t.Name as 'Ana Etiket-Etiket', CASE WHEN  t.MainTag_Id IS NULL THEN (SELECT [Name] FROM [Tags] where Id=t.Id)
ELSE (SELECT [Name]FROM[Tags] where Id=t.MainTag_Id) END
AS 'AnaEtiket',
s.ExpectedDailyProcessCount as 'Senaryo Tahmini Günlük İşlem Adedi',
s.ExpectedProcessCost as '1 Dakika Maliyeti',
s.ExpectedProcessTime as 'Bir İşlem İçin Geçen Süre'
FROM     Scenarios s with (nolock)
INNER JOIN TagScenarios TS ON TS.Scenario_Id=S.Id
LEFT JOIN Tags t ON t.Id=TS.Tag_Id and 
',' + @SelectedTags + ',' like '%,' + Convert(varchar(10), TS.Tag_Id) + ',%'
) AS TEMP
WHERE TEMP.[Ana Etiket-Etiket] IS NOT NULL and TEMP.[İlk Oluşturulma Tarihi] Between @StartDate AND @EndDate
",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.Api

                });

                // Scenario usage per assigned user and selected tag. It works like the general
                // scenario summary but is joined through ScenarioUsers to Users. Each row pairs
                // one user with one selected tag, and scenarios with no users are left out. The
                // main-tag name is resolved the same way, and the range again tests the scenario's
                // InsertedDate.
                context.Reports.Add(new Report()
                {
                    Name = "Senaryolar Kullanım Raporu",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "SelectedTags,StartDate,EndDate",
                    Query = @"SET DATEFORMAT dmy
SELECT * FROM( SELECT s.Id as SenaryoId, s.Name as SenaryoAdi, s.InsertedDate as SenaryoInsertedDate,s.UpdatedDate as SenaryoUpdatedDate,
s.LastPublishDate as 'Senaryo Last Update',  U.UserName, U.FirstName,U.LastName, CASE s.IsActive  
    WHEN 1 THEN 'Aktif' 
    ELSE 'Pasif' END AS [Senaryo Durumu], t.Name as 'AnaEtiket/Etiket', CASE WHEN  t.MainTag_Id IS NULL THEN (SELECT Name FROM [Tags] where Id=t.Id)
	ELSE (SELECT Name FROM [Tags] where Id=t.MainTag_Id) END
	AS 'AnaEtiket',
 s.ExpectedDailyProcessCount as 'Senaryo Tahmini günlük işlem adedi',
  s.ExpectedProcessCost as '1 dakika maliyeti', 
  s.ExpectedProcessTime as 'Bir işlem için geçen süre' 
 FROM  Scenarios S with (nolock)
  INNER JOIN ScenarioUsers SU ON S.Id=SU.Scenario_Id
  INNER JOIN Users U (nolock) ON U.Id= SU.[User_Id]
  INNER JOIN TagScenarios TS ON TS.Scenario_Id=S.Id 
    LEFT JOIN  Tags T ON T.Id=TS.Tag_Id AND ',' + @SelectedTags + ',' like '%,' + Convert(varchar(10), ts.Tag_Id) + ',%') AS TEMP
	WHERE TEMP.[AnaEtiket/Etiket] IS NOT NULL and TEMP.[SenaryoInsertedDate] Between @StartDate AND @EndDate",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.Api

                });
                // Robots with a selected tag, each paired with every scenario ScenarioRobots links
                // it to, for scenarios inserted in range. Tags are matched by the comma-wrapped
                // LIKE inside an inner join, so a robot with two selected tags repeats each pair
                // once per tag. The scenario's active and deleted flags and the robot's active
                // flag are shown as words, and NULL falls to the ELSE branch.
                context.Reports.Add(new Report()
                {
                    Name = "Robot ve Senaryo Verileri Raporu",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "SelectedTags,StartDate,EndDate",
                    Query = @"SET DATEFORMAT dmy
SELECT R.Id as'Robot Id',R.Name as' Robot Adı', 
 R.Machine as 'Robot Makina Adi', s.Id as 'Senaryo Id', s.Name as 'Senaryo Adi', 
 s.InsertedDate as  'ilk olusturulma Tarihi',s.InsertedUser as  'Ilk Olusturan Kullanici',
 s.UpdatedDate as 'Son Guncelleme Tarihi',s.UpdatedUser 'Son Guncelleme Yapan Kullanici Adi',
 s.LastPublishDate as 'Senaryo Son Devreye Alim Tarihi', s.ExpectedProcessTime as 'Bir islem icin Harcanan Süre' 
 ,t.name as 'Etiket Adı', R.[LastRunTime] as 'Robot Son Çalışma Zamanı', 
 CASE S.IsActive  
    WHEN 1 THEN 'Aktif' 
    ELSE 'Pasif' END AS 'Senaryo Durumu'
 , CASE S.IsDeleted
    WHEN 1 THEN 'Evet'
    ELSE 'Hayır' END AS 'Senaryo Silinmis mi',
 CASE R.IsActive
    WHEN 1 THEN 'Aktif'
    ELSE 'Pasif' END AS 'Robot Durumu'
 from  Robots R (nolock)
 INNER JOIN TagRobots TR (nolock) ON TR.Robot_Id=R.Id 
 INNER JOIN ScenarioRobots SR (nolock) ON R.Id=SR.Robot_Id 
 INNER JOIN Scenarios S (nolock) 
 ON S.Id= SR.Scenario_Id 
 INNER JOIN  Tags T (nolock) ON T.Id = TR.Tag_Id AND ',' + @SelectedTags + ',' like '%,' + Convert(varchar(10), TR.Tag_Id) + ',%'
 WHERE s.InsertedDate  Between @StartDate AND @EndDate",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.Api

                });
                // Total saved time divided by 32400. The total is computed as in TimeSaved:
                // ExpectedProcessTime × SuccessProcessCount, summed per scenario over runs in
                // range by robots with a selected tag. A total of 64800 gives 2. If the sum is an
                // integer type the division truncates, so 50000 gives 1. No qualifying scenario
                // gives NULL, and any error inside the TRY makes the CATCH return 0.
                context.Reports.Add(new Report()
                {
                    Name = "EffortDayGain",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "SelectedTags,StartDate,EndDate",
                    Query = @"BEGIN TRY 
SELECT * INTO #TAG_LIST FROM STRING_SPLIT(@SelectedTags,',') 
IF Isnull(@SelectedTags,'0')='0' or Isnull(@SelectedTags,'')=''  
BEGIN 
Insert Into #TAG_LIST 
Select CONVERT(varchar,Id) From Tags 
END 
SET DATEFORMAT dmy 
 
SELECT 
TotalTimeSaved 
INTO #TEMP 
FROM 
Scenarios S (NOLOCK) 
INNER JOIN 
(SELECT RST.Scenario_Id, 
            sum(R.ExpectedProcessTime * SuccessProcessCount) as TotalTimeSaved 
            from RobotScenarioTransactions RST (nolock) 
      INNER JOIN Scenarios R (NOLOCK) ON R.Id = RST.Scenario_Id 
            AND EXISTS (SELECT 1 FROM TagRobots TR 
            LEFT JOIN Tags T on T.Id=TR.Tag_Id WHERE RST.Robot_Id=TR.Robot_Id AND T.Id IN (SELECT * FROM #TAG_LIST)) 
   where 
 RST.InsertedDate Between @StartDate AND @EndDate 
 GROUP BY 
 RST.Scenario_Id 
 ) AS RESULTS 
 ON S.Id = RESULTS.Scenario_Id 
       
      
SELECT 
 (SUM(tmp.TotalTimeSaved)/32400) as EffortDayGain from #TEMP tmp 
 
DROP TABLE #TEMP 
      
DROP TABLE #TAG_LIST 
END TRY 
BEGIN CATCH 
 SELECT 0 AS EffortDayGain 
END CATCH",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.Portal
                });
                // Works like EffortDayGain, then divides again by @totalDay. @totalDay is read
                // from the ShifyDayCount column of dbo.DatetimeDiffShifyDay for the range, and
                // values above 250 become 250. A total of 3240000 gives 3240000 / 32400 = 100, and
                // with @totalDay 20 the result is 5. If @totalDay is 0, the division fails and the
                // CATCH returns 0. If it is NULL, the result is NULL.
                context.Reports.Add(new Report()
                {
                    Name = "EffortHumanGain",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "SelectedTags,StartDate,EndDate",
                    Query = @"BEGIN TRY 
SELECT * INTO #TAG_LIST FROM STRING_SPLIT(@SelectedTags,',') 
IF Isnull(@SelectedTags,'0')='0' or Isnull(@SelectedTags,'')=''  
BEGIN 
Insert Into #TAG_LIST 
Select CONVERT(varchar,Id) From Tags 
END 
SET DATEFORMAT dmy 
 

 
declare @totalDay int; 
set @totalDay = 
(SELECT ShifyDayCount FROM dbo.DatetimeDiffShifyDay (@StartDate,@EndDate)); 
if(@totalDay > 250) 
set @totalDay = 250; 
 
 
SELECT 
TotalTimeSaved 
INTO #TEMP 
FROM 
Scenarios S (NOLOCK) 
INNER JOIN 
(SELECT RST.Scenario_Id, 
            sum(R.ExpectedProcessTime * SuccessProcessCount) as TotalTimeSaved 
            from RobotScenarioTransactions RST (nolock) 
      INNER JOIN Scenarios R (NOLOCK) ON R.Id = RST.Scenario_Id 
            AND EXISTS (SELECT 1 FROM TagRobots TR 
            LEFT JOIN Tags T on T.Id=TR.Tag_Id WHERE RST.Robot_Id=TR.Robot_Id AND T.Id IN (SELECT * FROM #TAG_LIST)) 
   where 
 RST.InsertedDate Between @StartDate AND @EndDate 
 GROUP BY 
 RST.Scenario_Id 
 ) AS RESULTS 
 ON S.Id = RESULTS.Scenario_Id 
 
SELECT 
 (SUM(tmp.TotalTimeSaved)/32400) / @totalDay as EffortHumanGain from #TEMP tmp 
 
DROP TABLE #TEMP 
      
DROP TABLE #TAG_LIST 
END TRY 
BEGIN CATCH 
 SELECT 0 AS EffortHumanGain 
END CATCH",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.Portal
                });
                // Percent of qualifying scenarios flagged IsNewRpaPeriod = 1. When @EndDate is
                // NULL or later than midnight at the start of tomorrow, the batch returns 0 at
                // once. Otherwise #TEMPCOUNTS gets one row per scenario with a run in range by a
                // robot holding a selected tag. COUNT of the flag column skips NULL flags, so only
                // scenarios with a flag are in the denominator. The counts are decimal variables,
                // so 2 of 8 gives 25 rather than 0. A zero on either side returns 0, as does any
                // error.
                context.Reports.Add(new Report()
                {
                    Name = "EffortHumanGainNew",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "SelectedTags,StartDate,EndDate",
                    Query = @"BEGIN TRY 
if(@EndDate is null or @EndDate > DATEADD(day, 1, CAST(GETDATE() AS DATE)) )
begin
 Select 0 as EffortHumanGainNew
 End
 Else
 Begin
SELECT * INTO #TAG_LIST FROM STRING_SPLIT(@SelectedTags,',') 
IF Isnull(@SelectedTags,'0')='0' or Isnull(@SelectedTags,'')=''  
BEGIN 
Insert Into #TAG_LIST 
Select CONVERT(varchar,Id) From Tags 
END 
SET DATEFORMAT dmy 
 
SELECT 
TotalTimeSaved 
INTO #TEMP 
FROM 
Scenarios S (NOLOCK) 
INNER JOIN 
(SELECT RST.Scenario_Id, 
            sum(R.ExpectedProcessTime * SuccessProcessCount) as TotalTimeSaved 
            from RobotScenarioTransactions RST (nolock) 
      INNER JOIN Scenarios R (NOLOCK) ON R.Id = RST.Scenario_Id 
            INNER JOIN TagRobots TR (NOLOCK) on RST.Robot_Id=TR.Robot_Id 
            LEFT JOIN Tags T (NOLOCK) on T.Id=TR.Tag_Id 
   where 
 RST.InsertedDate Between @StartDate AND @EndDate AND T.Id IN (SELECT * FROM #TAG_LIST) 
 GROUP BY 
 RST.Scenario_Id 
 ) AS RESULTS 
 ON S.Id = RESULTS.Scenario_Id 
 SELECT 
IsNewRpaPeriod INTO #TEMPCOUNTS 
FROM 
Scenarios S (NOLOCK) 
INNER JOIN 
(SELECT RST.Scenario_Id 
            from RobotScenarioTransactions RST (nolock) 
      INNER JOIN Scenarios R (NOLOCK) ON R.Id = RST.Scenario_Id 
            INNER JOIN TagRobots TR (NOLOCK) on RST.Robot_Id=TR.Robot_Id 
            LEFT JOIN Tags T (NOLOCK) on T.Id=TR.Tag_Id 
   where 
 RST.InsertedDate Between @StartDate AND @EndDate AND T.Id IN (SELECT * FROM #TAG_LIST) 
 GROUP BY 
 RST.Scenario_Id 
 ) AS RESULTS 
 ON S.Id = RESULTS.Scenario_Id

 declare @countTotal decimal;
 set @countTotal = (select count(#TEMPCOUNTS.IsNewRpaPeriod) as countTotal from #TEMPCOUNTS);
 declare @countTotalNew decimal;
 set @countTotalNew = (select count(#TEMPCounts.IsNewRpaPeriod) as countTotal from #TEMPCounts where IsNewRpaPeriod = 1);

 if(@countTotal=0 or @countTotalNew =0 )
 begin
 Select 0 as EffortHumanGainNew
 end
 else
 begin
Select ((@countTotalNew / @countTotal) * 100) as EffortHumanGainNew
end
DROP TABLE #TEMP 
      
DROP TABLE #TAG_LIST 
DROP TABLE #TEMPCOUNTS
END
END TRY 
BEGIN CATCH 
 SELECT 0 AS EffortHumanGainNew 
END CATCH",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.Portal
                });
                // The same batch as EffortHumanGainNew, except that the numerator counts
                // IsNewRpaPeriod = 0, so 6 of 8 flagged scenarios give 75. The @EndDate check, the
                // NULL-skipping COUNT, and the zero and error cases all behave the same way and
                // return 0.
                context.Reports.Add(new Report()
                {
                    Name = "EffortHumanGainPresent",
                    DbType = DatabaseType.GhostOrganization,
                    RequiredProperties = "SelectedTags,StartDate,EndDate",
                    Query = @"BEGIN TRY 
if(@EndDate is null or @EndDate > DATEADD(day, 1, CAST(GETDATE() AS DATE)))
begin
 Select 0 as EffortHumanGainPresent
 End
 Else
 Begin
SELECT * INTO #TAG_LIST FROM STRING_SPLIT(@SelectedTags,',') 
IF Isnull(@SelectedTags,'0')='0' or Isnull(@SelectedTags,'')=''  
BEGIN 
Insert Into #TAG_LIST 
Select CONVERT(varchar,Id) From Tags 
END 
SET DATEFORMAT dmy 
 
SELECT 
TotalTimeSaved 
INTO #TEMP 
FROM 
Scenarios S (NOLOCK) 
INNER JOIN 
(SELECT RST.Scenario_Id, 
            sum(R.ExpectedProcessTime * SuccessProcessCount) as TotalTimeSaved 
            from RobotScenarioTransactions RST (nolock) 
      INNER JOIN Scenarios R (NOLOCK) ON R.Id = RST.Scenario_Id 
            INNER JOIN TagRobots TR (NOLOCK) on RST.Robot_Id=TR.Robot_Id 
            LEFT JOIN Tags T (NOLOCK) on T.Id=TR.Tag_Id 
   where 
 RST.InsertedDate Between @StartDate AND @EndDate AND T.Id IN (SELECT * FROM #TAG_LIST) 
 GROUP BY 
 RST.Scenario_Id 
 ) AS RESULTS 
 ON S.Id = RESULTS.Scenario_Id 
 SELECT 
IsNewRpaPeriod INTO #TEMPCOUNTS 
FROM 
Scenarios S (NOLOCK) 
INNER JOIN 
(SELECT RST.Scenario_Id 
            from RobotScenarioTransactions RST (nolock) 
      INNER JOIN Scenarios R (NOLOCK) ON R.Id = RST.Scenario_Id 
            INNER JOIN TagRobots TR (NOLOCK) on RST.Robot_Id=TR.Robot_Id 
            LEFT JOIN Tags T (NOLOCK) on T.Id=TR.Tag_Id 
   where 
 RST.InsertedDate Between @StartDate AND @EndDate AND T.Id IN (SELECT * FROM #TAG_LIST) 
 GROUP BY 
 RST.Scenario_Id 
 ) AS RESULTS 
 ON S.Id = RESULTS.Scenario_Id 
 
 declare @countTotal decimal;
 set @countTotal = (select count(#TEMPCOUNTS.IsNewRpaPeriod) as countTotal from #TEMPCOUNTS);
 declare @countTotalNew decimal;
 set @countTotalNew = (select count(#TEMPCounts.IsNewRpaPeriod) as countTotal from #TEMPCounts where IsNewRpaPeriod = 0);

 if(@countTotal=0 or @countTotalNew =0 )
 begin
 Select 0 as EffortHumanGainPresent
 end
 else
 begin
Select ((@countTotalNew / @countTotal) * 100) as EffortHumanGainPresent
end

DROP TABLE #TEMP 
      
DROP TABLE #TAG_LIST 
DROP TABLE #TEMPCOUNTS
END
END TRY 
BEGIN CATCH 
 SELECT 0 AS EffortHumanGainPresent 
END CATCH",
                    UpdatedUserId = 1,
                    UpdatedUser = "USR00000001 (Jane Doe)",
                    UpdatedDate = DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    InsertedUserId = 1,
                    InsertedUser = "USR00000001",
                    InsertedDate = DateTime.Now,
                    Path = PathType.Portal
                });

            }
            #endregion

            #region Seed

            // Configuration values are stored as text, so this page size is the string '15'. The
            // insert runs only when no row with this name exists, so changing the literal here
            // does not change a database that already has the row.
            AddConfiguration("PageSize", "Sayfa başına gösterilecek kayıt sayısı", "15");
            // Under the same name guard, this value is written only when the row is first seeded.
            // Later edits to the literal leave an existing row unchanged.
            AddConfiguration("LdapAddress", "Ldap adresi", "172.20.164.11");

            #endregion
            #region Role Seed
            // All-or-nothing: the whole role list is added only when Roles is empty. A role
            // appended to this list never reaches a database that already has any role.
            if (!context.Roles.Any())
            {
                // Each role differs only by name; AddRole gives all of them the same audit values
                // and IsActive true.
                AddRole("Admin");
                AddRole("Robot");
                AddRole("Studio");
                AddRole("Orchestrator");
                AddRole("Orchestrator Read");
                AddRole("Orchestrator Authorization");
                AddRole("Studio Member");
                AddRole("App");
                AddRole("Financial Benefit");
                AddRole("EditCost");
                AddRole("Report");
            }
            #endregion

            #region Report Seed

            // Reports are seeded only into an empty Reports table. Editing a query string in
            // AddReports changes nothing in a database that already holds any report, and a newly
            // added report is not inserted there either.
            if (!context.Reports.Any())
            {
                AddReports();
            }
            #endregion

            #region Notification Seed

            // Notification categories follow the same empty-table rule: all five are added
            // together or none are.
            if (!context.NotificationCategories.Any())
            {
                AddNotificationCategory();
            }
            #endregion

            // One SaveChanges writes every staged configuration, role, report and category. EF6
            // runs it in a transaction, so a failure such as a validation error saves none of them
            // and Seed throws.
            context.SaveChanges();
        }
    }
}
