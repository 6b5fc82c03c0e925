IF OBJECT_ID(N'dbo.DeviceStateView', N'V') IS NOT NULL DROP VIEW dbo.DeviceStateView
GO
-- Device state rows; OperationalState is the stored device status.
CREATE VIEW dbo.DeviceStateView AS
SELECT d.ChannelKey, d.DeviceKey, d.PluginKey, d.Name AS DeviceName, d.Keywords, d.Status, d.IsPaused, d.IsDeleted, d.Rowversion,
       CAST(d.ModifiedDateTime AS datetime) AS LastUpdateDateTimeUTC, ISNULL(d.Status, N'') AS OperationalState
FROM dbo.Device d
GO
