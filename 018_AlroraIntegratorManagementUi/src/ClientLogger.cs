/*
 * Feeds NLog output into the management window: every event reaching this target bumps a per-level
 * counter on the main window view model, and Error or Fatal events are also kept as EventHistory
 * records for display. Register must run once before any logging arrives, because it builds the
 * single Instance, adds it to the live NLog configuration with a rule for all loggers and
 * reconfigures existing loggers. Write then runs on NLog's calling threads while LastErrors and
 * ClearLastErrors run on the caller's thread, so all queue access shares one lock.
 */
namespace Alrora.Integrator.ManagementUi {
	using System;
	using System.Collections.Generic;
	using NLog;
	using NLog.Config;
	using NLog.Targets;
	using Share;
	using Share.Entity;
	using Core;

	[Target("ClientLogger")]
	sealed class ClientLogger: TargetWithLayout {
		/// <summary>
		/// Set on the first Register call, so later calls return at once even if registration
		/// failed.
		/// </summary>
		static bool m_IsRegistered;

		internal static ClientLogger Instance; //static binding - NLog
		/// <summary>
		/// Short rolling batch of recent error events, emptied completely once it reaches 10.
		/// </summary>
		readonly Queue<EventHistory> m_LogEvents = new Queue<EventHistory>(10);
		/// <summary>
		/// Error history returned by LastErrors; trimmed in Write so it holds at most 51 entries.
		/// </summary>
		readonly Queue<EventHistory> m_LastErrorEvents = new Queue<EventHistory>(10);
		readonly MainWindowVm m_MainWindowVm;

		private ClientLogger(MainWindowVm mainWindowVm) {
			m_MainWindowVm = mainWindowVm;
		}

		public IList<EventHistory> LastErrors {
			get {
				// m_LogEvents is the single lock object for both queues, including this one.
				lock (m_LogEvents) {
					var ret = new List<EventHistory>(m_LastErrorEvents);
					// The queue yields oldest first, so reversing puts the newest error at index
					// 0.
					ret.Reverse();
					return ret;
				}
			}
		}

		public void ClearLastErrors() {
			lock (m_LogEvents) {
				m_LastErrorEvents.Clear();
			}
		}

		protected override void Write(LogEventInfo logEvent) {
			try {
				if (logEvent.Level == LogLevel.Info) {
					m_MainWindowVm.ClientInfoCount++;
				}
				else if (logEvent.Level == LogLevel.Warn) {
					m_MainWindowVm.ClientWarnCount++;
				}
				else if (logEvent.Level == LogLevel.Error) {
					m_MainWindowVm.ClientErrorCount++;
				}
				else if (logEvent.Level == LogLevel.Fatal) {
					m_MainWindowVm.ClientFatalCount++;
				}
				// Only levels above Warn, that is Error and Fatal, are stored; Info and Warn only
				// change the counters.
				if (logEvent.Level > LogLevel.Warn) {
					var eventHistory = BuildEventHistory(logEvent);
					// Building the record before taking the lock keeps layout rendering out of the
					// locked section.
					lock (m_LogEvents) {
						//Flush oldest error, if necessary
						while (m_LastErrorEvents.Count > 50) {
							m_LastErrorEvents.Dequeue();
						}
						//Enqueue the error that we're currently processing
						m_LastErrorEvents.Enqueue(eventHistory);

                        //Flush all log messages once events is too large
					    if (m_LogEvents.Count >= 10) {
							// With 10 or more entries the whole batch is dropped, so after this
							// enqueue the queue holds 1 entry rather than 11.
							while (m_LogEvents.Count > 0) {
							    m_LogEvents.Dequeue();
							}
						}
						//Enqueue the log message that we're currently processing
						m_LogEvents.Enqueue(eventHistory);

					}
				}
			}
			catch (Exception ex) {
				// Exceptions are swallowed and sent to the emergency log, so a failing UI update
				// never surfaces back through NLog.
				AssemblyResolver.EmergencyLogMessage("Error writing to AlroraLogger {0}", ex.GetExceptionChain());
			}
		}

		public static void Register(MainWindowVm mainWindowVm) {
			if (m_IsRegistered) {
				return;
			}
			m_IsRegistered = true; //Always set to true to prevent infinite recursion in the event there is a problem with registration
			try {
				// Instance is created once and reused; the view model passed to a later call is
				// ignored.
				if ((Instance == null)) {
					Instance = new ClientLogger(mainWindowVm);
				}
				//Add the Target to the configuration and bind layout/rules
				LogManager.Configuration.AddTarget("ClientLogger", Instance);
				// Events are rendered as the message wrapped in the custom truncating layout, and
				// BuildEventHistory uses this layout.
				Instance.Layout = @"${Share.TruncateLayout:${message}}";
				// The "*" pattern with Info as the minimum sends Info, Warn, Error and Fatal from
				// every logger here.
				var rule = new LoggingRule("*", LogLevel.Info, Instance);
				LogManager.Configuration.LoggingRules.Add(rule);

				//Activate the configuration
				LogManager.ReconfigExistingLoggers();
			}
			catch (Exception ex) {
				AssemblyResolver.EmergencyLogMessage("Error registering ClientLogger {0}", ex.GetExceptionChain());
			}
		}

		private EventHistory BuildEventHistory(LogEventInfo eventInfo) {
			var eventHistory = new EventHistory();

			object eventId;
			eventInfo.Properties.TryGetValue("eventId", out eventId);
			// The eventId property is copied only when it is a boxed int; any other type or a
			// missing key leaves EventId at its default.
			if (eventId is int) {
				eventHistory.EventId = (int)eventId;
			}
			eventHistory.EventSeverityId = eventInfo.Level.GetHashCode();
			// Stored in UTC, whatever kind the NLog timestamp had.
			eventHistory.CreatedDateTime = eventInfo.TimeStamp.ToUniversalTime();

			// For example, logger "Sync" and message "failed" give "@Sync:failed".
			eventHistory.Event = string.Format("@{0}:{1}", eventInfo.LoggerName, Layout.Render(eventInfo));
			return eventHistory;
		}
	}
}
