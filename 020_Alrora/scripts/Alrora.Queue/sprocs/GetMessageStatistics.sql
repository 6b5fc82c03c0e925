IF OBJECT_ID(N'dbo.GetMessageStatistics', N'P') IS NOT NULL DROP PROCEDURE dbo.GetMessageStatistics
GO
-- Statistics snapshots of the listed devices (comma-separated ExternalDeviceIds; NULL: every
-- device) taken between the two dates, each with the device's key.
CREATE PROCEDURE dbo.GetMessageStatistics
    @deviceIdList nvarchar(max),
    @startDateRange datetime2,
    @endDateRange datetime2
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @ids TABLE (ExternalDeviceId smallint PRIMARY KEY)
    IF @deviceIdList IS NOT NULL
    BEGIN
        DECLARE @list xml = CAST(N'<i>' + REPLACE(@deviceIdList, N',', N'</i><i>') + N'</i>' AS xml)
        INSERT @ids (ExternalDeviceId)
        SELECT DISTINCT x.i.value(N'.', N'smallint') FROM @list.nodes(N'/i') x(i) WHERE LEN(x.i.value(N'.', N'nvarchar(16)')) > 0
    END
    SELECT h.MessageStatisticHistoryId, h.ExternalDeviceId, h.Queued, h.Processed, h.Errors, h.Filtered, h.QueuedDeleted, h.ErrorsDeleted,
        h.FilteredDeleted, h.ProcessedDeleted, h.MeasurementDateTime, e.DeviceKey
    FROM dbo.MessageStatisticHistory h
    JOIN dbo.ExternalDevice e ON e.ExternalDeviceId = h.ExternalDeviceId
    WHERE (@deviceIdList IS NULL OR h.ExternalDeviceId IN (SELECT ExternalDeviceId FROM @ids))
      AND (@startDateRange IS NULL OR h.MeasurementDateTime >= @startDateRange)
      AND (@endDateRange IS NULL OR h.MeasurementDateTime <= @endDateRange)
    ORDER BY h.ExternalDeviceId, h.MeasurementDateTime
END
GO
