namespace Alrora.Core
{
    /// <summary>
    /// Defines a contract to enable objects to provide access to their internal schedule configuration.
    /// </summary>
    public interface IScheduleConfiguration
    {
        /// <summary>
        /// Gets a value containing a <see cref="ScheduleConfig"/> instance that contains the configuration of the specific object's scheduling.
        /// </summary>
        ScheduleConfig ScheduleConfiguration { get; }
    }
}
