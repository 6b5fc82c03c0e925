IF OBJECT_ID(N'dbo.AddMessageStatistic', N'P') IS NOT NULL DROP PROCEDURE dbo.AddMessageStatistic
GO
-- Adds @count to one counter of a device's statistics row (Queued, Processed, Errors, Filtered
-- or one of their *Deleted counters). The *Today counters restart on a new day of the year.
CREATE PROCEDURE dbo.AddMessageStatistic
    @externalDeviceId smallint,
    @counter nvarchar(32),
    @count int
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @now datetime2 = SYSUTCDATETIME()
    DECLARE @today int = DATEPART(dayofyear, @now)
    IF NOT EXISTS (SELECT 1 FROM dbo.MessageStatistic WHERE ExternalDeviceId = @externalDeviceId)
        INSERT dbo.MessageStatistic (ExternalDeviceId, TodayDayOfYear, MeasurementDateTime) VALUES (@externalDeviceId, @today, @now)
    UPDATE dbo.MessageStatistic SET
        QueuedToday = CASE WHEN TodayDayOfYear = @today THEN QueuedToday ELSE 0 END + CASE WHEN @counter = N'Queued' THEN @count ELSE 0 END,
        ProcessedToday = CASE WHEN TodayDayOfYear = @today THEN ProcessedToday ELSE 0 END + CASE WHEN @counter = N'Processed' THEN @count ELSE 0 END,
        ErrorsToday = CASE WHEN TodayDayOfYear = @today THEN ErrorsToday ELSE 0 END + CASE WHEN @counter = N'Errors' THEN @count ELSE 0 END,
        FilteredToday = CASE WHEN TodayDayOfYear = @today THEN FilteredToday ELSE 0 END + CASE WHEN @counter = N'Filtered' THEN @count ELSE 0 END,
        TodayDayOfYear = @today,
        Queued = Queued + CASE WHEN @counter = N'Queued' THEN @count ELSE 0 END,
        Processed = Processed + CASE WHEN @counter = N'Processed' THEN @count ELSE 0 END,
        Errors = Errors + CASE WHEN @counter = N'Errors' THEN @count ELSE 0 END,
        Filtered = Filtered + CASE WHEN @counter = N'Filtered' THEN @count ELSE 0 END,
        QueuedDeleted = QueuedDeleted + CASE WHEN @counter = N'QueuedDeleted' THEN @count ELSE 0 END,
        ProcessedDeleted = ProcessedDeleted + CASE WHEN @counter = N'ProcessedDeleted' THEN @count ELSE 0 END,
        ErrorsDeleted = ErrorsDeleted + CASE WHEN @counter = N'ErrorsDeleted' THEN @count ELSE 0 END,
        FilteredDeleted = FilteredDeleted + CASE WHEN @counter = N'FilteredDeleted' THEN @count ELSE 0 END,
        LastQueuedDateTime = CASE WHEN @counter = N'Queued' THEN @now ELSE LastQueuedDateTime END,
        LastProcessedDateTime = CASE WHEN @counter = N'Processed' THEN @now ELSE LastProcessedDateTime END,
        LastErrorDateTime = CASE WHEN @counter = N'Errors' THEN @now ELSE LastErrorDateTime END,
        MeasurementDateTime = @now
    WHERE ExternalDeviceId = @externalDeviceId
END
GO
