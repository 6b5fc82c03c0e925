IF OBJECT_ID(N'dbo.ChannelStateView', N'V') IS NOT NULL DROP VIEW dbo.ChannelStateView
GO
-- Channel state rows, newest change last by Rowversion. The runtime counters are not kept in
-- this database, so they are NULL (read as unknown).
CREATE VIEW dbo.ChannelStateView AS
SELECT c.ChannelGroupKey, c.ChannelKey, c.Name AS ChannelName, c.Sequence, c.ConfigurationVersion, c.RequestedStateTypeCode, c.ActualStateTypeCode,
       c.LastError, c.IsDeleted, c.Flags, c.LockUser, c.LockDateTime, c.Rowversion,
       g.ExecutionGroupKey,
       CAST(NULL AS bigint) AS MessageCount, CAST(NULL AS bigint) AS InProcessCount, CAST(NULL AS int) AS CacheCountOverride,
       CAST(NULL AS bigint) AS MaximumLifetimeMessageCount, CAST(NULL AS bigint) AS CurrentLifetimeMessageCount, CAST(NULL AS int) AS OverheadCount,
       CAST(NULL AS int) AS InputValidationErrors, CAST(NULL AS int) AS InputRunTimeErrors, CAST(NULL AS int) AS OutputValidationErrors, CAST(NULL AS int) AS OutputRunTimeErrors,
       CAST(NULL AS bigint) AS MessagesReceived24Hour, CAST(NULL AS bigint) AS MessagesSent24Hour, CAST(NULL AS bigint) AS CommandsReceived24Hour, CAST(NULL AS bigint) AS CommandsSent24Hour,
       CAST(NULL AS int) AS InputRunTimeErrors24Hour, CAST(NULL AS int) AS InputValidationErrors24Hour, CAST(NULL AS int) AS OutputRunTimeErrors24Hour, CAST(NULL AS int) AS OutputValidationErrors24Hour,
       CAST(c.ModifiedDateTime AS datetime) AS LastUpdateDateTimeUTC, c.ConfigurationVersion AS StateIteration, 0 AS NumberOfBuffers
FROM dbo.Channel c
JOIN dbo.ChannelGroup g ON g.ChannelGroupKey = c.ChannelGroupKey
GO
