IF OBJECT_ID(N'dbo.ErrorsLast30Minutes', N'V') IS NOT NULL DROP VIEW dbo.ErrorsLast30Minutes
GO
-- Error events (severity Error and above) of the last 30 minutes per channel and device.
CREATE VIEW dbo.ErrorsLast30Minutes AS
SELECT e.ChannelKey, e.DeviceKey, COUNT(*) AS ErrorCountLast30Min,
       CAST(0 AS bigint) AS InputValidationErrors, CAST(0 AS bigint) AS InputRunTimeErrors,
       CAST(0 AS bigint) AS OutputValidationErrors, CAST(0 AS bigint) AS OutputRunTimeErrors
FROM dbo.EventHistory e
WHERE e.EventSeverityId >= 4 AND e.ChannelKey IS NOT NULL AND e.CreatedDateTime >= DATEADD(minute, -30, SYSUTCDATETIME())
GROUP BY e.ChannelKey, e.DeviceKey
GO
