-- Creates the advanced-services database of the remote integrator hub (the catalog both
-- AdvancedServiceContext classes name) with the tables their models map: 017's
-- (res://Alrora.Integrator.Hub/Model.ssdl), which the registration and hub services use, and 021's
-- older one (res://Alrora.RemoteAgent.Hub/Model.ssdl: RemoteAgentStatus and a few more columns).
-- A column that one model maps and the other does not is nullable or has a default. There are no
-- foreign keys: the hub saves a channel before the configuration it names.
IF DB_ID(N'ELDETOR_AdvancedServices') IS NULL
CREATE DATABASE ELDETOR_AdvancedServices
GO
USE ELDETOR_AdvancedServices
GO
CREATE TABLE dbo.Hub (
    HubKey uniqueidentifier NOT NULL CONSTRAINT PK_Hub PRIMARY KEY,
    Hostname nvarchar(max) NULL,
    InternalUri nvarchar(max) NULL,
    ExternalUri nvarchar(max) NULL,
    HubSecurityType int NOT NULL CONSTRAINT DF_Hub_HubSecurityType DEFAULT (0),
    CertificateName nvarchar(max) NULL,
    CertificateIssuer nvarchar(max) NULL,
    CertificateExpiryDate datetime2 NULL,
    CertificateKeyLength int NULL,
    LastError nvarchar(max) NULL,
    CreatedDateTime datetime2 NOT NULL,
    ModifiedDateTime datetime2 NOT NULL)
GO
CREATE TABLE dbo.RemoteAgent (
    RemoteAgentKey uniqueidentifier NOT NULL CONSTRAINT PK_RemoteAgent PRIMARY KEY,
    InstallationKey uniqueidentifier NOT NULL,
    InstallationThumbprint uniqueidentifier NULL,
    HubKey uniqueidentifier NOT NULL,
    IsAuthorized bit NOT NULL CONSTRAINT DF_RemoteAgent_IsAuthorized DEFAULT (0),
    AuthorizedByUser nvarchar(max) NULL,
    AuthorizedDateTime datetime2 NULL,
    SiteName nvarchar(max) NULL,
    Keywords nvarchar(max) NULL,
    IsProduction bit NOT NULL,
    MachineName nvarchar(max) NULL,
    IPAddress nvarchar(max) NULL,
    City nvarchar(max) NULL,
    State nvarchar(max) NULL,
    Country nvarchar(max) NULL,
    Timezone nvarchar(max) NULL,
    SoftwareVersion nvarchar(max) NULL,
    HubCertificate nvarchar(max) NULL,
    Note nvarchar(max) NULL,
    Queued int NOT NULL CONSTRAINT DF_RemoteAgent_Queued DEFAULT (0),
    Processed int NOT NULL CONSTRAINT DF_RemoteAgent_Processed DEFAULT (0),
    Errored int NOT NULL CONSTRAINT DF_RemoteAgent_Errored DEFAULT (0),
    AlertCount int NOT NULL CONSTRAINT DF_RemoteAgent_AlertCount DEFAULT (0),
    ChannelCount int NOT NULL CONSTRAINT DF_RemoteAgent_ChannelCount DEFAULT (0),
    ChannelRunningCount int NOT NULL CONSTRAINT DF_RemoteAgent_ChannelRunningCount DEFAULT (0),
    InvalidChannelStateCount int NOT NULL CONSTRAINT DF_RemoteAgent_InvalidChannelStateCount DEFAULT (0),
    LastQueuedDateTime datetime2 NULL,
    LastProcessedDateTime datetime2 NULL,
    LastErroredDateTime datetime2 NULL,
    LastAlertDateTime datetime2 NULL,
    LastConnectionDateTime datetime2 NULL,
    LastHeartbeatDateTime datetime2 NULL,
    RemoteDateTimeOffset datetimeoffset NOT NULL CONSTRAINT DF_RemoteAgent_RemoteDateTimeOffset DEFAULT (SYSDATETIMEOFFSET()),
    LastStatsReceiveRateInBytesPerSecond int NOT NULL CONSTRAINT DF_RemoteAgent_LastStatsReceiveRate DEFAULT (0),
    NetworkRateInBytesPerSecond int NOT NULL CONSTRAINT DF_RemoteAgent_NetworkRate DEFAULT (0),
    IsDeleted bit NOT NULL,
    Rowversion rowversion NOT NULL,
    CreatedByUser nvarchar(max) NULL,
    CreatedDateTime datetime2 NOT NULL,
    ModifiedDateTime datetime2 NOT NULL)
GO
CREATE TABLE dbo.RemoteAgentStatus (
    RemoteAgentKey uniqueidentifier NOT NULL CONSTRAINT PK_RemoteAgentStatus PRIMARY KEY,
    ChannelCount int NOT NULL,
    ChannelRunningCount int NOT NULL,
    ChannelErrorCount int NOT NULL,
    LastConnectionDateTime datetime2 NULL,
    LastHeatbeatDateTime datetime2 NULL,
    LastErrorDateTime datetime2 NULL,
    LastChannelStatisticsJson varbinary(max) NULL,
    RemoteDateTime datetimeoffset NOT NULL,
    Rowversion rowversion NOT NULL,
    ModifiedDateTime datetime2 NOT NULL)
GO
CREATE TABLE dbo.Contact (
    ContactKey uniqueidentifier NOT NULL CONSTRAINT PK_Contact PRIMARY KEY,
    RemoteAgentKey uniqueidentifier NOT NULL,
    IsPrimaryContact bit NOT NULL,
    FirstName nvarchar(max) NULL,
    LastName nvarchar(max) NULL,
    EmailAddress nvarchar(max) NULL,
    Note nvarchar(max) NULL,
    CreatedDateTime datetime2 NOT NULL,
    ModifiedDateTime datetime2 NOT NULL CONSTRAINT DF_Contact_ModifiedDateTime DEFAULT (SYSUTCDATETIME()))
GO
CREATE TABLE dbo.Note (
    NoteKey uniqueidentifier NOT NULL CONSTRAINT PK_Note PRIMARY KEY,
    RemoteAgentKey uniqueidentifier NOT NULL,
    Text nvarchar(max) NULL,
    IsDeleted bit NOT NULL,
    CreatedBy nvarchar(max) NULL,
    ModifiedBy nvarchar(max) NULL,
    CreatedDateTime datetime2 NOT NULL,
    ModifiedDateTime datetime2 NOT NULL)
GO
CREATE TABLE dbo.ChannelConfiguration (
    ChannelConfigurationKey uniqueidentifier NOT NULL CONSTRAINT PK_ChannelConfiguration PRIMARY KEY,
    ChannelKey uniqueidentifier NOT NULL,
    ChannelBytes varbinary(max) NULL,
    Description nvarchar(max) NULL,
    IsDeleted bit NOT NULL,
    ExportedModifiedDateTime datetime2 NULL,
    CreatedByUser nvarchar(max) NULL,
    CreatedDateTime datetime2 NOT NULL)
GO
CREATE TABLE dbo.Channel (
    ChannelKey uniqueidentifier NOT NULL CONSTRAINT PK_Channel PRIMARY KEY,
    RemoteAgentKey uniqueidentifier NOT NULL,
    ChannelName nvarchar(max) NULL,
    ActiveChannelConfigurationKey uniqueidentifier NULL,
    ConfigurationKeyAtRemoteAgent uniqueidentifier NULL,
    IsProduction bit NOT NULL,
    RequestedStateTypeCode nvarchar(max) NULL,
    ActualStateTypeCode nvarchar(max) NULL,
    Queued int NOT NULL CONSTRAINT DF_Channel_Queued DEFAULT (0),
    Processed int NOT NULL CONSTRAINT DF_Channel_Processed DEFAULT (0),
    Errored int NOT NULL CONSTRAINT DF_Channel_Errored DEFAULT (0),
    AlertCount int NOT NULL CONSTRAINT DF_Channel_AlertCount DEFAULT (0),
    LastQueuedDateTime datetime2 NULL,
    LastProcessedDateTime datetime2 NULL,
    LastErroredDateTime datetime2 NULL,
    LastAlertDateTime datetime2 NULL,
    IsDeleted bit NOT NULL,
    Rowversion rowversion NOT NULL,
    ConfigurationModifiedDateTime datetime2 NULL,
    CreatedDateTime datetime2 NOT NULL,
    ModifiedDateTime datetime2 NOT NULL)
GO
CREATE TABLE dbo.Route (
    RouteKey uniqueidentifier NOT NULL CONSTRAINT PK_Route PRIMARY KEY,
    RemoteAgentChannelKey uniqueidentifier NOT NULL,
    RemoteAgentQueueKey uniqueidentifier NULL,
    AlroraChannelKey uniqueidentifier NOT NULL,
    AlroraQueueKey uniqueidentifier NULL,
    AlroraChannelName nvarchar(max) NULL,
    RouteDirection int NOT NULL,
    DestinationQueueKey uniqueidentifier NOT NULL CONSTRAINT DF_Route_DestinationQueueKey DEFAULT ('00000000-0000-0000-0000-000000000000'),
    IsDeleted bit NOT NULL CONSTRAINT DF_Route_IsDeleted DEFAULT (0),
    Rowversion rowversion NOT NULL,
    CreatedByUser nvarchar(max) NULL,
    CreatedDateTime datetime2 NOT NULL)
GO
CREATE TABLE dbo.SoftwareVersion (
    Version nvarchar(50) NOT NULL CONSTRAINT PK_SoftwareVersion PRIMARY KEY,
    SoftwareBytes varbinary(max) NULL,
    CreatedDateTime datetime2 NOT NULL)
GO
CREATE TABLE dbo.Alert (
    AlertId bigint IDENTITY(1,1) NOT NULL CONSTRAINT PK_Alert PRIMARY KEY,
    RemoteAgentKey uniqueidentifier NOT NULL,
    ChannelKey uniqueidentifier NULL,
    DeviceKey uniqueidentifier NULL,
    EventSeverity int NOT NULL,
    EventId int NOT NULL,
    AlertText nvarchar(max) NULL,
    EventDateTime datetime2 NOT NULL,
    CreatedDateTime datetime2 NOT NULL)
GO
-- The statistics an integrator pushes for one of its channels (RemoteAgentRegistration.PushStatusAsync).
CREATE PROCEDURE dbo.UpdateChannelStatus
    @RemoteAgentKey uniqueidentifier,
    @ChannelKey uniqueidentifier,
    @ConfigurationKeyAtRemoteAgent uniqueidentifier,
    @ActualStateTypeCode nvarchar(max),
    @Queued int,
    @Processed int,
    @Errored int,
    @LastQueuedDateTime datetime2,
    @LastProcessedDateTime datetime2,
    @LastErroredDateTime datetime2
AS
BEGIN
    SET NOCOUNT ON
    UPDATE dbo.Channel
    SET ConfigurationKeyAtRemoteAgent = @ConfigurationKeyAtRemoteAgent, ActualStateTypeCode = @ActualStateTypeCode,
        Queued = @Queued, Processed = @Processed, Errored = @Errored, LastQueuedDateTime = @LastQueuedDateTime,
        LastProcessedDateTime = @LastProcessedDateTime, LastErroredDateTime = @LastErroredDateTime, ModifiedDateTime = SYSUTCDATETIME()
    WHERE ChannelKey = @ChannelKey AND RemoteAgentKey = @RemoteAgentKey
END
GO
-- The integrator's totals from its channels, with its heartbeat, after a status push.
CREATE PROCEDURE dbo.UpdateRemoteAgentFromChannels
    @RemoteAgentKey uniqueidentifier,
    @LastStatsReceiveRateInBytesPerSecond int,
    @RemoteDateTimeOffset datetimeoffset
AS
BEGIN
    SET NOCOUNT ON
    UPDATE r
    SET Queued = c.Queued, Processed = c.Processed, Errored = c.Errored, ChannelCount = c.ChannelCount,
        ChannelRunningCount = c.ChannelRunningCount, InvalidChannelStateCount = c.InvalidChannelStateCount,
        LastQueuedDateTime = c.LastQueuedDateTime, LastProcessedDateTime = c.LastProcessedDateTime, LastErroredDateTime = c.LastErroredDateTime,
        LastStatsReceiveRateInBytesPerSecond = @LastStatsReceiveRateInBytesPerSecond, RemoteDateTimeOffset = @RemoteDateTimeOffset,
        LastHeartbeatDateTime = SYSUTCDATETIME()
    FROM dbo.RemoteAgent r
    CROSS APPLY (SELECT ISNULL(SUM(Queued), 0) AS Queued, ISNULL(SUM(Processed), 0) AS Processed, ISNULL(SUM(Errored), 0) AS Errored,
                        COUNT(*) AS ChannelCount, ISNULL(SUM(CASE WHEN ActualStateTypeCode = N'Running' THEN 1 ELSE 0 END), 0) AS ChannelRunningCount,
                        ISNULL(SUM(CASE WHEN ActualStateTypeCode <> RequestedStateTypeCode THEN 1 ELSE 0 END), 0) AS InvalidChannelStateCount,
                        MAX(LastQueuedDateTime) AS LastQueuedDateTime, MAX(LastProcessedDateTime) AS LastProcessedDateTime,
                        MAX(LastErroredDateTime) AS LastErroredDateTime
                 FROM dbo.Channel WHERE RemoteAgentKey = r.RemoteAgentKey AND IsDeleted = 0) c
    WHERE r.RemoteAgentKey = @RemoteAgentKey
END
GO
