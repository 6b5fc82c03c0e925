IF OBJECT_ID(N'dbo.ChannelGroupStateView', N'V') IS NOT NULL DROP VIEW dbo.ChannelGroupStateView
GO
-- Channel counts per group by state; a group is alive while its server's heartbeat is younger
-- than a minute.
CREATE VIEW dbo.ChannelGroupStateView AS
SELECT g.ChannelGroupKey, g.ExecutionGroupKey, g.Rowversion,
       COUNT(c.ChannelKey) AS ChannelCount,
       ISNULL(SUM(CASE WHEN c.ActualStateTypeCode = N'Running' THEN 1 ELSE 0 END), 0) AS RunningChannels,
       ISNULL(SUM(CASE WHEN c.ActualStateTypeCode IN (N'Starting', N'Stopping') THEN 1 ELSE 0 END), 0) AS ChangingStateChannels,
       ISNULL(SUM(CASE WHEN c.RequestedStateTypeCode = N'Running' AND c.ActualStateTypeCode = N'Stopped' AND c.LastError IS NOT NULL THEN 1 ELSE 0 END), 0) AS FailedChannels,
       ISNULL(SUM(CASE WHEN c.ActualStateTypeCode = N'Stopped' THEN 1 ELSE 0 END), 0) AS StoppedChannels,
       ISNULL(SUM(CASE WHEN c.IsDisabled = 1 THEN 1 ELSE 0 END), 0) AS DisabledChannels,
       CAST(g.ModifiedDateTime AS datetime) AS LastUpdateDateTimeUTC, 0 AS StateIteration, 0 AS ProcessId, ISNULL(g.ProcessInfo, N'') AS ProcessInfo,
       CAST(CASE WHEN a.LastHeartBeatDateTime >= DATEADD(second, -60, SYSUTCDATETIME()) THEN 1 ELSE 0 END AS bit) AS IsAlive
FROM dbo.ChannelGroup g
JOIN dbo.ApplicationServer a ON a.ApplicationServerKey = g.ApplicationServerKey
LEFT JOIN dbo.Channel c ON c.ChannelGroupKey = g.ChannelGroupKey AND c.IsDeleted = 0
WHERE g.IsDeleted = 0
GROUP BY g.ChannelGroupKey, g.ExecutionGroupKey, g.Rowversion, g.ModifiedDateTime, g.ProcessInfo, a.LastHeartBeatDateTime
GO
