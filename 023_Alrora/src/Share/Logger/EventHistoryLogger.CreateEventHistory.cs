using System;
using Alrora.Share.Entity;
using NLog;

namespace Alrora.Share.Logger
{
  public sealed partial class EventHistoryLogger
  {
    /// <summary>
    /// The event history row of a log entry: its event id, severity (the NLog level ordinal, as
    /// EventSeverity), rendered text, and the channel and device when a channel device logged it.
    /// </summary>
    private EventHistory CreateEventHistory(LogEventInfo logEvent)
    {
      var history = new EventHistory
      {
        EventId = logEvent.Properties.ContainsKey("EventId") ? Convert.ToInt32(logEvent.Properties["EventId"]) : 0,
        EventSeverityId = logEvent.Level.Ordinal,
        Event = Layout == null ? logEvent.FormattedMessage : Layout.Render(logEvent),
        CreatedDateTime = logEvent.TimeStamp.ToUniversalTime()
      };

      object value;
      if (logEvent.Properties.TryGetValue(Strings.EventProperty_Channel, out value) && value is Guid)
        history.ChannelKey = (Guid)value;
      if (logEvent.Properties.TryGetValue(Strings.EventProperty_Dev, out value) && value is MessageChannelDevice)
        history.DeviceKey = ((MessageChannelDevice)value).DeviceEntity.DeviceKey;
      return history;
    }
  }
}
