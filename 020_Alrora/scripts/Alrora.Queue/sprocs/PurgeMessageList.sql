IF OBJECT_ID(N'dbo.PurgeMessageList', N'P') IS NOT NULL DROP PROCEDURE dbo.PurgeMessageList
GO
-- Deletes the listed messages (comma-separated MessageIds) of a device, with their data and
-- processing history. Returns the number deleted per queue type code.
CREATE PROCEDURE dbo.PurgeMessageList
    @deviceId int,
    @strList nvarchar(max)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @ids TABLE (MessageId bigint PRIMARY KEY)
    DECLARE @list xml = CAST(N'<i>' + REPLACE(ISNULL(@strList, N''), N',', N'</i><i>') + N'</i>' AS xml)
    INSERT @ids (MessageId)
    SELECT DISTINCT x.i.value(N'.', N'bigint') FROM @list.nodes(N'/i') x(i) WHERE LEN(x.i.value(N'.', N'nvarchar(32)')) > 0
    DECLARE @deleted TABLE (MessageDataId bigint, QueueTypeCode nvarchar(16))
    DELETE m OUTPUT deleted.MessageDataId, deleted.QueueTypeCode INTO @deleted
    FROM dbo.Message m
    WHERE m.ExternalDeviceId = @deviceId AND m.MessageId IN (SELECT MessageId FROM @ids)
    DELETE d FROM dbo.MessageData d
    WHERE d.MessageDataId IN (SELECT MessageDataId FROM @deleted) AND NOT EXISTS (SELECT 1 FROM dbo.Message m WHERE m.MessageDataId = d.MessageDataId)
    SELECT QueueTypeCode, COUNT(*) AS Deleted FROM @deleted GROUP BY QueueTypeCode
END
GO
