-- Code tables, and the rows the installer and the server start from: the configuration
-- repository and the application server under the empty key (RegisterApplicationServer moves
-- the server row to the real key on first start) and the group the system channel belongs to.
INSERT dbo.ChannelStateTypeCode (Code, Description) VALUES
    (N'Stopped', N'Stopped'), (N'Stopping', N'Stopping'), (N'Starting', N'Starting'), (N'Running', N'Running')
GO
INSERT dbo.CompressionTypeCode (Code, Description) VALUES (N'NONE', N'Not compressed'), (N'GZIP', N'GZip')
GO
INSERT dbo.EventSeverityType (EventSeverityId, Description) VALUES
    (0, N'Trace'), (1, N'Debug'), (2, N'Info'), (3, N'Warning'), (4, N'Error'), (5, N'Fatal'), (6, N'Off')
GO
INSERT dbo.ApplicationServer (ApplicationServerKey, ClusterKey, Description, CreatedDateTime, ModifiedDateTime)
VALUES (CAST(0x0 AS uniqueidentifier), CAST(0x0 AS uniqueidentifier), N'Created by the installer', SYSUTCDATETIME(), SYSUTCDATETIME())
GO
INSERT dbo.Repository (RepositoryKey, RepositoryTypeCode, DataSource, Catalog, CreatedDateTime, ModifiedDateTime)
VALUES (CAST(0x0 AS uniqueidentifier), N'CNXN', @@SERVERNAME, DB_NAME(), SYSUTCDATETIME(), SYSUTCDATETIME())
GO
INSERT dbo.ChannelGroup (ChannelGroupKey, ApplicationServerKey, RepositoryKey, ExecutionGroupKey, Name, CreatedDateTime, ModifiedDateTime)
VALUES (CAST(0x0 AS uniqueidentifier), CAST(0x0 AS uniqueidentifier), CAST(0x0 AS uniqueidentifier), CAST(0x0 AS uniqueidentifier), N'System', SYSUTCDATETIME(), SYSUTCDATETIME())
GO
