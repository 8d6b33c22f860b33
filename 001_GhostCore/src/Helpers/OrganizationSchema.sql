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
