/*
 * Buffers log events in memory and ships them in batches to a logger service over a named-pipe
 * channel. Write adds each event to a shared linked list and, when no send is pending, arms a
 * one-shot timer whose callback, Log, drains the list. Log sends up to ten batches per run, puts
 * any unsent batch back at the head of the list and re-arms the timer while events remain. The
 * list's lock guards the list, the drop counters and the pending flag. Once the list is full, new
 * events are only counted, and the counts are later sent as one error event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Interface;
using Alrora.Share.Logger;
using NLog;
using NLog.Config;
using NLog.Targets;

namespace Alrora
{
    /// <summary>
    /// NLog target registered as "RemoteLoggerTarget".
    /// </summary>
    [Target("RemoteLoggerTarget")]
    public class RemoteLogger : Target
    {
        #region fields

        /// <summary>
        /// Largest batch moved from the list into one service request.
        /// </summary>
        private const int MaxInMemoryCachedItems = 50;
        /// <summary>
        /// Above this count, Trace and Debug events are dropped.
        /// </summary>
        private const int MaxCachedItems = 1000;
        /// <summary>
        /// Above this count, events of every level are dropped.
        /// </summary>
        private const int MaxCachedItemsCleanupThreshold = 1500;
        private readonly EndpointAddress _loggerServiceEndpointAddress;
        /// <summary>
        /// Pending events, oldest first; Log takes from the head and puts failed batches back at
        /// the head.
        /// </summary>
        private readonly LinkedList<RemoteLogInfo> _logEvents = new LinkedList<RemoteLogInfo>();
        private readonly NetNamedPipeBinding _remoteLoggerBinding;
        private ChannelFactory<ILoggerService> _remoteLoggerService;
        private ILoggerService _remoteLoggerServiceProxy;
        private static readonly string NullPropertyValue = 9999.ToString();
        private readonly Timer _serviceRetryTimer;
        public static readonly RemoteLogger Instance = new RemoteLogger();
        /// <summary>
        /// True while the retry timer is armed or a Log run is in progress, so Write does not
        /// re-arm it for every event.
        /// </summary>
        private bool _queueProcessed;
        private bool _setupComplete;
        /// <summary>
        /// Both counters are read and reset by Log under the list lock.
        /// </summary>
        private int _numberDroppedLogInfos;
        private int _numberDroppedTraceInfos;

        #endregion

        protected RemoteLogger()
        {
            _loggerServiceEndpointAddress = new EndpointAddress(Consts.CloudAlrora);
            _remoteLoggerBinding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None) {MaxBufferSize = int.MaxValue};

            // One-shot timer that is not started here; ServiceInitialize arms it with Change.
            _serviceRetryTimer = new Timer(Log);
        }

        /// <summary>
        ///     Writes the log event in the LogCache and schedules sending it to the logger service.
        /// </summary>
        /// <param name="logEvent">The log event.</param>
        /// <remarks>
        ///     If the LogCache is over capacity the event is dropped and only counted; the counts are
        ///     sent later as a single error event.
        /// </remarks>
        protected override void Write(LogEventInfo logEvent)
        {
            lock (_logEvents)
            {
                // With the list holding 1200 events, an Info event is still cached but a Debug
                // event is dropped; at 1501 events an Error event is dropped too.
                if (_logEvents.Count > MaxCachedItemsCleanupThreshold ||
                    (_logEvents.Count > MaxCachedItems && logEvent.Level.Ordinal <= LogLevel.Debug.Ordinal))
                {
                    // drop a record and wait for the log service to connect and empty the LogCache...
                    if (logEvent.Level.Ordinal <= LogLevel.Debug.Ordinal)
                        _numberDroppedLogInfos++;
                    else
                        _numberDroppedTraceInfos++;
                    return;
                }

                _logEvents.AddLast(RemoteLogInfo.TranslateEvent(logEvent));
                // Arms the timer only when no send is pending.
                if (!_queueProcessed)
                    ServiceInitialize(2000);
            }
        }

        /// <summary>
        /// The argument is a timer due time in milliseconds, so 2000 means two seconds; callers
        /// hold the list lock.
        /// </summary>
        private void ServiceInitialize(int seconds = 2000)
        {
            var threshold = 0;

            // An empty list clears the flag, so the next Write arms the timer again.
            if (_logEvents.Count <= threshold)
            {
                _queueProcessed = false;
            }
            else
            {
                // wait seconds each time to retry
                _serviceRetryTimer.Change(seconds, Timeout.Infinite);
                _queueProcessed = true;
            }
        }

        public void Initialize()
        {
            // Repeated calls do nothing.
            if (_setupComplete) return;

            _setupComplete = true;

            ClientBase<ILoggerService>.CacheSetting = CacheSetting.AlwaysOn;

            var config = new LoggingConfiguration();

            // Adds a separate target object, not Instance, to the configuration.
            var remoteLogger = new RemoteLogger();

            config.AddTarget("remoteLogger", remoteLogger);
            var remoteRule = new LoggingRule("*", LogLevel.Debug, remoteLogger);
            config.LoggingRules.Add(remoteRule);

            var consoleTarget = new ColoredConsoleTarget {Layout = @"#${date:format=HH\:mm\:ss.fff}: ${message}"};

            config.AddTarget("console", consoleTarget);

            var consoleRule = new LoggingRule("*", LogLevel.Debug, consoleTarget);
            config.LoggingRules.Add(consoleRule);

            // Try resetting the Logging Configuration and ignore any exceptions
            try
            {
                // Any exception from clearing the old configuration is ignored, so the new one is
                // still applied.
                NLog.LogManager.Configuration = null;
            }
            catch
            {
            }

            NLog.LogManager.Configuration = config;
        }

        /// <summary>
        /// Timer callback; the state argument is not used.
        /// </summary>
        internal async void Log(object state)
        {
            var queueRetryInMilliseconds = 2000;
            var events = new RemoteLogInfoCollection();
            events.Events = new List<RemoteLogInfo>(MaxInMemoryCachedItems);
            try
            {
                // The factory and proxy are created lazily and set to null after a failure, so the
                // next run rebuilds them.
                if (_remoteLoggerService == null)
                    _remoteLoggerService = new ChannelFactory<ILoggerService>(_remoteLoggerBinding,
                        _loggerServiceEndpointAddress);

                if (_remoteLoggerServiceProxy == null)
                    _remoteLoggerServiceProxy = _remoteLoggerService.CreateChannel();

                bool queueEmpty;
                var attempt = 0;

                do
                {
                    lock (_logEvents)
                    {
                        // The drop-count event leads only the first batch of a run, and the
                        // counters reset once it is queued.
                        if (attempt == 0)
                        {
                            if (_numberDroppedLogInfos > 1 || _numberDroppedTraceInfos > 0)
                            {
                                events.Events.Add(InsertDropCountEventInfo(_numberDroppedLogInfos, _numberDroppedTraceInfos));
                                _numberDroppedLogInfos = _numberDroppedTraceInfos = 0;
                            }
                        }

                        // Moves at most 50 events while holding the lock, so Write can keep adding
                        // during the await.
                        for (var ii = 0; ii < MaxInMemoryCachedItems && _logEvents.Count > 0; ii++)
                        {
                            events.Events.Add(_logEvents.First.Value);
                            _logEvents.RemoveFirst();
                        }
                        queueEmpty = _logEvents.Count == 0;
                    }

                    // Stops the loop when there is nothing to send, including the drop-count
                    // event.
                    if (events.Events.Count == 0) break;

                    var request = new LogRequest(events.Serialize());

                    await _remoteLoggerServiceProxy.LogAsync(request);
                    // The batch is cleared only after a successful send, so a failed batch is
                    // still held for the finally block.
                    events.Events.Clear();

                    // Ends after ten batches, at most 500 cached events per run; the timer handles
                    // the rest.
                    attempt++;
                } while (attempt < 10 && !queueEmpty);
            }
            catch (Exception ex)
            {
                // The failed batch stays in events and is put back below.
                _remoteLoggerService = null;
                _remoteLoggerServiceProxy = null;

                // DON'T use LOGGER INSTANCE - because of infinite loop!
                AssemblyResolver.EmergencyLogMessage("PROXY RETRY: {0}", ex.GetExceptionChain(false));
            }
            finally
            {
                // put unprocessed elements (if any) back at the beginning of the log queue...
                lock (_logEvents)
                {
                    // Walking backwards keeps the order: for batch A,B,C, C is added first, then
                    // B, then A, leaving A,B,C at the head.
                    for (var ii = events.Events.Count - 1; ii >= 0; ii--)
                    {
                        _logEvents.AddFirst(events.Events[ii]);
                    }
                    // Re-arms the timer if events remain, otherwise clears the pending flag.
                    ServiceInitialize(queueRetryInMilliseconds);
                }
            }
        }

        /// <summary>
        ///     A number of log events dropped because of cache overflow while the log connection was unavailable
        /// </summary>
        private RemoteLogInfo InsertDropCountEventInfo(int numberLogInfoItems, int numberTraceInfoItems)
        {
            // Error level keeps the report above the Debug cutoff that the rule in Initialize
            // applies.
            var eventInfo = new RemoteLogInfo
            {
                LoggerName = "Alrora",
                LevelOrdinal = LogLevel.Error.Ordinal,
                Message = string.Format("Dropped {0} DEBUG and Dropped {1} TRACE messages", numberLogInfoItems, numberTraceInfoItems),
                TimeStamp = DateTime.Now
            };
            eventInfo.Properties[ConfigurationConsts.RemoteLogService.TimerProperty] = NullPropertyValue;
            return eventInfo;
        }
    }
}
