-- The token database of Valraria.Authentication (SQL Server): login tokens, password hashes, failed logins,
-- Windows accounts and identity providers per address-book database.
CREATE TABLE ValrariaTokens (
    Token nvarchar(64) NOT NULL PRIMARY KEY,
    StoreName nvarchar(64) NOT NULL,
    UserId nvarchar(128) NOT NULL,
    DatabaseName nvarchar(128) NOT NULL,
    ServerName nvarchar(128) NULL,
    AppId nvarchar(64) NULL,
    VendorId nvarchar(64) NULL,
    Created datetime NOT NULL);
CREATE TABLE ValrariaLogins (
    DatabaseName nvarchar(128) NOT NULL,
    UserId nvarchar(128) NOT NULL,
    PasswordHash nvarchar(64) NOT NULL,
    Salt nvarchar(32) NOT NULL,
    PRIMARY KEY (DatabaseName, UserId));
CREATE TABLE ValrariaLoginFailures (
    DatabaseName nvarchar(128) NOT NULL,
    UserId nvarchar(128) NOT NULL,
    NumFailures int NOT NULL,
    LastFailure datetime NOT NULL,
    PRIMARY KEY (DatabaseName, UserId));
CREATE TABLE ValrariaNtUsers (
    DatabaseName nvarchar(128) NOT NULL,
    NtUser nvarchar(256) NOT NULL,
    UserId nvarchar(128) NOT NULL,
    Enabled int NOT NULL,
    PRIMARY KEY (DatabaseName, NtUser));
CREATE TABLE ValrariaIdentityProviders (
    DatabaseName nvarchar(128) NOT NULL,
    Id nvarchar(64) NOT NULL,
    Name nvarchar(128) NOT NULL,
    Status int NOT NULL,
    LoginUrl nvarchar(512) NULL,
    PRIMARY KEY (DatabaseName, Id));
CREATE TABLE ValrariaOAuthClients (
    client_id nvarchar(64) NOT NULL PRIMARY KEY,
    client_secret nvarchar(128) NOT NULL,
    redirect_uri nvarchar(512) NULL,
    valraria_description nvarchar(256) NULL);
