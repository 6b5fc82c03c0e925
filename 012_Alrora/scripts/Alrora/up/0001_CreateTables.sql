-- Tables of the configuration database, as the data layer's model (Model.ssdl) maps them.
CREATE TABLE dbo.ChannelStateTypeCode (
    Code nvarchar(16) NOT NULL CONSTRAINT PK_ChannelStateTypeCode PRIMARY KEY,
    Description nvarchar(256) NULL)
GO
CREATE TABLE dbo.CompressionTypeCode (
    Code nvarchar(16) NOT NULL CONSTRAINT PK_CompressionTypeCode PRIMARY KEY,
    Description nvarchar(256) NULL)
GO
CREATE TABLE dbo.EventSeverityType (
    EventSeverityId int NOT NULL CONSTRAINT PK_EventSeverityType PRIMARY KEY,
    Description nvarchar(64) NULL)
GO
CREATE TABLE dbo.Attachment (
    AttachmentHashKey uniqueidentifier NOT NULL CONSTRAINT PK_Attachment PRIMARY KEY,
    Name nvarchar(256) NULL,
    UncompressedSize int NOT NULL,
    CompressedSize int NOT NULL,
    CompressedFileBytes varbinary(max) NULL,
    CreatedDateTime datetime2 NOT NULL,
    CompressionTypeCode nvarchar(16) NOT NULL)
GO
CREATE TABLE dbo.Note (
    NoteKey uniqueidentifier NOT NULL CONSTRAINT PK_Note PRIMARY KEY,
    Data nvarchar(max) NULL,
    AttachmentKey uniqueidentifier NULL CONSTRAINT FK_Note_Attachment REFERENCES dbo.Attachment (AttachmentHashKey),
    CreatedBy nvarchar(256) NULL,
    ModifiedBy nvarchar(256) NULL,
    CreatedDateTime datetime2 NOT NULL,
    ModifiedDateTime datetime2 NOT NULL)
GO
CREATE TABLE dbo.ApplicationServer (
    ApplicationServerKey uniqueidentifier NOT NULL CONSTRAINT PK_ApplicationServer PRIMARY KEY,
    ClusterKey uniqueidentifier NOT NULL,
    MachineName nvarchar(256) NULL,
    ServicePort int NOT NULL CONSTRAINT DF_ApplicationServer_ServicePort DEFAULT (0),
    ServiceUser nvarchar(256) NULL,
    IsOwner bit NOT NULL CONSTRAINT DF_ApplicationServer_IsOwner DEFAULT (0),
    IsDisabled bit NOT NULL CONSTRAINT DF_ApplicationServer_IsDisabled DEFAULT (0),
    IsDevelopmentServer bit NOT NULL CONSTRAINT DF_ApplicationServer_IsDevelopmentServer DEFAULT (0),
    LastTimeOwnershipTaken datetime2 NULL,
    LastHeartBeatDateTime datetime2 NULL,
    LastStartedDateTime datetime2 NULL,
    Description nvarchar(1024) NULL,
    NoteKey uniqueidentifier NULL,
    AlroraVersion nvarchar(64) NULL,
    MachineStatistics varbinary(max) NULL,
    Rowversion rowversion NOT NULL,
    CreatedDateTime datetime2 NOT NULL,
    ModifiedDateTime datetime2 NOT NULL)
GO
CREATE TABLE dbo.Repository (
    RepositoryKey uniqueidentifier NOT NULL CONSTRAINT PK_Repository PRIMARY KEY,
    RepositoryTypeCode nvarchar(16) NOT NULL,
    DataSource nvarchar(256) NULL,
    Catalog nvarchar(256) NULL,
    UserSettings varbinary(max) NULL,
    IsBackupEnabled bit NOT NULL CONSTRAINT DF_Repository_IsBackupEnabled DEFAULT (0),
    IsIndexMaintenanceEnabled bit NOT NULL CONSTRAINT DF_Repository_IsIndexMaintenanceEnabled DEFAULT (0),
    IsIntegrityCheckEnabled bit NOT NULL CONSTRAINT DF_Repository_IsIntegrityCheckEnabled DEFAULT (0),
    IsNightlyCleanupScriptEnabled bit NOT NULL CONSTRAINT DF_Repository_IsNightlyCleanupScriptEnabled DEFAULT (0),
    MaintenanceTime time NOT NULL CONSTRAINT DF_Repository_MaintenanceTime DEFAULT ('02:00'),
    FullBackupDayOfWeek int NOT NULL CONSTRAINT DF_Repository_FullBackupDayOfWeek DEFAULT (0),
    BackupPath nvarchar(1024) NULL,
    RecoveryModel nvarchar(64) NULL,
    LastMaintenanceDateTimeUTC datetime2 NULL,
    LastLogBackupDateTime datetime2 NULL,
    LastDifferentialBackupDateTime datetime2 NULL,
    LastFullBackupDateTime datetime2 NULL,
    LastIndexMaintenanceDateTime datetime2 NULL,
    LastIntegrityCheckDateTime datetime2 NULL,
    LastNightlyCleanupDateTime datetime2 NULL,
    NoteKey uniqueidentifier NULL CONSTRAINT FK_Repository_Note REFERENCES dbo.Note (NoteKey),
    IsDisabled bit NOT NULL CONSTRAINT DF_Repository_IsDisabled DEFAULT (0),
    Rowversion rowversion NOT NULL,
    CreatedDateTime datetime2 NOT NULL,
    ModifiedDateTime datetime2 NOT NULL)
GO
CREATE TABLE dbo.ChannelGroup (
    ChannelGroupKey uniqueidentifier NOT NULL CONSTRAINT PK_ChannelGroup PRIMARY KEY,
    ParentKey uniqueidentifier NULL CONSTRAINT FK_ChannelGroup_Parent REFERENCES dbo.ChannelGroup (ChannelGroupKey),
    ApplicationServerKey uniqueidentifier NOT NULL CONSTRAINT FK_ChannelGroup_ApplicationServer REFERENCES dbo.ApplicationServer (ApplicationServerKey) ON UPDATE CASCADE,
    RepositoryKey uniqueidentifier NOT NULL CONSTRAINT FK_ChannelGroup_Repository REFERENCES dbo.Repository (RepositoryKey),
    ExecutionGroupKey uniqueidentifier NOT NULL,
    Sequence int NOT NULL CONSTRAINT DF_ChannelGroup_Sequence DEFAULT (0),
    Name nvarchar(256) NOT NULL,
    Keywords nvarchar(max) NULL,
    Description nvarchar(max) NULL,
    NoteKey uniqueidentifier NULL CONSTRAINT FK_ChannelGroup_Note REFERENCES dbo.Note (NoteKey),
    ProcessInfo nvarchar(max) NULL,
    IsDeleted bit NOT NULL CONSTRAINT DF_ChannelGroup_IsDeleted DEFAULT (0),
    Rowversion rowversion NOT NULL,
    CreatedDateTime datetime2 NOT NULL,
    ModifiedDateTime datetime2 NOT NULL)
GO
CREATE TABLE dbo.Channel (
    ChannelKey uniqueidentifier NOT NULL CONSTRAINT PK_Channel PRIMARY KEY,
    ChannelGroupKey uniqueidentifier NOT NULL CONSTRAINT FK_Channel_ChannelGroup REFERENCES dbo.ChannelGroup (ChannelGroupKey),
    Name nvarchar(256) NOT NULL,
    Description nvarchar(max) NULL,
    Sequence int NOT NULL CONSTRAINT DF_Channel_Sequence DEFAULT (0),
    ConfigurationVersion int NOT NULL CONSTRAINT DF_Channel_ConfigurationVersion DEFAULT (0),
    ConfigurationModifiedDateTime datetime2 NOT NULL,
    RequestedStateTypeCode nvarchar(16) NOT NULL CONSTRAINT FK_Channel_RequestedState REFERENCES dbo.ChannelStateTypeCode (Code),
    ActualStateTypeCode nvarchar(16) NOT NULL CONSTRAINT FK_Channel_ActualState REFERENCES dbo.ChannelStateTypeCode (Code),
    ChangeTrackingMode int NOT NULL CONSTRAINT DF_Channel_ChangeTrackingMode DEFAULT (0),
    LastError nvarchar(max) NULL,
    IsDeleted bit NOT NULL CONSTRAINT DF_Channel_IsDeleted DEFAULT (0),
    IsDisabled bit NOT NULL CONSTRAINT DF_Channel_IsDisabled DEFAULT (0),
    Flags int NOT NULL CONSTRAINT DF_Channel_Flags DEFAULT (0),
    LastBackupDateTime datetime2 NULL,
    Keywords nvarchar(max) NULL,
    LockUser nvarchar(256) NULL,
    LockDateTime datetime2 NULL,
    Rowversion rowversion NOT NULL,
    CreatedDateTime datetime2 NOT NULL,
    ModifiedDateTime datetime2 NOT NULL)
GO
CREATE TABLE dbo.Plugin (
    PluginKey uniqueidentifier NOT NULL CONSTRAINT PK_Plugin PRIMARY KEY,
    PluginClassName nvarchar(512) NOT NULL,
    AssemblyVersion nvarchar(64) NULL,
    DisplayName nvarchar(256) NULL,
    Description nvarchar(max) NULL,
    FileVersion nvarchar(64) NULL,
    BuildDateTime datetime2 NULL,
    AssemblyHashKey uniqueidentifier NULL,
    AssemblyNameString nvarchar(1024) NULL,
    PluginType int NOT NULL CONSTRAINT DF_Plugin_PluginType DEFAULT (0),
    UserInterfaceTypeName nvarchar(512) NULL,
    InDataTypeName nvarchar(512) NULL,
    OutDataTypeName nvarchar(512) NULL,
    Flags int NOT NULL CONSTRAINT DF_Plugin_Flags DEFAULT (0),
    IsDisabled bit NOT NULL CONSTRAINT DF_Plugin_IsDisabled DEFAULT (0),
    IsDeleted bit NOT NULL CONSTRAINT DF_Plugin_IsDeleted DEFAULT (0),
    Rowversion rowversion NOT NULL,
    CreatedDateTime datetime2 NOT NULL,
    ModifiedDateTime datetime2 NOT NULL)
GO
CREATE TABLE dbo.Device (
    DeviceKey uniqueidentifier NOT NULL CONSTRAINT PK_Device PRIMARY KEY,
    ChannelKey uniqueidentifier NOT NULL CONSTRAINT FK_Device_Channel REFERENCES dbo.Channel (ChannelKey),
    PluginKey uniqueidentifier NOT NULL CONSTRAINT FK_Device_Plugin REFERENCES dbo.Plugin (PluginKey),
    Name nvarchar(256) NULL,
    Sequence int NOT NULL CONSTRAINT DF_Device_Sequence DEFAULT (0),
    ConfigurationBytes varbinary(max) NULL,
    ConfigurationVersion int NOT NULL CONSTRAINT DF_Device_ConfigurationVersion DEFAULT (0),
    ConfigurationModifiedDateTime datetime2 NOT NULL,
    AttachmentCount int NOT NULL CONSTRAINT DF_Device_AttachmentCount DEFAULT (0),
    Status nvarchar(4000) NULL,
    Keywords nvarchar(max) NULL,
    IsDeleted bit NOT NULL CONSTRAINT DF_Device_IsDeleted DEFAULT (0),
    IsPaused bit NOT NULL CONSTRAINT DF_Device_IsPaused DEFAULT (0),
    Rowversion rowversion NOT NULL,
    CreatedDateTime datetime2 NOT NULL,
    ModifiedDateTime datetime2 NOT NULL)
GO
CREATE TABLE dbo.AssemblyFile (
    AssemblyFileKey uniqueidentifier NOT NULL CONSTRAINT PK_AssemblyFile PRIMARY KEY,
    Name nvarchar(256) NOT NULL,
    AssemblyVersion nvarchar(64) NOT NULL,
    FileVersion nvarchar(64) NULL,
    AssemblyNameString nvarchar(1024) NULL,
    BuildDateTime datetime2 NULL,
    IsDevice bit NOT NULL CONSTRAINT DF_AssemblyFile_IsDevice DEFAULT (0),
    ProductName nvarchar(256) NULL,
    CompanyName nvarchar(256) NULL,
    Comments nvarchar(max) NULL,
    CompressionTypeCode nvarchar(16) NOT NULL CONSTRAINT FK_AssemblyFile_CompressionTypeCode REFERENCES dbo.CompressionTypeCode (Code),
    CompressedFileBytes varbinary(max) NULL,
    CompressedSize int NOT NULL,
    UncompressedSize int NOT NULL,
    Rowversion rowversion NOT NULL,
    CreatedDateTime datetime2 NOT NULL)
GO
CREATE INDEX IX_AssemblyFile_Name_AssemblyVersion ON dbo.AssemblyFile (Name, AssemblyVersion)
GO
CREATE TABLE dbo.DeviceAssemblyFile (
    DeviceKey uniqueidentifier NOT NULL CONSTRAINT FK_DeviceAssemblyFile_Device REFERENCES dbo.Device (DeviceKey) ON DELETE CASCADE,
    AssemblyFileKey uniqueidentifier NOT NULL CONSTRAINT FK_DeviceAssemblyFile_AssemblyFile REFERENCES dbo.AssemblyFile (AssemblyFileKey) ON DELETE CASCADE,
    CONSTRAINT PK_DeviceAssemblyFile PRIMARY KEY (DeviceKey, AssemblyFileKey))
GO
CREATE TABLE dbo.DeviceAttachment (
    DeviceKey uniqueidentifier NOT NULL CONSTRAINT FK_DeviceAttachment_Device REFERENCES dbo.Device (DeviceKey) ON DELETE CASCADE,
    AttachmentHashKey uniqueidentifier NOT NULL CONSTRAINT FK_DeviceAttachment_Attachment REFERENCES dbo.Attachment (AttachmentHashKey) ON DELETE CASCADE,
    CONSTRAINT PK_DeviceAttachment PRIMARY KEY (DeviceKey, AttachmentHashKey))
GO
CREATE TABLE dbo.PluginAssemblyFile (
    PluginKey uniqueidentifier NOT NULL CONSTRAINT FK_PluginAssemblyFile_Plugin REFERENCES dbo.Plugin (PluginKey) ON DELETE CASCADE,
    AssemblyFileKey uniqueidentifier NOT NULL CONSTRAINT FK_PluginAssemblyFile_AssemblyFile REFERENCES dbo.AssemblyFile (AssemblyFileKey) ON DELETE CASCADE,
    CONSTRAINT PK_PluginAssemblyFile PRIMARY KEY (PluginKey, AssemblyFileKey))
GO
CREATE TABLE dbo.ChangeTracking (
    ChangeTrackingId int IDENTITY(1,1) NOT NULL CONSTRAINT PK_ChangeTracking PRIMARY KEY,
    ChannelKey uniqueidentifier NOT NULL,
    ConfigurationVersion int NOT NULL,
    ChannelName nvarchar(256) NULL,
    [User] nvarchar(256) NULL,
    Comments nvarchar(2048) NULL,
    ChangeTrackingBytes varbinary(max) NULL,
    CreatedDateTime datetime2 NOT NULL,
    ModifiedDateTime datetime2 NOT NULL)
GO
CREATE TABLE dbo.Configuration (
    ConfigurationId int IDENTITY(1,1) NOT NULL CONSTRAINT PK_Configuration PRIMARY KEY,
    Namespace nvarchar(256) NULL,
    ConfigurationKey uniqueidentifier NOT NULL CONSTRAINT UQ_Configuration_ConfigurationKey UNIQUE,
    ConfigurationBytes varbinary(max) NULL,
    Rowversion rowversion NOT NULL,
    CreatedDateTime datetime2 NOT NULL,
    ModifiedDateTime datetime2 NOT NULL)
GO
CREATE TABLE dbo.EventHistory (
    EventHistoryId int IDENTITY(1,1) NOT NULL CONSTRAINT PK_EventHistory PRIMARY KEY,
    ApplicationServerKey uniqueidentifier NULL,
    ChannelKey uniqueidentifier NULL,
    DeviceKey uniqueidentifier NULL,
    EventId int NOT NULL,
    EventSeverityId int NOT NULL CONSTRAINT FK_EventHistory_EventSeverityType REFERENCES dbo.EventSeverityType (EventSeverityId),
    Event nvarchar(max) NULL,
    CreatedDateTime datetime2 NOT NULL CONSTRAINT DF_EventHistory_CreatedDateTime DEFAULT (SYSUTCDATETIME()))
GO
CREATE TABLE dbo.NugetRepository (
    NugetRepositoryKey uniqueidentifier NOT NULL CONSTRAINT PK_NugetRepository PRIMARY KEY,
    Name nvarchar(256) NOT NULL,
    Uri nvarchar(1024) NOT NULL,
    [User] nvarchar(256) NULL,
    Password nvarchar(1024) NULL,
    UseIntegratedSecurity bit NOT NULL CONSTRAINT DF_NugetRepository_UseIntegratedSecurity DEFAULT (0),
    IsDisabled bit NOT NULL CONSTRAINT DF_NugetRepository_IsDisabled DEFAULT (0),
    CreatedDateTime datetime2 NOT NULL,
    ModifiedDateTime datetime2 NOT NULL)
GO
