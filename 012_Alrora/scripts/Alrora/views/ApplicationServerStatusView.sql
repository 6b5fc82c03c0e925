IF OBJECT_ID(N'dbo.ApplicationServerStatusView', N'V') IS NOT NULL DROP VIEW dbo.ApplicationServerStatusView
GO
-- Heartbeat state of each server and of its cluster (the newest heartbeat of any member).
CREATE VIEW dbo.ApplicationServerStatusView AS
SELECT a.ApplicationServerKey, ISNULL(a.AlroraVersion, N'') AS AlroraVersion, ISNULL(a.MachineName, N'') AS MachineName, ISNULL(a.Description, N'') AS Description,
       a.ClusterKey, a.IsDisabled, CAST(a.ModifiedDateTime AS datetime) AS ModifiedDateTime, CAST(a.CreatedDateTime AS datetime) AS CreatedDateTime, a.Rowversion AS RowVersion,
       CAST(ISNULL(a.LastHeartBeatDateTime, a.CreatedDateTime) AS datetime) AS LastHeartBeatDateTime, a.IsOwner,
       CAST(CASE WHEN cl.ClusterLastHeartBeatDateTime >= DATEADD(second, -60, SYSUTCDATETIME()) THEN 1 ELSE 0 END AS bit) AS IsClusterAlive,
       cl.ClusterRowversion, CAST(ISNULL(cl.ClusterLastHeartBeatDateTime, a.CreatedDateTime) AS datetime) AS ClusterLastHeartBeatDateTime,
       CAST(a.LastTimeOwnershipTaken AS datetime) AS LastTimeOwnershipTaken,
       DATEDIFF(second, ISNULL(a.LastHeartBeatDateTime, a.CreatedDateTime), SYSUTCDATETIME()) AS OfflineDurationInSeconds,
       CAST(a.LastStartedDateTime AS datetime) AS LastStartedDateTime, a.ServicePort, a.IsDevelopmentServer, ISNULL(a.ServiceUser, N'') AS ServiceUser,
       ISNULL(n.Data, N'') AS Note
FROM dbo.ApplicationServer a
LEFT JOIN dbo.Note n ON n.NoteKey = a.NoteKey
CROSS APPLY (SELECT MAX(m.LastHeartBeatDateTime) AS ClusterLastHeartBeatDateTime, MAX(m.Rowversion) AS ClusterRowversion
             FROM dbo.ApplicationServer m WHERE m.ClusterKey = a.ClusterKey) cl
GO
