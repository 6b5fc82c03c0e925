-- Tables of a queue database, as the queue model (QueueModel.ssdl) maps them.
CREATE TABLE dbo.ExternalDevice (
    ExternalDeviceId smallint IDENTITY(1,1) NOT NULL CONSTRAINT PK_ExternalDevice PRIMARY KEY,
    DeviceKey uniqueidentifier NOT NULL CONSTRAINT UQ_ExternalDevice_DeviceKey UNIQUE,
    ChannelKey uniqueidentifier NOT NULL,
    MessageRetentionInDays int NULL,
    IsDeleted bit NOT NULL CONSTRAINT DF_ExternalDevice_IsDeleted DEFAULT (0),
    CreatedDateTime datetime2 NOT NULL,
    ModifiedDateTime datetime2 NOT NULL)
GO
CREATE TABLE dbo.MessageData (
    MessageDataId bigint IDENTITY(1,1) NOT NULL CONSTRAINT PK_MessageData PRIMARY KEY,
    PluginClassName nvarchar(512) NULL,
    DataStorageFormat tinyint NOT NULL,
    MessageDataBytes varbinary(max) NULL,
    AttachmentDataBytes varbinary(max) NULL,
    CreatedDateTime datetime2 NOT NULL)
GO
CREATE TABLE dbo.Message (
    MessageId bigint IDENTITY(1,1) NOT NULL CONSTRAINT PK_Message PRIMARY KEY,
    ExternalDeviceId smallint NOT NULL CONSTRAINT FK_Message_ExternalDevice REFERENCES dbo.ExternalDevice (ExternalDeviceId),
    MessageDataId bigint NOT NULL CONSTRAINT FK_Message_MessageData REFERENCES dbo.MessageData (MessageDataId),
    QueueTypeCode nvarchar(16) NOT NULL,
    CorrelationKey uniqueidentifier NULL,
    HasProcessingHistory bit NOT NULL CONSTRAINT DF_Message_HasProcessingHistory DEFAULT (0),
    SourceUri nvarchar(1024) NULL,
    MessageType nvarchar(256) NULL,
    MessageIdentifier nvarchar(256) NULL,
    MessageDateTime datetime2 NULL,
    PatientId nvarchar(256) NULL,
    AccountNumber nvarchar(256) NULL,
    ExamId nvarchar(256) NULL,
    Keywords nvarchar(max) NULL,
    MessageSize int NOT NULL,
    AttachmentSize int NOT NULL,
    CreatedDateTime datetime2 NOT NULL,
    ModifiedDateTime datetime2 NOT NULL)
GO
CREATE INDEX IX_Message_Device_Queue ON dbo.Message (ExternalDeviceId, QueueTypeCode, MessageId)
GO
CREATE INDEX IX_Message_Device_Created ON dbo.Message (ExternalDeviceId, CreatedDateTime)
GO
CREATE TABLE dbo.ProcessingHistory (
    ProcessingHistoryId bigint IDENTITY(1,1) NOT NULL CONSTRAINT PK_ProcessingHistory PRIMARY KEY,
    MessageId bigint NOT NULL CONSTRAINT FK_ProcessingHistory_Message REFERENCES dbo.Message (MessageId) ON DELETE CASCADE,
    DataStorageFormat tinyint NOT NULL,
    MessageSize int NOT NULL,
    MessageDataBytes varbinary(max) NULL,
    ProcessingTime int NOT NULL,
    CreatedDateTime datetime2 NOT NULL)
GO
CREATE INDEX IX_ProcessingHistory_Message ON dbo.ProcessingHistory (MessageId)
GO
CREATE TABLE dbo.MessageStatistic (
    ExternalDeviceId smallint NOT NULL CONSTRAINT PK_MessageStatistic PRIMARY KEY
        CONSTRAINT FK_MessageStatistic_ExternalDevice REFERENCES dbo.ExternalDevice (ExternalDeviceId) ON DELETE CASCADE,
    Queued bigint NOT NULL CONSTRAINT DF_MessageStatistic_Queued DEFAULT (0),
    Processed bigint NOT NULL CONSTRAINT DF_MessageStatistic_Processed DEFAULT (0),
    Errors bigint NOT NULL CONSTRAINT DF_MessageStatistic_Errors DEFAULT (0),
    Filtered bigint NOT NULL CONSTRAINT DF_MessageStatistic_Filtered DEFAULT (0),
    QueuedDeleted bigint NOT NULL CONSTRAINT DF_MessageStatistic_QueuedDeleted DEFAULT (0),
    ProcessedDeleted bigint NOT NULL CONSTRAINT DF_MessageStatistic_ProcessedDeleted DEFAULT (0),
    ErrorsDeleted bigint NOT NULL CONSTRAINT DF_MessageStatistic_ErrorsDeleted DEFAULT (0),
    FilteredDeleted bigint NOT NULL CONSTRAINT DF_MessageStatistic_FilteredDeleted DEFAULT (0),
    LastQueuedDateTime datetime2 NULL,
    LastProcessedDateTime datetime2 NULL,
    LastErrorDateTime datetime2 NULL,
    QueuedToday int NOT NULL CONSTRAINT DF_MessageStatistic_QueuedToday DEFAULT (0),
    ProcessedToday int NOT NULL CONSTRAINT DF_MessageStatistic_ProcessedToday DEFAULT (0),
    ErrorsToday int NOT NULL CONSTRAINT DF_MessageStatistic_ErrorsToday DEFAULT (0),
    FilteredToday int NOT NULL CONSTRAINT DF_MessageStatistic_FilteredToday DEFAULT (0),
    TodayDayOfYear int NOT NULL CONSTRAINT DF_MessageStatistic_TodayDayOfYear DEFAULT (0),
    MeasurementDateTime datetime2 NOT NULL)
GO
CREATE TABLE dbo.MessageStatisticHistory (
    MessageStatisticHistoryId int IDENTITY(1,1) NOT NULL CONSTRAINT PK_MessageStatisticHistory PRIMARY KEY,
    ExternalDeviceId smallint NOT NULL CONSTRAINT FK_MessageStatisticHistory_ExternalDevice REFERENCES dbo.ExternalDevice (ExternalDeviceId) ON DELETE CASCADE,
    Queued bigint NOT NULL,
    Processed bigint NOT NULL,
    Errors bigint NOT NULL,
    Filtered bigint NOT NULL,
    QueuedDeleted bigint NOT NULL,
    ErrorsDeleted bigint NOT NULL,
    FilteredDeleted bigint NOT NULL,
    ProcessedDeleted bigint NOT NULL,
    MeasurementDateTime datetime2 NOT NULL)
GO
CREATE INDEX IX_MessageStatisticHistory_Device_Measurement ON dbo.MessageStatisticHistory (ExternalDeviceId, MeasurementDateTime)
GO
CREATE TABLE dbo.QueueConfiguration (
    Name nvarchar(128) NOT NULL CONSTRAINT PK_QueueConfiguration PRIMARY KEY,
    UserInt int NULL,
    ConfigurationBytes varbinary(max) NULL,
    Rowversion rowversion NOT NULL,
    CreatedDateTime datetime2 NOT NULL,
    ModifiedDateTime datetime2 NOT NULL)
GO
INSERT dbo.QueueConfiguration (Name, UserInt, CreatedDateTime, ModifiedDateTime) VALUES (N'MessageRetentionInDays', 90, SYSUTCDATETIME(), SYSUTCDATETIME())
GO
