IF OBJECT_ID(N'dbo.PurgeMessages', N'P') IS NOT NULL DROP PROCEDURE dbo.PurgeMessages
GO
-- Deletes a device's messages in one queue that are older than @olderThanXDays days (0: all of
-- them), with their data and processing history. Returns the number of messages deleted.
CREATE PROCEDURE dbo.PurgeMessages
    @deviceId int,
    @processingStatus nvarchar(16),
    @olderThanXDays int
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @deleted TABLE (MessageDataId bigint)
    DECLARE @before datetime2 = DATEADD(day, -ISNULL(@olderThanXDays, 0), SYSUTCDATETIME())
    DELETE m OUTPUT deleted.MessageDataId INTO @deleted
    FROM dbo.Message m
    WHERE m.ExternalDeviceId = @deviceId AND m.QueueTypeCode = @processingStatus AND (ISNULL(@olderThanXDays, 0) = 0 OR m.CreatedDateTime < @before)
    DELETE d FROM dbo.MessageData d
    WHERE d.MessageDataId IN (SELECT MessageDataId FROM @deleted) AND NOT EXISTS (SELECT 1 FROM dbo.Message m WHERE m.MessageDataId = d.MessageDataId)
    SELECT COUNT(*) FROM @deleted
END
GO
