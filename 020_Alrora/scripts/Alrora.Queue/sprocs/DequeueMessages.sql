IF OBJECT_ID(N'dbo.DequeueMessages', N'P') IS NOT NULL DROP PROCEDURE dbo.DequeueMessages
GO
-- The next @count messages of a device waiting in @queueTypeCode, oldest first, with their data.
CREATE PROCEDURE dbo.DequeueMessages
    @count int,
    @deviceId smallint,
    @queueTypeCode nvarchar(16)
AS
BEGIN
    SET NOCOUNT ON
    SELECT TOP (@count) m.MessageId, m.ExternalDeviceId, m.MessageDataId, m.QueueTypeCode, m.CorrelationKey, m.HasProcessingHistory, m.SourceUri,
        m.MessageType, m.MessageIdentifier, m.MessageDateTime, m.PatientId, m.AccountNumber, m.ExamId, m.Keywords, m.MessageSize, m.AttachmentSize,
        m.CreatedDateTime, m.ModifiedDateTime, d.PluginClassName, d.DataStorageFormat, d.MessageDataBytes, d.AttachmentDataBytes
    FROM dbo.Message m
    JOIN dbo.MessageData d ON d.MessageDataId = m.MessageDataId
    WHERE m.ExternalDeviceId = @deviceId AND m.QueueTypeCode = @queueTypeCode
    ORDER BY m.MessageId
END
GO
