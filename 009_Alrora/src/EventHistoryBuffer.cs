/*
 * Buffers event history entries and saves them to the database in batches. When
 * HookEventHistoryTarget finds an EventHistoryLogger among the NLog targets, it points that
 * target's Action at Log, which queues entries up to a cap and arms a one-shot timer. ProcessQueue
 * then stamps each entry with the application server key and saves the batches through
 * AlroraContext. Each NLog configuration change clears the hook flag and hooks the target again.
 * Entries that arrive while the queue is full are counted and later saved as one error entry at
 * most every five minutes.
 */
using Alrora;
using Alrora.Core;
using Alrora.DataLayer;
using Alrora.Share;
using Alrora.Share.Entity;
using Alrora.Share.Logger;
using NLog;
using NLog.Config;
using NLog.Targets;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;

internal sealed class EventHistoryBuffer
{
    internal static readonly EventHistoryBuffer Instance = new EventHistoryBuffer();
    /// <summary>
    /// Entries per save. A timer run makes at most four saves, so it stores at most 200 queued
    /// entries, plus a drop report.
    /// </summary>
    private const int MaxBatchSize = 50;
    private readonly ConcurrentQueue<EventHistory> _queue = new ConcurrentQueue<EventHistory>();
    /// <summary>
    /// The batch being saved. It is cleared only after SaveChangesAsync succeeds, so a failed batch
    /// is saved first on the next run.
    /// </summary>
    private readonly List<EventHistory> _batch = new List<EventHistory>(MaxBatchSize);
    private readonly Timer _timer;
    private bool _registered;
    /// <summary>
    /// Guarded by the lock on _timer; true from the moment the timer is armed until the run ends.
    /// </summary>
    private bool _timerScheduled;
    private readonly object _lock = new object();
    private int _internalErrorCount;
    private DateTime _lastInternalError;

    private EventHistoryBuffer()
    {
        _timer = new Timer(ProcessQueue);
        // Subscribed once for the singleton's lifetime, so every new NLog configuration hooks the
        // target again.
        NLog.LogManager.ConfigurationChanged += ReloadConfiguration;
    }
    private void ReloadConfiguration(object sender, LoggingConfigurationChangedEventArgs e)
    {
        _registered = false;
        HookEventHistoryTarget();
    }
    /// <summary>
    /// The flag is set before the target search, so a configuration without an EventHistoryLogger
    /// is not searched again until the next configuration change. Errors are swallowed.
    /// </summary>
    public void HookEventHistoryTarget()
    {
        try
        {
            if (_registered)
                return;
            if (NLog.LogManager.Configuration == null)
                return;
            _registered = true;
            var logger = NLog.LogManager.Configuration.AllTargets.FirstOrDefault(x => x is EventHistoryLogger) as EventHistoryLogger;
            if (logger != null)
                logger.Action = Log;
        }
        catch { }
    }
    private void Log(EventHistory entry)
    {
        try
        {
            // Once 500 entries are queued, new ones are dropped and counted for the later report.
            var queueSize = _queue.Count;
            const int Capacity = 500;
            if (queueSize >= Capacity)
                lock (_lock)
                    _internalErrorCount++;
            else
                _queue.Enqueue(entry);
            // Arms one 2000 ms run. Entries logged before it fires are handled in that run.
            lock (_timer)
                if (!_timerScheduled)
                {
                    _timerScheduled = true;
                    _timer.Change(2000, Timeout.Infinite);
                }
        }
        catch (System.Exception ex)
        {
            AssemblyResolver.EmergencyLogMessage(al.kw(34520), ex.GetExceptionChain());
        }
    }
    private async void ProcessQueue(object state)
    {
        var timerPeriod = 2000;
        try
        {
            try
            {
                const int MaxRetries = 4;
                var queueEmpty = false;
                // Each pass saves one batch. The loop ends after four passes or once a refill
                // empties the queue.
                for (var retry = 0; retry < MaxRetries && !queueEmpty; retry++)
                {
                    using (var context = new AlroraContext())
                    {
                        // Entries are added explicitly through AddRange, so automatic change
                        // detection is turned off to avoid scanning the context.
                        context.Configuration.AutoDetectChangesEnabled = false;
                        if (_batch.Count == 0)
                        {
                            // The drop report goes only into a run's first batch, and the count is
                            // checked again under the lock. It is saved at most once per 300
                            // seconds, so drops within that window keep adding to the same count.
                            if (retry == 0 && _internalErrorCount > 0)
                            {
                                lock (_lock)
                                {
                                    var now = DateTime.UtcNow;
                                    if (_internalErrorCount > 0)
                                    {
                                        var diff = now - _lastInternalError;
                                        if (Math.Abs(diff.TotalSeconds) >= 300) // log into database max once per 5 minutes
                                        {
                                            var log = new EventHistory
                                            {
                                                ApplicationServerKey = AlroraApplication.ApplicationServerKey,
                                                EventSeverity = EventSeverity.Error,
                                                Event = string.Format(al.kw(34359), _internalErrorCount, now.ToLocalTime()),
                                                EventId = 9999,
                                                CreatedDateTime = now
                                            };
                                            _batch.Add(log);
                                            _internalErrorCount = 0;
                                            _lastInternalError = now;
                                        }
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

                                // Any server key already on the entry is overwritten with this
                                // application's key.
                                logEntry.ApplicationServerKey = AlroraApplication.ApplicationServerKey;
                                _batch.Add(logEntry);
                            }
                            // The queue is empty and there is no report, so return. The finally
                            // block decides whether to rearm.
                            if (_batch.Count == 0)
                                return;
                        }
                        context.EventHistories.AddRange(_batch);
                        await context.SaveChangesAsync();
                        _batch.Clear();
                    }
                }
            }
            catch (System.Exception ex)
            {
                AssemblyResolver.EmergencyLogMessage(al.kw(33166), ex.GetExceptionChain());
                // After a failure the next run waits 10 seconds instead of 2, if the queue still
                // holds entries.
                timerPeriod = 10000;
            }
        }
        finally
        {
            lock (_timer)
            {
                // Rearmed only while entries are queued. Otherwise a batch kept after a failed
                // save waits for the next Log call.
                _timerScheduled = _queue.Count > 0;
                if (_timerScheduled)
                    _timer.Change(timerPeriod, Timeout.Infinite);
            }
        }
    }
}
