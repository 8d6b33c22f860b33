-- Organization database schema (SQLite): the columns LicenseService, OrganizationService and
-- SubscriptionService use. ConnectionStringHelper runs it on a database file that has no tables.
CREATE TABLE Licenses (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    ComputerId nvarchar,
    NtUser nvarchar,
    PrivateKey nvarchar,
    PublickKey nvarchar,
    LicenseId uniqueidentifier,
    LicenseKey nvarchar,
    LicenseType int,
    Product nvarchar,
    ExpiredDate datetime,
    Attributes nvarchar,
    HasUpdate bit NOT NULL DEFAULT 0,
    Organization nvarchar,
    IsActive bit,
    IsDeleted bit,
    InsertedDate datetime,
    InsertedUserId int,
    InsertedUser nvarchar,
    UpdatedUser nvarchar
);
CREATE TABLE Organizations (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Name nvarchar,
    Username nvarchar,
    Email nvarchar,
    Password nvarchar,
    EmailVerified bit,
    RegistrationCode uniqueidentifier,
    IsActive bit,
    IsDeleted bit,
    InsertedDate datetime,
    InsertedUserId int,
    InsertedUser nvarchar
);
CREATE TABLE Subscriptions (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Organization nvarchar,
    Quantity int,
    Size nvarchar,
    UsedQuantity int,
    LicenseType int,
    InsertedDate datetime,
    UpdatedDate datetime
);
-- Stand-in of the job scheduler's (Hangfire's) storage, which the orchestrator's web app writes: the columns that
-- the seeded job queries read as [Ghost_Organization].[Hangfire].X (stubs/sqlite-interop drops that prefix).
CREATE TABLE Job (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    StateName nvarchar,
    InvocationData nvarchar,
    Arguments nvarchar
);
CREATE TABLE State (
    JobId int,
    Data nvarchar
);
CREATE TABLE [Set] (
    [Key] nvarchar,
    [Value] nvarchar
);
CREATE TABLE Hash (
    [Key] nvarchar,
    Field nvarchar,
    [Value] nvarchar
);
