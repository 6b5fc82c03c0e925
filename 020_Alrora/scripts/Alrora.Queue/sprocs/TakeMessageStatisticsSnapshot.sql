IF OBJECT_ID(N'dbo.TakeMessageStatisticsSnapshot', N'P') IS NOT NULL DROP PROCEDURE dbo.TakeMessageStatisticsSnapshot
GO
-- Copies the current statistics of every device into the history.
CREATE PROCEDURE dbo.TakeMessageStatisticsSnapshot
AS
BEGIN
    SET NOCOUNT ON
    INSERT dbo.MessageStatisticHistory (ExternalDeviceId, Queued, Processed, Errors, Filtered, QueuedDeleted, ErrorsDeleted, FilteredDeleted, ProcessedDeleted, MeasurementDateTime)
    SELECT ExternalDeviceId, Queued, Processed, Errors, Filtered, QueuedDeleted, ErrorsDeleted, FilteredDeleted, ProcessedDeleted, SYSUTCDATETIME()
    FROM dbo.MessageStatistic
END
GO
