using System;

namespace Alrora.Core
{
    /// <summary>
    /// Wraps Quartz cron handling so callers use cron expressions as plain strings for display
    /// text, matching and next fire times.
    /// </summary>
    public interface IQuartzProvider
    {
        /// <summary>
        /// Converts a quartz cron expression into user readable text.
        /// </summary>
        /// <param name="cron">A quartz cron expression to convert to readable text.</param>
        /// <exception cref="global::System.ArgumentNullException">
        /// The <paramref name="cron"/> is null.
        /// </exception>
        /// <returns>A human readable text version of the cron expression.</returns>
        string CronToReadableString(string cron);

        /// <summary>
        /// Whether quartz will return a value for the cron expression and given date time.
        /// </summary>
        /// <param name="cron">The quartz cron expression.</param>
        /// <param name="dateTime">The date time to test.</param>
        /// <returns>Whether quartz satisifed by datetime value exists for cron expression.</returns>
        bool IsSatisfiedBy(string cron, DateTimeOffset dateTime);


        /// <summary>
        /// Gets the next fire date time of the expression.
        /// </summary>
        /// <param name="cron">The quartz cron expression.</param>
        /// <param name="dateTime">The date time to start the search from.</param>
        /// <returns>The next fire date time after the date given.</returns>
        DateTimeOffset? GetNextFireDateTime(string cron, DateTimeOffset dateTime);
    }
}
