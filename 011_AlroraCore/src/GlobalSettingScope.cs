namespace Alrora.Core
{
    /// <summary>
    /// Defines the scope of a global property. 
    /// </summary>
    public enum GlobalSettingScope
    {
        /// <summary>
        /// Property is applied at the globally.
        /// </summary>
        All = 0,

        /// <summary>
        /// Property is applicable only to <see cref="GlobalSettingNamespace.System"/> properties.
        /// </summary>
        System = 1,

        /// <summary>
        /// Property is applicable only within the specified <see cref="IGlobalSetting.ChannelGroupKey"/>.
        /// </summary>
        Group = 2,

        /// <summary>
        /// Property is applicable to a specific tab (e.g., Channels, Endpoints, Schedules, Filters, Sender, Receiver).
        /// </summary>
        Tab = 3
    }
}
