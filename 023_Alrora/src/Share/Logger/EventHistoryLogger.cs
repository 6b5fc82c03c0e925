/*
 * An NLog target that converts each written event with CreateEventHistory and hands the result to
 * Action. While Action is null, events are dropped without conversion.
 */
using System;
using NLog;
using NLog.Targets;
using Alrora.Share.Entity;

namespace Alrora.Share.Logger
{
  [Target("EventHistoryLogger")]
  public sealed partial class EventHistoryLogger : TargetWithLayout
  {
    protected override void Write(LogEventInfo logEvent)
    {
      if (Action != null)
      {
        Action(CreateEventHistory(logEvent));
      }
    }
    public Action<EventHistory> Action { get; set; }
  }
}
