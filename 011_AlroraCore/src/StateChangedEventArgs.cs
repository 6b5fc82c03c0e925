using System;
using System.Collections.Generic;

namespace Alrora.Core
{
  /// <summary>
  /// StatChangedEvent arguments. The request is ment to contain the GroupStats of the settings window.
  /// </summary>
  public class StateChangedEventArgs:EventArgs
  {
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="groupStats">Collections of GroupStats caputered at the time of the event.</param>
    /// <param name="version">Version number matching to the GroupState collections caputered</param>
    /// <param name="intervalInSeconds">Interval after which the next query is executed.</param>
    public StateChangedEventArgs(List<GroupStat> groupStats, long version, int intervalInSeconds)
    {
      // The list is stored as given, not copied, so later changes to it by the caller are visible
      // through this object.
      GroupStatistics = groupStats;
      // The version identifies which capture of the group statistics this list belongs to, so a
      // consumer can compare it with a version it cached earlier.
      StatisticsVersion = version;
      // Seconds until the next query runs.
      IntervalInSeconds = intervalInSeconds;
    }

    /// <summary>
    /// Seconds untill the next query is executed.
    /// </summary>
    public int IntervalInSeconds { get; }

    /// <summary>
    /// All the stats data (groups, tabs, channels, and devices) at the time of the event.
    /// </summary>
    public List<GroupStat> GroupStatistics { get; }

    /// <summary>
    /// Version number for the cached data. 
    /// </summary>
    public long StatisticsVersion { get; }

    /// <summary>
    /// Read/writable property to reset (or clear) the statistics file
    /// </summary>
    public bool Reset { get; set; }
  }
}
