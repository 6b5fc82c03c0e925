IF OBJECT_ID(N'dbo.Cleanup_CNXN', N'P') IS NOT NULL DROP PROCEDURE dbo.Cleanup_CNXN
GO
-- Nightly cleanup of the configuration database: drops event history older than 90 days and
-- change tracking of channels that no longer exist.
CREATE PROCEDURE dbo.Cleanup_CNXN
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM dbo.EventHistory WHERE CreatedDateTime < DATEADD(day, -90, SYSUTCDATETIME())
    DELETE ct FROM dbo.ChangeTracking ct WHERE NOT EXISTS (SELECT 1 FROM dbo.Channel c WHERE c.ChannelKey = ct.ChannelKey)
END
GO
