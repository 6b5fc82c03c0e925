namespace Alrora.Core
{
  /// <summary>
  /// Schedule timeout method arguments class
  /// </summary>
  public class OnScheduleTimeoutArgs
  {
    /// <summary>
    /// Default constructor
    /// </summary>
    /// <param name="minimumDelayBeforeNextFireInSeconds">Minimum delay before the next fire</param>
    public OnScheduleTimeoutArgs(int? minimumDelayBeforeNextFireInSeconds)
    {
      // Null means the caller sets no minimum delay before the next fire.
      MinimumDelayBeforeNextFireInSeconds = minimumDelayBeforeNextFireInSeconds;
    }

    /// <summary>
    /// The minimum delay before the next fire.
    /// </summary>
    public int? MinimumDelayBeforeNextFireInSeconds { get; set; }
  }
}
