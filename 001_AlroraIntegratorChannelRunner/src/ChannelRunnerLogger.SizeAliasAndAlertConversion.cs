using Alrora.Integrator.Entity;
using NLog;

namespace Alrora.Integrator.ChannelRunner
{
  internal sealed partial class ChannelRunnerLogger
  {
    /// <summary>
    /// The number of alerts kept for the next status push.
    /// </summary>
    public int SwitchingBoardSize
    {
      get { return MaxQueuedAlerts; }
      set { MaxQueuedAlerts = value; }
    }

    /// <summary>
    /// The NLog level order matches EventSeverity (Trace to Fatal); the event id is the one the
    /// Alrora logger attaches to warnings and errors.
    /// </summary>
    private AlertDto ToAlert(LogEventInfo logEvent)
    {
      object eventId;
      logEvent.Properties.TryGetValue("EventId", out eventId);
      return new AlertDto
      {
        EventSeverity = logEvent.Level.Ordinal,
        EventId = eventId as int? ?? 0,
        AlertText = Layout.Render(logEvent),
        EventDateTime = logEvent.TimeStamp.ToUniversalTime()
      };
    }
  }
}
