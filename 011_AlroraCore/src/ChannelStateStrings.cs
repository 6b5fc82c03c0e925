namespace Alrora.Core
{
    /// <summary>
    /// The channel state codes as stored (RequestedStateTypeCode / ActualStateTypeCode): the names
    /// of the ChannelState members.
    /// </summary>
    public static class ChannelStateStrings
    {
        public const string Stopped = nameof(ChannelState.Stopped);
        public const string Stopping = nameof(ChannelState.Stopping);
        public const string Starting = nameof(ChannelState.Starting);
        public const string Running = nameof(ChannelState.Running);
    }
}
