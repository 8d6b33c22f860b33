-- Tenant database schema (SQLite), one table per GhostContext entity set and join table.
-- GhostContext runs it on a database file that has no tables, then the migrations' Seed.
CREATE TABLE Announcements (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Title nvarchar,
    Content nvarchar,
    IsActive bit NOT NULL,
    IsDeleted bit NOT NULL,
    InsertedDate datetime NOT NULL,
    InsertedUserId int NOT NULL,
    InsertedUser nvarchar,
    UpdatedDate datetime,
    UpdatedUserId int,
    UpdatedUser nvarchar
);
CREATE TABLE ArchivedMethods (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Name nvarchar,
    Content nvarchar,
    Description nvarchar,
    ActiveVersion int NOT NULL,
    Version int NOT NULL,
    IsActive bit NOT NULL,
    IsDeleted bit NOT NULL,
    InsertedDate datetime NOT NULL,
    InsertedUserId int NOT NULL,
    InsertedUser nvarchar,
    UpdatedDate datetime,
    UpdatedUserId int,
    UpdatedUser nvarchar,
    Method_Id int
);
CREATE TABLE ArchivedScenarios (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Name nvarchar,
    Description nvarchar,
    Content nvarchar,
    ChargeType int NOT NULL,
    Price float NOT NULL,
    ActiveVersion int NOT NULL,
    Version int NOT NULL,
    IsActive bit NOT NULL,
    IsDeleted bit NOT NULL,
    InsertedDate datetime NOT NULL,
    InsertedUserId int NOT NULL,
    InsertedUser nvarchar,
    UpdatedDate datetime,
    UpdatedUserId int,
    UpdatedUser nvarchar,
    Scenario_Id int
);
CREATE TABLE AuditLogs (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    ServiceName nvarchar,
    MethodName nvarchar,
    ContentId int NOT NULL,
    Content nvarchar,
    Detail nvarchar,
    IsActive bit NOT NULL,
    IsDeleted bit NOT NULL,
    InsertedDate datetime NOT NULL,
    InsertedUserId int NOT NULL,
    InsertedUser nvarchar,
    UpdatedDate datetime,
    UpdatedUserId int,
    UpdatedUser nvarchar
);
CREATE TABLE Configurations (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Name nvarchar,
    Label nvarchar,
    Value nvarchar,
    ClientType int NOT NULL,
    IsEncrypted bit NOT NULL,
    IsActive bit NOT NULL,
    IsDeleted bit NOT NULL,
    InsertedDate datetime NOT NULL,
    InsertedUserId int NOT NULL,
    InsertedUser nvarchar,
    UpdatedDate datetime,
    UpdatedUserId int,
    UpdatedUser nvarchar
);
CREATE TABLE Definitions (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Name nvarchar,
    Value nvarchar,
    IsEncrypted bit NOT NULL,
    IsActive bit NOT NULL,
    IsDeleted bit NOT NULL,
    InsertedDate datetime NOT NULL,
    InsertedUserId int NOT NULL,
    InsertedUser nvarchar,
    UpdatedDate datetime,
    UpdatedUserId int,
    UpdatedUser nvarchar
);
CREATE TABLE Messages (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    ApplicationName nvarchar,
    MessageContent nvarchar,
    MessageContentType nvarchar,
    PhoneNumber nvarchar,
    SendTime nvarchar,
    Type nvarchar,
    Username nvarchar,
    ServiceID nvarchar,
    MessageID bigint NOT NULL,
    IsActive bit NOT NULL,
    IsDeleted bit NOT NULL,
    InsertedDate datetime NOT NULL,
    InsertedUserId int NOT NULL,
    InsertedUser nvarchar,
    UpdatedDate datetime,
    UpdatedUserId int,
    UpdatedUser nvarchar
);
CREATE TABLE MethodFiles (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    FileId uniqueidentifier NOT NULL,
    FileName nvarchar,
    FilePath nvarchar,
    IsActive bit NOT NULL,
    IsDeleted bit NOT NULL,
    InsertedDate datetime NOT NULL,
    InsertedUserId int NOT NULL,
    InsertedUser nvarchar,
    UpdatedDate datetime,
    UpdatedUserId int,
    UpdatedUser nvarchar,
    Method_Id int
);
CREATE TABLE Methods (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Name nvarchar,
    Content nvarchar,
    Description nvarchar,
    Version int NOT NULL,
    ActiveVersion int NOT NULL,
    IsActive bit NOT NULL,
    IsDeleted bit NOT NULL,
    InsertedDate datetime NOT NULL,
    InsertedUserId int NOT NULL,
    InsertedUser nvarchar,
    UpdatedDate datetime,
    UpdatedUserId int,
    UpdatedUser nvarchar
);
CREATE TABLE MethodUsers (
    Method_Id int NOT NULL,
    User_Id int NOT NULL,
    PRIMARY KEY (Method_Id, User_Id)
);
CREATE TABLE NotificationCategories (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Name nvarchar,
    Desription nvarchar,
    IsActive bit NOT NULL,
    IsDeleted bit NOT NULL,
    InsertedDate datetime NOT NULL,
    InsertedUserId int NOT NULL,
    InsertedUser nvarchar,
    UpdatedDate datetime,
    UpdatedUserId int,
    UpdatedUser nvarchar
);
CREATE TABLE NotificationCategoryUsers (
    NotificationCategory_Id int NOT NULL,
    User_Id int NOT NULL,
    PRIMARY KEY (NotificationCategory_Id, User_Id)
);
CREATE TABLE Notifications (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Title nvarchar,
    Description nvarchar,
    Type int NOT NULL,
    Status int NOT NULL,
    IsActive bit NOT NULL,
    IsDeleted bit NOT NULL,
    InsertedDate datetime NOT NULL,
    InsertedUserId int NOT NULL,
    InsertedUser nvarchar,
    UpdatedDate datetime,
    UpdatedUserId int,
    UpdatedUser nvarchar,
    Robot_Id int,
    User_Id int
);
CREATE TABLE Permissions (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Name nvarchar,
    Description nvarchar,
    IsActive bit NOT NULL,
    IsDeleted bit NOT NULL,
    InsertedDate datetime NOT NULL,
    InsertedUserId int NOT NULL,
    InsertedUser nvarchar,
    UpdatedDate datetime,
    UpdatedUserId int,
    UpdatedUser nvarchar
);
CREATE TABLE QueueDataFiles (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    FileId uniqueidentifier NOT NULL,
    FileName nvarchar,
    FilePath nvarchar,
    IsActive bit NOT NULL,
    IsDeleted bit NOT NULL,
    InsertedDate datetime NOT NULL,
    InsertedUserId int NOT NULL,
    InsertedUser nvarchar,
    UpdatedDate datetime,
    UpdatedUserId int,
    UpdatedUser nvarchar,
    QueueData_Id int
);
CREATE TABLE QueueDataItems (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    RowNumber int NOT NULL,
    Reference nvarchar,
    ProcessingRobot nvarchar,
    InsertedUserProfile nvarchar,
    ColumnValues nvarchar,
    Priority int NOT NULL,
    Status int NOT NULL,
    ErrorCount int NOT NULL,
    ErrorMessage nvarchar,
    LastWorkStart datetime,
    LastWorkEnd datetime,
    IsActive bit NOT NULL,
    IsDeleted bit NOT NULL,
    InsertedDate datetime NOT NULL,
    InsertedUserId int NOT NULL,
    InsertedUser nvarchar,
    UpdatedDate datetime,
    UpdatedUserId int,
    UpdatedUser nvarchar,
    QueueData_Id int
);
CREATE TABLE QueueDatas (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Name nvarchar,
    Description nvarchar,
    AutoRetry bit NOT NULL,
    MaxAttemptNumber int,
    ColumnName nvarchar,
    RemainingItems int NOT NULL,
    IsActive bit NOT NULL,
    IsDeleted bit NOT NULL,
    InsertedDate datetime NOT NULL,
    InsertedUserId int NOT NULL,
    InsertedUser nvarchar,
    UpdatedDate datetime,
    UpdatedUserId int,
    UpdatedUser nvarchar
);
CREATE TABLE QueueDataTags (
    QueueData_Id int NOT NULL,
    Tag_Id int NOT NULL,
    PRIMARY KEY (QueueData_Id, Tag_Id)
);
CREATE TABLE QueueTasks (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Name nvarchar,
    Message nvarchar,
    Status int NOT NULL,
    IsActive bit NOT NULL,
    IsDeleted bit NOT NULL,
    InsertedDate datetime NOT NULL,
    InsertedUserId int NOT NULL,
    InsertedUser nvarchar,
    UpdatedDate datetime,
    UpdatedUserId int,
    UpdatedUser nvarchar,
    Robot_Id int
);
CREATE TABLE Reports (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Name nvarchar,
    Query nvarchar,
    DbType int NOT NULL,
    Path int NOT NULL,
    RequiredProperties nvarchar,
    IsActive bit NOT NULL,
    IsDeleted bit NOT NULL,
    InsertedDate datetime NOT NULL,
    InsertedUserId int NOT NULL,
    InsertedUser nvarchar,
    UpdatedDate datetime,
    UpdatedUserId int,
    UpdatedUser nvarchar
);
CREATE TABLE RobotActions (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Type nvarchar,
    Title nvarchar,
    Description nvarchar,
    ScenarioId int,
    IsActive bit NOT NULL,
    IsDeleted bit NOT NULL,
    InsertedDate datetime NOT NULL,
    InsertedUserId int NOT NULL,
    InsertedUser nvarchar,
    UpdatedDate datetime,
    UpdatedUserId int,
    UpdatedUser nvarchar,
    Robot_Id int
);
CREATE TABLE Robots (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Name nvarchar,
    Machine nvarchar,
    NextRunTime datetime,
    LastRunTime datetime,
    ActivationDate datetime,
    Description nvarchar,
    RobotType int NOT NULL,
    Domain nvarchar,
    NtUser nvarchar,
    NtPassword nvarchar,
    MacAddress nvarchar,
    LicenseKey nvarchar,
    InfoMailSendTo nvarchar,
    ErrorMailSendTo nvarchar,
    WorkingThreshold int NOT NULL,
    Version nvarchar,
    License nvarchar,
    PublicKey nvarchar,
    IsActive bit NOT NULL,
    IsDeleted bit NOT NULL,
    InsertedDate datetime NOT NULL,
    InsertedUserId int NOT NULL,
    InsertedUser nvarchar,
    UpdatedDate datetime,
    UpdatedUserId int,
    UpdatedUser nvarchar,
    RobotStatus_Id int,
    RpaServiceUser_Id int
);
CREATE TABLE RobotScenarioTransactions (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    StartDate datetime,
    EndDate datetime,
    Message nvarchar,
    IsError bit NOT NULL,
    SuccessProcessCount int NOT NULL,
    IsActive bit NOT NULL,
    IsDeleted bit NOT NULL,
    InsertedDate datetime NOT NULL,
    InsertedUserId int NOT NULL,
    InsertedUser nvarchar,
    UpdatedDate datetime,
    UpdatedUserId int,
    UpdatedUser nvarchar,
    Robot_Id int,
    Scenario_Id int
);
CREATE TABLE RobotStatus (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Status nvarchar,
    IsActive bit NOT NULL,
    IsDeleted bit NOT NULL,
    InsertedDate datetime NOT NULL,
    InsertedUserId int NOT NULL,
    InsertedUser nvarchar,
    UpdatedDate datetime,
    UpdatedUserId int,
    UpdatedUser nvarchar
);
CREATE TABLE RobotUsers (
    Robot_Id int NOT NULL,
    User_Id int NOT NULL,
    PRIMARY KEY (Robot_Id, User_Id)
);
CREATE TABLE RolePermissions (
    Role_Id int NOT NULL,
    Permission_Id int NOT NULL,
    PRIMARY KEY (Role_Id, Permission_Id)
);
CREATE TABLE Roles (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Name nvarchar,
    IsActive bit NOT NULL,
    IsDeleted bit NOT NULL,
    InsertedDate datetime NOT NULL,
    InsertedUserId int NOT NULL,
    InsertedUser nvarchar,
    UpdatedDate datetime,
    UpdatedUserId int,
    UpdatedUser nvarchar
);
CREATE TABLE RoleUsers (
    Role_Id int NOT NULL,
    User_Id int NOT NULL,
    PRIMARY KEY (Role_Id, User_Id)
);
CREATE TABLE RpaServiceUsers (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    MachineName nvarchar,
    IsActive bit NOT NULL,
    IsDeleted bit NOT NULL,
    InsertedDate datetime NOT NULL,
    InsertedUserId int NOT NULL,
    InsertedUser nvarchar,
    UpdatedDate datetime,
    UpdatedUserId int,
    UpdatedUser nvarchar
);
CREATE TABLE ScenarioExternalDatas (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Name nvarchar,
    Value nvarchar,
    IsActive bit NOT NULL,
    IsDeleted bit NOT NULL,
    InsertedDate datetime NOT NULL,
    InsertedUserId int NOT NULL,
    InsertedUser nvarchar,
    UpdatedDate datetime,
    UpdatedUserId int,
    UpdatedUser nvarchar,
    Scenario_Id int
);
CREATE TABLE ScenarioFiles (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    FileId uniqueidentifier NOT NULL,
    FileName nvarchar,
    FilePath nvarchar,
    IsActive bit NOT NULL,
    IsDeleted bit NOT NULL,
    InsertedDate datetime NOT NULL,
    InsertedUserId int NOT NULL,
    InsertedUser nvarchar,
    UpdatedDate datetime,
    UpdatedUserId int,
    UpdatedUser nvarchar,
    Scenario_Id int
);
CREATE TABLE ScenarioRobots (
    Scenario_Id int NOT NULL,
    Robot_Id int NOT NULL,
    PRIMARY KEY (Scenario_Id, Robot_Id)
);
CREATE TABLE Scenarios (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Name nvarchar,
    Description nvarchar,
    Content nvarchar,
    Version int NOT NULL,
    ActiveVersion int NOT NULL,
    ChargeType int NOT NULL,
    Price float NOT NULL,
    IsNewRpaPeriod bit NOT NULL,
    LastPublishDate datetime NOT NULL,
    ExpectedDailyProcessCount float NOT NULL,
    ExpectedProcessTime int NOT NULL,
    ExpectedProcessCost decimal(18,2) NOT NULL,
    InfoMailSendTo nvarchar,
    ErrorMailSendTo nvarchar,
    VersionMailSendTo nvarchar,
    WorkingThreshold int NOT NULL,
    IsActive bit NOT NULL,
    IsDeleted bit NOT NULL,
    InsertedDate datetime NOT NULL,
    InsertedUserId int NOT NULL,
    InsertedUser nvarchar,
    UpdatedDate datetime,
    UpdatedUserId int,
    UpdatedUser nvarchar
);
CREATE TABLE ScenarioUsers (
    Scenario_Id int NOT NULL,
    User_Id int NOT NULL,
    PRIMARY KEY (Scenario_Id, User_Id)
);
CREATE TABLE TagDefinitions (
    Tag_Id int NOT NULL,
    Definition_Id int NOT NULL,
    PRIMARY KEY (Tag_Id, Definition_Id)
);
CREATE TABLE TagRobots (
    Tag_Id int NOT NULL,
    Robot_Id int NOT NULL,
    PRIMARY KEY (Tag_Id, Robot_Id)
);
CREATE TABLE Tags (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Name nvarchar,
    IsActive bit NOT NULL,
    IsDeleted bit NOT NULL,
    InsertedDate datetime NOT NULL,
    InsertedUserId int NOT NULL,
    InsertedUser nvarchar,
    UpdatedDate datetime,
    UpdatedUserId int,
    UpdatedUser nvarchar,
    MainTag_Id int
);
CREATE TABLE TagScenarios (
    Tag_Id int NOT NULL,
    Scenario_Id int NOT NULL,
    PRIMARY KEY (Tag_Id, Scenario_Id)
);
CREATE TABLE TagUsers (
    Tag_Id int NOT NULL,
    User_Id int NOT NULL,
    PRIMARY KEY (Tag_Id, User_Id)
);
CREATE TABLE TriggerExcludedDays (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Date datetime NOT NULL,
    IsActive bit NOT NULL,
    IsDeleted bit NOT NULL,
    InsertedDate datetime NOT NULL,
    InsertedUserId int NOT NULL,
    InsertedUser nvarchar,
    UpdatedDate datetime,
    UpdatedUserId int,
    UpdatedUser nvarchar,
    Trigger_Id int
);
CREATE TABLE TriggerLogs (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Title nvarchar,
    Detail nvarchar,
    IsActive bit NOT NULL,
    IsDeleted bit NOT NULL,
    InsertedDate datetime NOT NULL,
    InsertedUserId int NOT NULL,
    InsertedUser nvarchar,
    UpdatedDate datetime,
    UpdatedUserId int,
    UpdatedUser nvarchar,
    Trigger_Id int
);
CREATE TABLE TriggerRobots (
    Trigger_Id int NOT NULL,
    Robot_Id int NOT NULL,
    PRIMARY KEY (Trigger_Id, Robot_Id)
);
CREATE TABLE Triggers (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Name nvarchar,
    Cron nvarchar,
    HangfireInformations nvarchar,
    LastStatus nvarchar,
    QueueNextTriggerIfNotReady bit NOT NULL,
    RunNextTriggerIfReady bit NOT NULL,
    StopAfterMaxInterval bit NOT NULL,
    StopAfterMaxIntervalDays int NOT NULL,
    StopAfterMaxIntervalHours int NOT NULL,
    StopAfterMaxIntervalMinutes int NOT NULL,
    TriggerTime datetime,
    LastStartDate datetime,
    LastEndDate datetime,
    IsActive bit NOT NULL,
    IsDeleted bit NOT NULL,
    InsertedDate datetime NOT NULL,
    InsertedUserId int NOT NULL,
    InsertedUser nvarchar,
    UpdatedDate datetime,
    UpdatedUserId int,
    UpdatedUser nvarchar,
    Scenario_Id int
);
CREATE TABLE UserActions (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    NtUser nvarchar,
    Machine nvarchar,
    ActivityTitle nvarchar,
    ActivityDescription nvarchar,
    ActivityType nvarchar,
    Domain nvarchar,
    IpAddress nvarchar,
    MacAddress nvarchar,
    GhwName nvarchar,
    IsActive bit NOT NULL,
    IsDeleted bit NOT NULL,
    InsertedDate datetime NOT NULL,
    InsertedUserId int NOT NULL,
    InsertedUser nvarchar,
    UpdatedDate datetime,
    UpdatedUserId int,
    UpdatedUser nvarchar,
    Scenario_Id int,
    User_Id int
);
CREATE TABLE UserDefinitions (
    User_Id int NOT NULL,
    Definition_Id int NOT NULL,
    PRIMARY KEY (User_Id, Definition_Id)
);
CREATE TABLE Users (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    UserName nvarchar,
    Password nvarchar,
    FirstName nvarchar,
    LastName nvarchar,
    EmailAddress nvarchar,
    IntegrationUserName nvarchar,
    IsLdapLogin bit NOT NULL,
    LastLoginDate datetime,
    LastLoginIpInfo nvarchar,
    LastLoginBrowserInfo nvarchar,
    StudioRunThreshold int,
    GenerateThresholdAlarm bit NOT NULL,
    SendAlarmMail bit NOT NULL,
    SendNotificationsByMail bit NOT NULL,
    IsActive bit NOT NULL,
    IsDeleted bit NOT NULL,
    InsertedDate datetime NOT NULL,
    InsertedUserId int NOT NULL,
    InsertedUser nvarchar,
    UpdatedDate datetime,
    UpdatedUserId int,
    UpdatedUser nvarchar
);
