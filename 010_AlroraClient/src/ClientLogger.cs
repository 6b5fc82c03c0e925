/*
 * NLog target that counts Info, Warn, Error and Fatal events on the ServerVm and buffers Error and
 * Fatal events two ways: as a recent-errors list for display and as a pending batch sent through
 * the connection manager. Write enqueues under a lock on m_LogEvents and arms a one-shot
 * five-second timer when the batch goes from empty to one entry. The timer runs SaveLogEvents on a
 * task, which drains the batch and sends it, and re-arms itself while no connection is open.
 * Register must be called to create the single instance and add it to the NLog configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Entity;
using NLog;
using NLog.Config;
using NLog.Layouts;
using NLog.Targets;

namespace Alrora.Client
{
    [Target("ClientLogger")]
    internal sealed class ClientLogger : TargetWithLayout
    {
        /// <summary>
        /// Created without a due time, so it fires only after Change arms it, and each arming fires
        /// once because no period is given.
        /// </summary>
        private readonly Timer m_FlushTimer;
        /// <summary>
        /// Pending batch; 10 is only the initial capacity, and Write enforces the size limit.
        /// </summary>
        private readonly Queue<EventHistory> m_LogEvents = new Queue<EventHistory>(10);
        /// <summary>
        /// Error history for LastErrors; guarded by the same m_LogEvents lock.
        /// </summary>
        private readonly Queue<EventHistory> m_LastErrorEvents = new Queue<EventHistory>(10);
        private readonly ServerVm m_ServerVm;
        /// <summary>
        /// True while SaveLogEvents is draining or sending; Write then skips arming the timer, and
        /// SaveLogEvents re-arms it when it finishes if events arrived meanwhile.
        /// </summary>
        private bool m_InSave;
        private static bool m_IsRegistered;
        internal static ClientLogger Instance;

        private ClientLogger(ServerVm serverVm)
        {
            m_ServerVm = serverVm;
            m_FlushTimer = new Timer(o => new Task(SaveLogEvents).IgnoreExceptions().Start());
        }

        public IList<EventHistory> LastErrors
        {
            get
            {
                lock (m_LogEvents)
                {
                    // Copied under the lock and reversed so the newest error comes first.
                    var list = new List<EventHistory>(m_LastErrorEvents);
                    list.Reverse();
                    return list;
                }
            }
        }

        public void ClearLastErrors()
        {
            lock (m_LogEvents)
                m_LastErrorEvents.Clear();
        }

        protected override void Write(LogEventInfo logEvent)
        {
            try
            {
                if (logEvent.Level == LogLevel.Info)
                    m_ServerVm.ClientInfoCount++;
                else if (logEvent.Level == LogLevel.Warn)
                    m_ServerVm.ClientWarnCount++;
                else if (logEvent.Level == LogLevel.Error)
                    m_ServerVm.ClientErrorCount++;
                else if (logEvent.Level == LogLevel.Fatal)
                    m_ServerVm.ClientFatalCount++;
                
                // Only levels above Warn, that is Error and Fatal, are buffered; Trace and Debug
                // are not even counted.
                if (logEvent.Level <= LogLevel.Warn) return;

                var eventEntity = BuildEventHistory(logEvent);

                lock (m_LogEvents)
                {
                    // Trimmed to 50 before the add, so the history holds at most 51 entries.
                    while (m_LastErrorEvents.Count > 50)
                        m_LastErrorEvents.Dequeue();

                    m_LastErrorEvents.Enqueue(eventEntity);

                    // When 10 events are already pending, the whole unsent batch is discarded, not
                    // just the oldest, so the 11th error starts a new batch of one.
                    if (m_LogEvents.Count >= 10)
                        while (m_LogEvents.Count > 0)
                            m_LogEvents.Dequeue();
               
                    m_LogEvents.Enqueue(eventEntity);
               
                    // Armed only for the first pending event, and Change restarts the five-second
                    // wait; later events go out with the same flush.
                    if (m_LogEvents.Count == 1 && !m_InSave)
                        m_FlushTimer.Change(5000, Timeout.Infinite);
                }
            }
            catch (Exception ex)
            {
                AssemblyResolver.EmergencyLogMessage("Error writing to AlroraLogger {0}", ex.GetExceptionChain(false));
            }
        }

        public static void Register(ServerVm serverVm)
        {
            // m_IsRegistered is set before the try, so a failed registration is not retried by
            // later calls.
            if (m_IsRegistered)
                return;

            m_IsRegistered = true;

            try
            {
                if (Instance == null)
                    Instance = new ClientLogger(serverVm);
                
                LogManager.Configuration.AddTarget("ClientLogger", Instance);
                Instance.Layout = "${Share.TruncateLayout:${message}}";

                // Catch-all rule from Info upward, matching the levels Write counts.
                var rule = new LoggingRule("*", LogLevel.Info, Instance);
                LogManager.Configuration.LoggingRules.Add(rule);
                LogManager.ReconfigExistingLoggers();
            }
            catch (Exception ex)
            {
                AssemblyResolver.EmergencyLogMessage("Error registering ClientLogger {0}", ex.GetExceptionChain(false));
            }
        }

        private EventHistory BuildEventHistory(LogEventInfo eventInfo)
        {
            var evtEntity = new EventHistory();

            object eventId;
            // The event id is used only when it is stored as a boxed int; otherwise EventId keeps
            // its default.
            eventInfo.Properties.TryGetValue("eventId", out eventId);
            if (eventId is int)
                evtEntity.EventId = (int) eventId;

            evtEntity.EventSeverity = (EventSeverity) eventInfo.Level.GetHashCode();
            evtEntity.CreatedDateTime = eventInfo.TimeStamp.ToUniversalTime();
            // Formatted as '@', the logger name, ':' and the rendered layout, e.g.
            // "@Alrora.Client.Foo:Connection lost".
            evtEntity.Event = string.Format("@{0}:{1}", eventInfo.LoggerName, Layout.Render(eventInfo));

            return evtEntity;
        }

        internal void SaveLogEvents()
        {
            try
            {
                var mgr = m_ServerVm.ConnectionManager;
                // With no open connection nothing is dequeued; the flush is re-armed so queued
                // events are retried later.
                if (mgr == null || mgr.Connection == null || mgr.Connection.State != System.ServiceModel.CommunicationState.Opened)
                {
                    lock (m_LogEvents)
                    {
                        if (m_LogEvents.Count > 0)
                            m_FlushTimer.Change(5000, Timeout.Infinite);
                    }
                    return;
                }
                
                // Burst of log events - buffer, and send in bulk
                List<EventHistory> logEvents;

                lock (m_LogEvents)
                {
                    m_InSave = true;

                    int count = m_LogEvents.Count;
                    logEvents = new List<EventHistory>(count);
                    // Drains exactly the count read under the lock.
                    while (--count >= 0)
                        logEvents.Add(m_LogEvents.Dequeue());
                }

                // Sent outside the lock so Write is not blocked during the call; if it throws, the
                // drained events are gone and only the emergency log records the failure.
                mgr.ServiceMethods.LogClientEvents(logEvents);
            }
            catch (Exception ex)
            {
                AssemblyResolver.EmergencyLogMessage("Error saving Channel Events {0}", ex);
            }

            // Runs after both success and failure, so m_InSave is cleared and events queued during
            // the send get a new timer.
            lock (m_LogEvents)
            {
                m_InSave = false;
                if (m_LogEvents.Count > 0)
                    m_FlushTimer.Change(5000, Timeout.Infinite);
            }
        }
    }
}
