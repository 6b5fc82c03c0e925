namespace Alrora.Core
{
    /// <summary>
    /// Specifies the way a schedule shall be calculated.
    /// </summary>
    public enum ScheduleTypes
    {
        /// <summary>
        /// Disabled; a schedule that is set to Disabled may not occur.
        /// </summary>
        Disabled,

        /// <summary>
        /// The schedule defines a set of specified days and hours on which the target schedule may occur.
        /// </summary>
        HoursAndDays,

        /// <summary>
        /// Describe the schedule using a cron expression.
        /// </summary>
        CRON,

        /// <summary>
        /// The schedule defines a range and/or sets specified days and hours on which the target schedule may occur.
        /// </summary>
        TimeRange,
    }
}
