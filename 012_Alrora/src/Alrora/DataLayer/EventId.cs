namespace Alrora.DataLayer
{
    /// <summary>
    /// Event ids of the entries ChannelMethods logs.
    /// </summary>
    public enum EventId
    {
        AddChannelGroupWarning = 5900,
        ApplicationServerCreated = 5901,
        ApplicationServerMachineNameChanged = 5902,
        ChangeTrackingFailed = 5903,
        ChannelChangeSummaryFailed = 5904,
        DeviceStatusUpdateFailed = 5905,
        DeviceStatusUpdateRowErrors = 5906,
        RepositoryCleanupFailed = 5907,
        UpdateChannelGroupWarning = 5908
    }
}
