/*
 * Ships NLog events from this process to a logger service over a named pipe. Write converts each
 * event, puts it in a bounded queue and arms a one-shot timer. The timer callback ProcessQueue
 * pings the service, drains the queue in batches and sends them, and rebuilds the channel after
 * any failure. Events that arrive while the queue is full are only counted, and the count is later
 * sent as one error entry at most every five minutes. Initialize runs once: it installs an NLog
 * configuration that routes to this target the rules read from a configuration file, and reloads
 * them whenever that file changes.
 */
namespace Alrora
{
    using NLog;
    using NLog.Config;
    using NLog.Targets;
    using Alrora.Core;
    using Alrora.Share;
    using Alrora.Share.Entity;
    using Alrora.Share.Interface;
    using Alrora.Share.Logger;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.Threading;
    using System.Xml;

    [Target("ProcessLogger")]
    public class ProcessLogger : Target
    {
        /// <summary>
        /// Entries per request. One timer run makes at most ten requests, so it sends at most 500
        /// queued entries, plus a drop report in its first batch.
        /// </summary>
        private const int MaxBatchSize = 50;
        /// <summary>
        /// Write fills it from any thread, and only ProcessQueue drains it.
        /// </summary>
        private readonly ConcurrentQueue<RemoteLogInfo> _queue = new ConcurrentQueue<RemoteLogInfo>();
        /// <summary>
        /// Holds the batch being sent. Because it is cleared only after LogAsync succeeds, a batch
        /// whose send throws stays here and is sent first on the next run instead of being
        /// refilled.
        /// </summary>
        private readonly List<RemoteLogInfo> _batch = new List<RemoteLogInfo>(MaxBatchSize);
        private readonly EndpointAddress _loggerEndpoint;
        private readonly NetNamedPipeBinding _loggerNetNamedPipeBinding;
        private ChannelFactory<ILoggerService> _loggerChannelFactory;
        private ILoggerService _loggerService;
        private readonly Timer _timer;
        /// <summary>
        /// True from the moment the timer is armed until the run finishes. It is read and written
        /// only under the lock on _timer, so Write arms the timer once per run.
        /// </summary>
        private bool _timerScheduled;
        private bool _registered;
        private static readonly string DummyUserCode = 9999.ToString();
        private readonly object _lock = new object();
        /// <summary>
        /// Counts events dropped because the queue was full. It is changed under _lock and reset to
        /// zero when reported.
        /// </summary>
        private int _internalErrorCount;
        /// <summary>
        /// UTC time of the last drop report, used to send at most one report per 300 seconds.
        /// </summary>
        private DateTime _lastInternalError;
        private FileSystemWatcher _fileSystemWatcher;
        /// <summary>
        /// UTC time of the last successful configuration reload, used to skip reloads that come
        /// within 500 ms of it.
        /// </summary>
        private DateTime _cfgLastModified;

        public static readonly ProcessLogger Instance = new ProcessLogger();

        /// <summary>
        /// Makes Instance be built on first use only, so the server process, which ships no logs, never builds it.
        /// </summary>
        static ProcessLogger()
        {
        }

        public ProcessLogger()
        {
            _loggerEndpoint = new EndpointAddress(al.kw(34241));
            // Uses no transport security and raises the buffer limit to the largest int.
            _loggerNetNamedPipeBinding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None) { MaxBufferSize = Int32.MaxValue };
            // Created without a due time, so it fires only after Write or ProcessQueue calls
            // Change.
            _timer = new Timer(ProcessQueue);
        }

        protected override void Write(LogEventInfo logEvent)
        {
            // Once 1000 entries are queued, a new event is dropped and counted instead of queued.
            var count = _queue.Count;
            const int Capacity = 1000;
            if (count >= Capacity)
                lock (_lock)
                    _internalErrorCount++;
            else
                _queue.Enqueue(RemoteLogInfo.TranslateEvent(logEvent));

            var timer = _timer;
            // Arms a single 2000 ms one-shot run. Writes that come before it fires only add to the
            // queue.
            lock (_timer)
                if (!_timerScheduled)
                {
                    _timerScheduled = true;
                    _timer.Change(2000, Timeout.Infinite);
                }
        }

        private async void ProcessQueue(object state)
        {
            var initialize = false;
            var timerPeriod = 2000;
            try
            {
                if (_loggerChannelFactory == null)
                    _loggerChannelFactory = new ChannelFactory<ILoggerService>(_loggerNetNamedPipeBinding, _loggerEndpoint);
                if (_loggerService == null)
                    _loggerService = _loggerChannelFactory.CreateChannel();
                // The ping checks that the pipe answers before anything is dequeued. If it throws,
                // initialize stays false and the catch below writes no emergency message.
                await _loggerService.PingAsync();
                initialize = true;
                var cnt = 0;
                var queueEmpty = false;
                // Each round sends one batch. The loop stops after ten rounds or once a refill
                // finds the queue empty.
                for (; cnt < 10 && !queueEmpty; cnt++)
                {
                    if (_batch.Count == 0)
                    {
                        // The drop report goes only into a run's first batch. The count is checked
                        // again under the lock because Write may change it meanwhile.
                        if (cnt == 0 && _internalErrorCount > 0)
                        {
                            lock (_lock)
                            {
                                var now = DateTime.UtcNow;
                                // For example, a report due 120 seconds after the previous one is
                                // held back, and later drops keep adding to the same count.
                                if (_internalErrorCount > 0 && Math.Abs((now - _lastInternalError).TotalSeconds) >= 300) // log into database max once per 5 minutes
                                {
                                    var log = new RemoteLogInfo
                                    {
                                        LoggerName = al.kw(34072),
                                        LevelOrdinal = LogLevel.Error.Ordinal,
                                        Message = string.Format(al.kw(34158), _internalErrorCount),
                                        TimeStamp = now.ToLocalTime(),
                                        Properties = { [al.kw(34134)] = DummyUserCode }
                                    };
                                    _batch.Add(log);
                                    _internalErrorCount = 0;
                                    _lastInternalError = now;
                                }
                            }
                        }
                        for (var i = 0; i < MaxBatchSize; i++)
                        {
                            if (!_queue.TryDequeue(out var logEntry))
                            {
                                queueEmpty = true;
                                break;
                            }

                            _batch.Add(logEntry);
                        }
                        // Nothing to send, so return early. The finally block still decides
                        // whether to rearm the timer.
                        if (_batch.Count == 0)
                            return;
                    }
                    var request = new LogRequest(new RemoteLogInfoCollection { Events = new List<RemoteLogInfo>(_batch) }.Serialize());
                    await _loggerService.LogAsync(request);
                    _batch.Clear();
                }
            }
            catch (System.Exception ex)
            {
                // Both the factory and the channel are closed and nulled so the next run builds
                // fresh ones, since a faulted WCF channel cannot be reused.
                _loggerChannelFactory.SafeClose();
                (_loggerService as ICommunicationObject)?.SafeClose();
                _loggerChannelFactory = null;
                _loggerService = null;
                if (initialize)
                    AssemblyResolver.EmergencyLogMessage(al.kw(33966), ex.GetExceptionChain());
            }
            finally
            {
                var timer = _timer;
                lock (_timer)
                {
                    // The timer is rearmed only while the queue holds entries. Otherwise the next
                    // Write arms it, and a batch kept after a failed send waits for that.
                    _timerScheduled = _queue.Count > 0;
                    if (_timerScheduled)
                        _timer.Change(timerPeriod, Timeout.Infinite);
                }
            }
        }

        /// <summary>
        /// Only the first call on an instance does any work. An empty configuration is assigned
        /// first and then replaced by the one built from the file, and the watcher keeps it in step
        /// with edits. If watcher setup fails, the error is printed to the console and the loaded
        /// configuration stays in place.
        /// </summary>
        public void Initialize()
        {
            if (_registered)
                return;
            _registered = true;
            // A static setting shared by every ClientBase<ILoggerService> that turns channel
            // factory caching on.
            ClientBase<ILoggerService>.CacheSetting = CacheSetting.AlwaysOn;
            NLog.LogManager.Configuration = new LoggingConfiguration();
            UpdateConfiguration();
            try
            {
                var fileName = al.kw(34061);
                var filePath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                _fileSystemWatcher = new FileSystemWatcher(filePath, fileName) { IncludeSubdirectories = false };
                _fileSystemWatcher.Changed += UpdateConfiguration;
                _fileSystemWatcher.EnableRaisingEvents = true;
            }
            catch (System.Exception ex)
            {
                Console.WriteLine(ex.GetExceptionChain());
            }
        }
        /// <summary>
        /// Rebuilds the NLog configuration from the file next to the executing assembly. Calls
        /// within 500 ms of the last successful reload are ignored, since one save can raise
        /// several watcher events. Any failure is swallowed and the previous configuration stays
        /// active.
        /// </summary>
        private void UpdateConfiguration()
        {
            try
            {
                var now = DateTime.UtcNow;
                var diff = _cfgLastModified - now;
                if (Math.Abs(diff.TotalMilliseconds) < 500)
                    return;
                var newLoggingConfiguration = new LoggingConfiguration();
                // This target is registered under a fixed name and is the only target in the new
                // configuration.
                newLoggingConfiguration.AddTarget(al.kw(34072), this);
                var file = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), al.kw(34061));
                // FileShare.ReadWrite lets the file be read while another process still has it
                // open for writing. With the resolver set to null, the XML reader fetches no
                // external resources.
                using (var reader = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    foreach (var rule in new XmlLoggingConfiguration(new XmlTextReader(reader) { XmlResolver = null }, file).LoggingRules.Where(x => x.Targets.Any(y => y.Name == al.kw(33950))))
                    {
                        // Each rule in the file that sends to the named target is copied with the
                        // same logger name pattern and levels, but points at this target. Other
                        // rules are ignored.
                        var loggingRule = new LoggingRule(rule.LoggerNamePattern, this);
                        foreach (var level in rule.Levels)
                            loggingRule.EnableLoggingForLevel(level);
                        newLoggingConfiguration.LoggingRules.Add(loggingRule);
                    }
                // Assigning the configuration applies it and raises NLog's ConfigurationChanged
                // event, which EventHistoryBuffer handles.
                NLog.LogManager.Configuration = newLoggingConfiguration;
                _cfgLastModified = now;
            }
            catch { }
        }
        /// <summary>
        /// Watcher handler: only Changed events trigger a reload.
        /// </summary>
        private void UpdateConfiguration(object sender, FileSystemEventArgs e)
        {
            if (e.ChangeType == WatcherChangeTypes.Changed)
                UpdateConfiguration();
        }
    }
}
