IF OBJECT_ID(N'dbo.ChannelEventView', N'V') IS NOT NULL DROP VIEW dbo.ChannelEventView
GO
-- One row per channel with the server and execution group that run it.
CREATE VIEW dbo.ChannelEventView AS
SELECT a.ClusterKey, g.ApplicationServerKey, c.ChannelGroupKey, g.ExecutionGroupKey, c.ChannelKey, c.Name, c.ConfigurationVersion, c.Sequence,
       c.RequestedStateTypeCode, c.ActualStateTypeCode, c.IsDeleted, c.IsDisabled, c.Flags
FROM dbo.Channel c
JOIN dbo.ChannelGroup g ON g.ChannelGroupKey = c.ChannelGroupKey
JOIN dbo.ApplicationServer a ON a.ApplicationServerKey = g.ApplicationServerKey
GO
