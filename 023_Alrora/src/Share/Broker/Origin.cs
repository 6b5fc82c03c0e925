namespace Alrora.Share.Broker
{
    /// <summary>
    /// Event ids of the broker's own log entries.
    /// </summary>
    internal static class Origin
    {
        /// <summary>A type could not be registered with the broker.</summary>
        internal const int Types = 5580;
    }
}
