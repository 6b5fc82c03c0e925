namespace Alrora.Client
{
    public enum ImportType
    {
        Channel = 0,
        Device = 1
    }

    public enum ImportTargetTypes
    {
        Tab = 0,
        System = 1,
        Group = 2
    }

    /// <summary>
    /// Which message processing scale are we on
    /// </summary>
    public enum MessageProcessingScale
    {
        /// <summary>
        /// Rate units from seconds up to days, in increasing order.
        /// </summary>
        msg_sec = 0,
        msg_min = 1,
        msg_hour = 2,
        msg_day = 3
    }
}
