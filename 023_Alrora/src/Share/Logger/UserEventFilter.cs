/*
 * An NLog filter that returns its configured Action result for events Logger.IsUserEvent accepts,
 * and Ignore for all others.
 */
using NLog;
using NLog.Filters;

namespace Alrora.Share.Logger
{
  [Filter("userEventFilter")]
  public class UserEventFilter : Filter
  {
    protected override FilterResult Check(LogEventInfo logEvent)
    {
      return Logger.IsUserEvent(logEvent) ? Action : FilterResult.Ignore;
    }
  }
}
