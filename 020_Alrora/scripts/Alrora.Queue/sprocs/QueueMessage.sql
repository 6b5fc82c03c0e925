IF OBJECT_ID(N'dbo.QueueMessage', N'P') IS NOT NULL DROP PROCEDURE dbo.QueueMessage
GO
-- Stores a message and its data for a device and counts it as queued. Returns the new ids.
CREATE PROCEDURE dbo.QueueMessage
    @deviceId smallint,
    @CorrelationKey uniqueidentifier,
    @queueTypeCode nvarchar(16),
    @messageDataBytes varbinary(max),
    @attachmentDataBytes varbinary(max),
    @hasProcessingHistory bit,
    @messageIdentifier nvarchar(256),
    @messageType nvarchar(256),
    @messageDateTime datetime2,
    @pluginClassName nvarchar(512),
    @dataStorageFormat int,
    @patientId nvarchar(256),
    @accountNumber nvarchar(256),
    @examId nvarchar(256),
    @keywords nvarchar(max),
    @sourceURI nvarchar(1024),
    @messageSize int,
    @attachmentSize int
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @now datetime2 = SYSUTCDATETIME()
    DECLARE @messageDataId bigint, @messageId bigint
    BEGIN TRANSACTION
    INSERT dbo.MessageData (PluginClassName, DataStorageFormat, MessageDataBytes, AttachmentDataBytes, CreatedDateTime)
    VALUES (@pluginClassName, ISNULL(@dataStorageFormat, 0), @messageDataBytes, @attachmentDataBytes, @now)
    SET @messageDataId = SCOPE_IDENTITY()
    INSERT dbo.Message (ExternalDeviceId, MessageDataId, QueueTypeCode, CorrelationKey, HasProcessingHistory, SourceUri, MessageType, MessageIdentifier,
        MessageDateTime, PatientId, AccountNumber, ExamId, Keywords, MessageSize, AttachmentSize, CreatedDateTime, ModifiedDateTime)
    VALUES (@deviceId, @messageDataId, @queueTypeCode, @CorrelationKey, ISNULL(@hasProcessingHistory, 0), @sourceURI, @messageType, @messageIdentifier,
        @messageDateTime, @patientId, @accountNumber, @examId, @keywords, ISNULL(@messageSize, 0), ISNULL(@attachmentSize, 0), @now, @now)
    SET @messageId = SCOPE_IDENTITY()
    EXEC dbo.AddMessageStatistic @deviceId, N'Queued', 1
    COMMIT TRANSACTION
    SELECT @messageId AS MessageId, @messageDataId AS MessageDataId, @now AS CreatedDateTime
END
GO
