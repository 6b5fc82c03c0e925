/*
 * An NLog filter that logs events Logger.IsAuditEvent accepts with LogFinal, which ends further
 * rule processing, and ignores all others.
 */
using NLog;
using NLog.Filters;

namespace Alrora.Share.Logger
{
  [Filter("auditEventFilter")]
  public class AuditEventFilter : Filter
  {
    protected override FilterResult Check(LogEventInfo logEvent)
    {
      return Logger.IsAuditEvent(logEvent) ? FilterResult.LogFinal : FilterResult.Ignore;
    }
  }
}
