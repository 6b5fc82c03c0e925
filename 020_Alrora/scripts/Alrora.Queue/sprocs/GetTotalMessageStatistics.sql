IF OBJECT_ID(N'dbo.GetTotalMessageStatistics', N'P') IS NOT NULL DROP PROCEDURE dbo.GetTotalMessageStatistics
GO
-- Totals of every device's statistics; with @greaterThanHoursOld only of the devices whose
-- statistics were last measured at least that many hours ago.
CREATE PROCEDURE dbo.GetTotalMessageStatistics
    @greaterThanHoursOld int
AS
BEGIN
    SET NOCOUNT ON
    SELECT SUM(s.Queued) AS Queued, SUM(s.Processed) AS Processed, SUM(s.Errors) AS Errors, SUM(s.Filtered) AS Filtered,
        SUM(s.QueuedDeleted) AS QueuedDeleted, SUM(s.ProcessedDeleted) AS ProcessedDeleted, SUM(s.ErrorsDeleted) AS ErrorsDeleted, SUM(s.FilteredDeleted) AS FilteredDeleted
    FROM dbo.MessageStatistic s
    WHERE @greaterThanHoursOld IS NULL OR s.MeasurementDateTime <= DATEADD(hour, -@greaterThanHoursOld, SYSUTCDATETIME())
END
GO
