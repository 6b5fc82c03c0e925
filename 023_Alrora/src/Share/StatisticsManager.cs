/*
 * Keeps an in-memory picture of channel, channel group, device, application server and repository
 * state, and hands it out as incremental snapshots. Each Update overload merges incoming objects
 * into keyed concurrent dictionaries. Whenever a stored value actually changes, the overload
 * stamps it with the next value of one shared counter. GetOperationalStatus returns only entries
 * whose stamp is above the caller's last seen counter, so a client that keeps passing back the
 * returned Version receives deltas. Entries that stop being reported are reset rather than
 * removed, so their stamps survive. Channels flagged deleted are purged, together with their
 * devices, by SweepDeletedEntries one sweep after they are first seen.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Alrora.Share.Entity;

namespace Alrora.Share
{
    /// <summary>
    /// Updates change stored objects in place inside AddOrUpdate callbacks. Every version stamp
    /// comes from Interlocked.Increment on the shared counter, so stamps are unique and increase
    /// across all collections even when updates run on different threads.
    /// </summary>
    public class StatisticsManager
    {
        /// <summary>
        /// Device statistics grouped by repository key, which is the outer key as filled by
        /// Update(Guid, List&lt;DeviceStatistic&gt;); each inner dictionary is keyed by device key.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, ConcurrentDictionary<Guid, DeviceStatistic>> _deviceStatisticsQueue = new ConcurrentDictionary<Guid, ConcurrentDictionary<Guid, DeviceStatistic>>();
        /// <summary>
        /// Channel statistics keyed by channel key. The error-count update also creates entries
        /// here, so an entry may hold only a key and an error count until the full channel data
        /// arrives.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, ChannelStatistic> _channelStatisticsQueue = new ConcurrentDictionary<Guid, ChannelStatistic>();
        /// <summary>
        /// Channel group states keyed by channel group key; their RepositoryKey decides which
        /// repository a device statistic is filed under.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, ChannelGroupState> _channelGroupStatesQueue = new ConcurrentDictionary<Guid, ChannelGroupState>();
        /// <summary>
        /// Device states keyed by device key; written both by the device-state update and by the
        /// error-count update.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, DeviceStateInfo> _deviceOperationalStatesQueue = new ConcurrentDictionary<Guid, DeviceStateInfo>();
        /// <summary>
        /// Replaced as a whole on each application server update and returned in full, without
        /// version filtering, by GetOperationalStatus.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, ApplicationServerStatus> _applicationServerStatuses = new ConcurrentDictionary<Guid, ApplicationServerStatus>();
        /// <summary>
        /// Repository statuses keyed by repository key. Every GetOperationalStatus call returns
        /// them in full, and an entry is dropped as soon as device statistics arrive for that
        /// repository.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, RepositoryStatus> _queueServerStatuses = new ConcurrentDictionary<Guid, RepositoryStatus>();

        /// <summary>
        /// Channels found flagged deleted by the previous sweep, waiting to be purged on the next
        /// one. This is a plain Dictionary, so it is only touched under its own lock.
        /// </summary>
        private readonly Dictionary<Guid, ChannelStatistic> _deletedChannelStatisticsQueue = new Dictionary<Guid, ChannelStatistic>();
        /// <summary>
        /// Shared change counter starting at zero; each change anywhere increments it and stores
        /// the result in the changed entry's Version.
        /// </summary>
        private long _operationalStatisticsVersion;

        /// <summary>
        /// Purges in two phases, so a deleted channel can still be fetched with its IsDeleted flag
        /// for one sweep interval. First, channels collected by the previous call are removed,
        /// together with every device statistic and device state whose ChannelKey matches. Then the
        /// channels currently flagged IsDeleted are collected for the next call. Example: channel
        /// C, flagged deleted before sweep 1, is only recorded by sweep 1, and its entries
        /// disappear in sweep 2.
        /// </summary>
        public void SweepDeletedEntries()
        {
            // The lock guards the plain dictionary and keeps two sweeps from interleaving. No
            // Update overload takes it, so updates continue during a sweep.
            lock (_deletedChannelStatisticsQueue)
            {
                if (_deletedChannelStatisticsQueue.Count > 0)
                {
                    DeviceStatistic deviceStatisticDummy;
                    // Scans every repository's inner dictionary, since device statistics are
                    // grouped by repository rather than by channel. ConcurrentDictionary
                    // enumeration tolerates removing entries while iterating.
                    foreach (var deviceStatisticsPerChannel in _deviceStatisticsQueue)
                    {
                        foreach (var deviceStatistic in deviceStatisticsPerChannel.Value)
                        {
                            if (_deletedChannelStatisticsQueue.ContainsKey(deviceStatistic.Value.ChannelKey))
                            {
                                deviceStatisticsPerChannel.Value.TryRemove(deviceStatistic.Value.DeviceKey, out deviceStatisticDummy);
                            }
                        }
                    }

                    DeviceStateInfo deviceStateInfoDummy;
                    // Device states are matched the same way; the DeviceKey used for removal is
                    // the key they were stored under.
                    foreach (var deviceState in _deviceOperationalStatesQueue)
                    {
                        if (_deletedChannelStatisticsQueue.ContainsKey(deviceState.Value.ChannelKey))
                        {
                            _deviceOperationalStatesQueue.TryRemove(deviceState.Value.DeviceKey, out deviceStateInfoDummy);
                        }
                    }

                    ChannelStatistic channelStatisticDummy;
                    // Removal uses the ChannelKey captured at collection time; if the channel is
                    // already gone, TryRemove just returns false.
                    foreach (var deletedChannelStatistic in _deletedChannelStatisticsQueue)
                    {
                        _channelStatisticsQueue.TryRemove(deletedChannelStatistic.Value.ChannelKey, out channelStatisticDummy);
                    }

                    // Cleared before collecting again, so the Add below cannot meet a duplicate
                    // key.
                    _deletedChannelStatisticsQueue.Clear();
                }

                // Runs on every call, including when nothing was pending. Channels purged above
                // are no longer in the channel dictionary, so they are not collected a second
                // time.
                foreach (var channelStatistic in _channelStatisticsQueue.Where(kvp => kvp.Value.IsDeleted))
                {
                    _deletedChannelStatisticsQueue.Add(channelStatistic.Key, channelStatistic.Value);
                }
            }
        }

        /// <summary>
        /// Builds a delta snapshot from the channel, device, device state and channel group entries
        /// whose Version is greater than the given version, plus all application server and
        /// repository statuses. Passing 0 returns every stamped entry, because stamps start at 1.
        /// Example: after a call returned Version 40, an entry later stamped 41 appears in the next
        /// call with 40, while one stamped 38 does not.
        /// </summary>
        public OperationalStatus GetOperationalStatus(long version)
        {
            // CompareExchange with equal values is an atomic 64-bit read. The counter is read
            // before the collections are scanned, so a change stamped after this read has a higher
            // Version than the returned one. The next call therefore picks it up, even if this
            // call also included it.
            var latestVersion = Interlocked.CompareExchange(ref _operationalStatisticsVersion, 0L, 0L);
            OperationalStatus operationalStatus = new OperationalStatus
            {
                Version = latestVersion,
                ChannelStatistics = _channelStatisticsQueue.Values.Where(a => a.Version > version).ToList(),
                DeviceStatistics = _deviceStatisticsQueue.Values.SelectMany(kvp => kvp.Values).Where(channelStat => channelStat.Version > version).ToList(),
                DeviceStates = _deviceOperationalStatesQueue.Values.Where(a => a.Version > version).ToList(),
                ChannelGroupStates = _channelGroupStatesQueue.Values.Where(a => a.Version > version).ToList(),
                ApplicationServerStatuses = _applicationServerStatuses.Values.ToList(),
                QueueServerStatuses = _queueServerStatuses.Values.ToList()
            };

            // Only while the counter has not moved past zero are channels flagged deleted dropped
            // from the result; at any later version they are returned with their IsDeleted flag
            // set.
            if (latestVersion <= 0)
            {
                operationalStatus.ChannelStatistics.RemoveAll(o => o.IsDeleted);
            }

            return operationalStatus;
        }

        /// <summary>
        /// Applies a full set of recent error counts. An entry with a DeviceKey updates the device
        /// state for that key; one without updates the channel statistic for its ChannelKey. Each
        /// refreshed entry is marked touched, and afterwards every entry absent from this list has
        /// its count reset to zero. The list must therefore cover all current errors, not just
        /// changes.
        /// </summary>
        public void Update(List<ErrorsLast30Minutes> errorLast30Minutes)
        {
            foreach (var errorCount in errorLast30Minutes)
            {
                // DeviceKey is nullable; null means the count belongs to the channel as a whole.
                if (errorCount.DeviceKey != null)
                {
                    _deviceOperationalStatesQueue.AddOrUpdate(
                        errorCount.DeviceKey.Value, a =>
                            {
                                // A device not seen before gets a state holding only its keys and
                                // the error count; the other fields keep their defaults until the
                                // device-state update fills them.
                                DeviceStateInfo deviceStateInfo = new DeviceStateInfo();
                                deviceStateInfo.DeviceKey = a;
                                deviceStateInfo.ChannelKey = errorCount.ChannelKey;
                                deviceStateInfo.ErrorCountLast30Min = errorCount.ErrorCountLast30Min;
                                deviceStateInfo._touch4ErrorsLastHour = true;
                                deviceStateInfo.Version = Interlocked.Increment(ref _operationalStatisticsVersion);
                                return deviceStateInfo;
                            },
                        (a, b) =>
                            {
                                // Version is bumped only when the count differs, so resending the
                                // same count keeps the entry out of later deltas; the touched mark
                                // is set either way.
                                if (b.ErrorCountLast30Min != errorCount.ErrorCountLast30Min)
                                {
                                    b.ErrorCountLast30Min = errorCount.ErrorCountLast30Min;
                                    b.Version = Interlocked.Increment(ref _operationalStatisticsVersion);
                                }

                                b._touch4ErrorsLastHour = true;
                                return b;
                            }
                        );
                }
                else
                {
                    _channelStatisticsQueue.AddOrUpdate(
                        errorCount.ChannelKey, a =>
                            {
                                // A channel not seen before gets a statistic holding only its key
                                // and error count. The channel update later copies the rest onto
                                // this same object and leaves the count alone.
                                ChannelStatistic channelStatistic = new ChannelStatistic();
                                channelStatistic.ChannelKey = a;
                                channelStatistic.ErrorCountLast30Min = errorCount.ErrorCountLast30Min;
                                channelStatistic._touch4ErrorsLastHour = true;
                                channelStatistic.Version = Interlocked.Increment(ref _operationalStatisticsVersion);
                                return channelStatistic;
                            },
                        (a, b) =>
                            {
                                // Same rule as for devices: bump only on a changed count, always
                                // mark touched.
                                if (b.ErrorCountLast30Min != errorCount.ErrorCountLast30Min)
                                {
                                    b.ErrorCountLast30Min = errorCount.ErrorCountLast30Min;
                                    b.Version = Interlocked.Increment(ref _operationalStatisticsVersion);
                                }

                                b._touch4ErrorsLastHour = true;
                                return b;
                            }
                        );
                }
            }

            // reset all not refreshed errorlast30min (delta errors)
            foreach (var channelStatistic in _channelStatisticsQueue)
            {
                // Touched entries are unmarked, so the next call starts from a clean flag.
                // Untouched ones had no errors reported this round: a nonzero count is zeroed and
                // stamped once, and on later rounds it is already zero and gets no new stamp.
                // Example: a channel at 5 that is missing from the list becomes 0 with a new
                // Version; if it is missing again, nothing changes.
                if (channelStatistic.Value._touch4ErrorsLastHour)
                {
                    channelStatistic.Value._touch4ErrorsLastHour = false;
                }
                else
                {
                    if (channelStatistic.Value.ErrorCountLast30Min != 0)
                    {
                        channelStatistic.Value.ErrorCountLast30Min = 0;
                        channelStatistic.Value.Version = Interlocked.Increment(ref _operationalStatisticsVersion);
                    }
                }

                // do not remove these objects since they contain version info needed for incremental fetches
            }

            // reset all not refreshed errorlast30min (delta errors)
            foreach (var deviceStateInfo in _deviceOperationalStatesQueue)
            {
                // Device states are reset the same way. This includes states created by the
                // device-state update that never appeared in an error list, since only this method
                // sets their touched mark.
                if (deviceStateInfo.Value._touch4ErrorsLastHour)
                {
                    deviceStateInfo.Value._touch4ErrorsLastHour = false;
                }
                else
                {
                    if (deviceStateInfo.Value.ErrorCountLast30Min != 0)
                    {
                        deviceStateInfo.Value.ErrorCountLast30Min = 0;
                        deviceStateInfo.Value.Version = Interlocked.Increment(ref _operationalStatisticsVersion);
                    }
                }

                // do not remove these objects since they contain version info needed for incremental fetches
            }
        }

        /// <summary>
        /// Merges channel statistics by ChannelKey. A new channel stores the caller's object itself
        /// after stamping it. For an existing channel, the listed fields are copied one by one onto
        /// the stored object, and the Version is bumped once if any of them differed.
        /// ErrorCountLast30Min and the touched mark are not among these fields, so the error-count
        /// update stays in charge of them.
        /// </summary>
        public void Update(List<ChannelStatistic> channelEvents)
        {
            foreach (var channelStatistics in channelEvents)
            {
                _channelStatisticsQueue
                    .AddOrUpdate(channelStatistics.ChannelKey, a =>
                                                                   {
                                                                       channelStatistics.Version = Interlocked.Increment(ref _operationalStatisticsVersion);                                                                                                                                         
                                                                       return channelStatistics;
                                                                   },
                                                               (a, b) =>
                                                                   {
                                                                       bool mustUpdateVersion = false;
                                                                       if (b.ChannelGroupKey != channelStatistics.ChannelGroupKey)
                                                                       {
                                                                           mustUpdateVersion = true;
                                                                           b.ChannelGroupKey = channelStatistics.ChannelGroupKey;
                                                                       }
                                                                       if (b.ChannelName != channelStatistics.ChannelName)
                                                                       {
                                                                           mustUpdateVersion = true;
                                                                           b.ChannelName = channelStatistics.ChannelName;
                                                                       }
                                                                       if (b.Sequence != channelStatistics.Sequence)
                                                                       {
                                                                           mustUpdateVersion = true;
                                                                           b.Sequence = channelStatistics.Sequence;
                                                                       }
                                                                       if (b.RequestedStateTypeCode != channelStatistics.RequestedStateTypeCode)
                                                                       {
                                                                           mustUpdateVersion = true;
                                                                           b.RequestedStateTypeCode = channelStatistics.RequestedStateTypeCode;
                                                                       }
                                                                       if (b.ActualStateTypeCode != channelStatistics.ActualStateTypeCode)
                                                                       {
                                                                           mustUpdateVersion = true;
                                                                           b.ActualStateTypeCode = channelStatistics.ActualStateTypeCode;
                                                                       }
                                                                       if (b.ConfigurationVersion != channelStatistics.ConfigurationVersion)
                                                                       {
                                                                           mustUpdateVersion = true;
                                                                           b.ConfigurationVersion = channelStatistics.ConfigurationVersion;
                                                                       }
                                                                       if (b.LastError != channelStatistics.LastError)
                                                                       {
                                                                           mustUpdateVersion = true;
                                                                           b.LastError = channelStatistics.LastError;
                                                                       }
                                                                       // IsDeleted set here is what SweepDeletedEntries
                                                                       // later picks up to purge the channel and its
                                                                       // devices.
                                                                       if (b.IsDeleted != channelStatistics.IsDeleted)
                                                                       {
                                                                           mustUpdateVersion = true;
                                                                           b.IsDeleted = channelStatistics.IsDeleted;
                                                                       }
                                                                       if (b.Flags != channelStatistics.Flags)
                                                                       {
                                                                           mustUpdateVersion = true;
                                                                           b.Flags = channelStatistics.Flags;
                                                                       }
                                                                       if (b.LockUser != channelStatistics.LockUser)
                                                                       {
                                                                           mustUpdateVersion = true;
                                                                           b.LockUser = channelStatistics.LockUser;
                                                                       }
                                                                       if (b.LockDateTime != channelStatistics.LockDateTime)
                                                                       {
                                                                           mustUpdateVersion = true;
                                                                           b.LockDateTime = channelStatistics.LockDateTime;
                                                                       }

                                                                       // One stamp per merge, however many fields changed;
                                                                       // an identical resend produces none.
                                                                       if (mustUpdateVersion)
                                                                       {
                                                                           b.Version = Interlocked.Increment(ref _operationalStatisticsVersion);
                                                                       }
                                                                       return b;
                                                                   });
            }
        }

        /// <summary>
        /// Files each device statistic under a repository by looking up its channel, then that
        /// channel's group, then the group's RepositoryKey. Each repository's batch then goes to
        /// the per-repository update. A statistic whose channel or channel group is not yet known
        /// is dropped, so channel and channel group data must arrive first. Repositories with no
        /// statistic in this batch are not called, so their devices keep their rates.
        /// </summary>
        public void Update(List<DeviceStatistic> deviceStatistics)
        {
            // deze worden ook vaak meerdere keren doorgestuurd in verband met de count... we moeten die op een hoop zetten per server
            Dictionary<Guid, List<DeviceStatistic>> statsPerRepository = new Dictionary<Guid, List<DeviceStatistic>>();
            foreach (DeviceStatistic deviceStatistic in deviceStatistics)
            {
                ChannelStatistic channelStatistic;
                if (_channelStatisticsQueue.TryGetValue(deviceStatistic.ChannelKey, out channelStatistic))
                {
                    ChannelGroupState channelGroupState;
                    if (_channelGroupStatesQueue.TryGetValue(channelStatistic.ChannelGroupKey, out channelGroupState))
                    {
                        List<DeviceStatistic> deviceStatisticList;
                        // Creates the list the first time a repository is met; the indexer below
                        // then finds it in both cases.
                        if (!statsPerRepository.TryGetValue(channelGroupState.RepositoryKey, out deviceStatisticList))
                        {
                            statsPerRepository.Add(channelGroupState.RepositoryKey, new List<DeviceStatistic>());
                        }
                        statsPerRepository[channelGroupState.RepositoryKey].Add(deviceStatistic);
                    }
                }
            }

            foreach (KeyValuePair<Guid, List<DeviceStatistic>> list in statsPerRepository)
            {
                // Each call also removes that repository's status and zeroes the rates of its
                // devices that are missing from the batch.
                Update(list.Key, list.Value);
            }
        }

        /// <summary>
        /// Merges one repository's device statistics, keyed by DeviceKey inside that repository's
        /// dictionary. It first drops the stored status of that repository, which removes it from
        /// the statuses every snapshot returns. Existing devices get rate fields derived from the
        /// counters before the counters are overwritten, and then the changed fields are copied.
        /// Devices of this repository that are not in the batch get their rates zeroed.
        /// </summary>
        public void Update(Guid repositoryKey, List<DeviceStatistic> deviceStatistics)
        {
            RepositoryStatus repositoryStatus;
            _queueServerStatuses.TryRemove(repositoryKey, out repositoryStatus);

            // Creates the repository's inner dictionary on first use.
            ConcurrentDictionary<Guid, DeviceStatistic> deviceStatisticsQueue = _deviceStatisticsQueue.GetOrAdd(repositoryKey, a => new ConcurrentDictionary<Guid, DeviceStatistic>());

            foreach (var deviceStatistic in deviceStatistics)
            {
                deviceStatisticsQueue.AddOrUpdate(
                    deviceStatistic.DeviceKey, a =>
                        {
                            // A new device stores the caller's object itself; no rate can be
                            // derived without a previous measurement.
                            deviceStatistic.Version = Interlocked.Increment(ref _operationalStatisticsVersion);
                            return deviceStatistic;
                        },
                    (a, b) =>
                        {
                            // The rates need the previous counters and measurement time still held
                            // in b, so this block must run before the copies below.
                            DateTime measurementDateTime = deviceStatistic.MeasurementDateTime;
                            TimeSpan period = measurementDateTime.Subtract(b.MeasurementDateTime);
                            // Elapsed seconds between the stored and the new measurement. A zero
                            // or negative value, from a repeated or older measurement, leaves the
                            // rates as they were.
                            double periodElapsedSeconds = period.TotalMilliseconds / 1000;
                            if (periodElapsedSeconds > 0)
                            {
                                // Each rate is the counter increase per second, rounded half up,
                                // with a drop clamped to zero. Example: ProcessedToday going from
                                // 100 to 175 over 30 seconds gives 75 / 30 = 2.5, plus 0.5 is 3.0,
                                // truncated to 3; going from 100 to 40 gives 0.
                                b.ProcessSpeed = (int)((Math.Max(0, deviceStatistic.ProcessedToday - b.ProcessedToday) / periodElapsedSeconds) + 0.5);
                                // Here the clamp comes after dividing, which gives the same result
                                // because the period is positive.
                                b.QueueSpeed = (int)(Math.Max(0, (deviceStatistic.Queued - b.Queued) / periodElapsedSeconds) + 0.5);
                                b.FilterSpeed = (int)((Math.Max(0, deviceStatistic.FilteredToday - b.FilteredToday) / periodElapsedSeconds) + 0.5);
                                b.ErrorSpeed = (int)((Math.Max(0, deviceStatistic.ErrorsToday - b.ErrorsToday) / periodElapsedSeconds) + 0.5);
                            }

                            // The rates themselves do not set this flag. A positive period means
                            // MeasurementDateTime differs, though, and that does set it, so newly
                            // computed rates are always stamped.
                            bool mustUpdateVersion = false;
                            if (b.Queued != deviceStatistic.Queued)
                            {
                                mustUpdateVersion = true;
                                b.Queued = deviceStatistic.Queued;
                            }

                            if (b.QueuedDeleted != deviceStatistic.QueuedDeleted)
                            {
                                mustUpdateVersion = true;
                                b.QueuedDeleted = deviceStatistic.QueuedDeleted;
                            }

                            if (b.ProcessedToday != deviceStatistic.ProcessedToday)
                            {
                                mustUpdateVersion = true;
                                b.ProcessedToday = deviceStatistic.ProcessedToday;
                            }

                            if (b.ErrorsToday != deviceStatistic.ErrorsToday)
                            {
                                mustUpdateVersion = true;
                                b.ErrorsToday = deviceStatistic.ErrorsToday;
                            }

                            if (b.FilteredToday != deviceStatistic.FilteredToday)
                            {
                                mustUpdateVersion = true;
                                b.FilteredToday = deviceStatistic.FilteredToday;
                            }

                            if (b.MeasurementDateTime != deviceStatistic.MeasurementDateTime)
                            {
                                mustUpdateVersion = true;
                                b.MeasurementDateTime = deviceStatistic.MeasurementDateTime;
                            }

                            if (b.LastQueuedDateTime != deviceStatistic.LastQueuedDateTime)
                            {
                                mustUpdateVersion = true;
                                b.LastQueuedDateTime = deviceStatistic.LastQueuedDateTime;
                            }

                            if (b.LastProcessedDateTime != deviceStatistic.LastProcessedDateTime)
                            {
                                mustUpdateVersion = true;
                                b.LastProcessedDateTime = deviceStatistic.LastProcessedDateTime;
                            }

                            if (b.LastErrorDateTime != deviceStatistic.LastErrorDateTime)
                            {
                                mustUpdateVersion = true;
                                b.LastErrorDateTime = deviceStatistic.LastErrorDateTime;
                            }

                            if (b.TotalMessageCount != deviceStatistic.TotalMessageCount)
                            {
                                mustUpdateVersion = true;
                                b.TotalMessageCount = deviceStatistic.TotalMessageCount;
                            }

                            if (mustUpdateVersion)
                            {
                                b.Version = Interlocked.Increment(ref _operationalStatisticsVersion);
                            }
                            
                            // Marks the device as reported in this batch for the reset loop below,
                            // which clears the mark again for the next batch.
                            b._touchStatistics = true;
                            return b;
                        });
            }

            // Covers only this repository's devices. Unreported ones have all four rates zeroed,
            // with one stamp if any rate was nonzero, so a silent device shows no activity instead
            // of its last rate.
            foreach (var kvp in deviceStatisticsQueue)
            {
                if (kvp.Value._touchStatistics)
                {
                    kvp.Value._touchStatistics = false;
                }
                else
                {
                    bool mustUpdateVersion = false;
                    
                    if (kvp.Value.QueueSpeed != 0)
                    {
                        mustUpdateVersion = true;
                        kvp.Value.QueueSpeed = 0;
                    }

                    if (kvp.Value.ProcessSpeed != 0)
                    {
                        mustUpdateVersion = true;
                        kvp.Value.ProcessSpeed = 0;
                    }

                    if (kvp.Value.ErrorSpeed != 0)
                    {
                        mustUpdateVersion = true;
                        kvp.Value.ErrorSpeed = 0;
                    }

                    if (kvp.Value.FilterSpeed != 0)
                    {
                        mustUpdateVersion = true;
                        kvp.Value.FilterSpeed = 0;
                    }

                    if (mustUpdateVersion)
                    {
                        kvp.Value.Version = Interlocked.Increment(ref _operationalStatisticsVersion);
                    }
                    
                    // do not remove these objects since they contain version info needed for incremental fetches                    
                }
            }
        }

        /// <summary>
        /// Merges device states by DeviceKey. A new device gets a fresh object holding copies of
        /// the incoming fields rather than the caller's object. An existing one has its
        /// descriptive, status and error-count fields copied, with one stamp if any differed, while
        /// ChannelKey is only set at creation. The error count written here is overwritten or
        /// zeroed by the next error-count update, because this path never marks the state touched.
        /// </summary>
        public void Update(List<DeviceStateInfo> deviceOperationalStates)
        {
            foreach (var deviceOperationalState in deviceOperationalStates)
            {
                _deviceOperationalStatesQueue
                    .AddOrUpdate(deviceOperationalState.DeviceKey, 
                    a =>
                    {
                        DeviceStateInfo deviceStateInfo = new DeviceStateInfo();
                        deviceStateInfo.ChannelKey = deviceOperationalState.ChannelKey;
                        deviceStateInfo.DeviceKey = deviceOperationalState.DeviceKey;
                        deviceStateInfo.PluginKey = deviceOperationalState.PluginKey;
                        deviceStateInfo.DeviceName = deviceOperationalState.DeviceName;
                        deviceStateInfo.Keywords = deviceOperationalState.Keywords;
                        deviceStateInfo.IsDeleted = deviceOperationalState.IsDeleted;
                        deviceStateInfo.IsPaused = deviceOperationalState.IsPaused;
                        deviceStateInfo.Status = deviceOperationalState.Status;
                        deviceStateInfo.ErrorCountLast30Min = deviceOperationalState.ErrorCountLast30Min;
                        deviceStateInfo.Version = Interlocked.Increment(ref _operationalStatisticsVersion);
                        
                        return deviceStateInfo;
                    }, 
                    (a, b) =>
                    {
                        bool mustUpdateVersion = false;

                        if (b.PluginKey != deviceOperationalState.PluginKey)
                        {
                            mustUpdateVersion = true;
                            b.PluginKey = deviceOperationalState.PluginKey;
                        }

                        if (b.DeviceName != deviceOperationalState.DeviceName)
                        {
                            mustUpdateVersion = true;
                            b.DeviceName = deviceOperationalState.DeviceName;
                        }

                        if (b.Keywords != deviceOperationalState.Keywords)
                        {
                            mustUpdateVersion = true;
                            b.Keywords = deviceOperationalState.Keywords;
                        }

                        if (b.IsDeleted != deviceOperationalState.IsDeleted)
                        {
                            mustUpdateVersion = true;
                            b.IsDeleted = deviceOperationalState.IsDeleted;
                        }

                        if (b.IsPaused != deviceOperationalState.IsPaused)
                        {
                            mustUpdateVersion = true;
                            b.IsPaused = deviceOperationalState.IsPaused;
                        }

                        if (b.Status != deviceOperationalState.Status)
                        {
                            mustUpdateVersion = true;
                            b.Status = deviceOperationalState.Status;
                        }

                        if (b.ErrorCountLast30Min != deviceOperationalState.ErrorCountLast30Min)
                        {
                            mustUpdateVersion = true;
                            b.ErrorCountLast30Min = deviceOperationalState.ErrorCountLast30Min;
                        }

                        if (mustUpdateVersion)
                        {
                            b.Version = Interlocked.Increment(ref _operationalStatisticsVersion);
                        }

                        return b;
                    });
            }
        }

        /// <summary>
        /// Treats the list as the complete current set. Previous entries are cleared, and each
        /// incoming status is stamped and stored under its ApplicationServerKey. With duplicate
        /// keys, TryAdd keeps the first; every status is stamped regardless.
        /// </summary>
        public void Update(List<ApplicationServerStatus> applicationServerStatuses)
        {
            _applicationServerStatuses.Clear();
            foreach (ApplicationServerStatus applicationServerStatus in applicationServerStatuses)
            {
                applicationServerStatus.Version = Interlocked.Increment(ref _operationalStatisticsVersion);
                _applicationServerStatuses.TryAdd(applicationServerStatus.ApplicationServerKey, applicationServerStatus);
            }
        }

        /// <summary>
        /// Stamps the status even if unchanged and stores the caller's object, replacing any
        /// previous one for that repository. A later device statistics update for the same
        /// repository removes it again.
        /// </summary>
        public void Update(RepositoryStatus repositoryStatus)
        {
            repositoryStatus.Version = Interlocked.Increment(ref _operationalStatisticsVersion);

            _queueServerStatuses
                .AddOrUpdate(repositoryStatus.RepositoryKey, repositoryStatus, (a, b) => repositoryStatus);
        }

        /// <summary>
        /// Merges channel group states by ChannelGroupKey. New groups store the caller's object
        /// after stamping; existing ones get their changed fields copied with one stamp. A changed
        /// RepositoryKey redirects where later device statistics of the group's channels are filed,
        /// while statistics already stored stay under the old repository.
        /// </summary>
        public void Update(List<ChannelGroupState> channelGroupStates)
        {
            foreach (var channelGroupState in channelGroupStates)
            {
                _channelGroupStatesQueue
                    .AddOrUpdate(channelGroupState.ChannelGroupKey, a =>
                    {
                        channelGroupState.Version = Interlocked.Increment(ref _operationalStatisticsVersion);
                        return channelGroupState;
                    },
                    (a, b) =>
                    {
                        bool mustUpdateVersion = false;

                        if (b.ChannelGroupKey != channelGroupState.ChannelGroupKey)
                        {
                            mustUpdateVersion = true;
                            b.ChannelGroupKey = channelGroupState.ChannelGroupKey;
                        }

                        if (b.ParentKey != channelGroupState.ParentKey)
                        {
                            mustUpdateVersion = true;
                            b.ParentKey = channelGroupState.ParentKey;
                        }

                        if (b.ApplicationServerKey != channelGroupState.ApplicationServerKey)
                        {
                            mustUpdateVersion = true;
                            b.ApplicationServerKey = channelGroupState.ApplicationServerKey;
                        }

                        if (b.RepositoryKey != channelGroupState.RepositoryKey)
                        {
                            mustUpdateVersion = true;
                            b.RepositoryKey = channelGroupState.RepositoryKey;
                        }

                        if (b.ExecutionGroupKey != channelGroupState.ExecutionGroupKey)
                        {
                            mustUpdateVersion = true;
                            b.ExecutionGroupKey = channelGroupState.ExecutionGroupKey;
                        }

                        if (b.Name != channelGroupState.Name)
                        {
                            mustUpdateVersion = true;
                            b.Name = channelGroupState.Name;
                        }

                        if (b.Keywords != channelGroupState.Keywords)
                        {
                            mustUpdateVersion = true;
                            b.Keywords = channelGroupState.Keywords;
                        }

                        if (b.Sequence != channelGroupState.Sequence)
                        {
                            mustUpdateVersion = true;
                            b.Sequence = channelGroupState.Sequence;
                        }

                        if (b.NoteKey != channelGroupState.NoteKey)
                        {
                            mustUpdateVersion = true;
                            b.NoteKey = channelGroupState.NoteKey;
                        }

                        if (b.ProcessInfo != channelGroupState.ProcessInfo)
                        {
                            mustUpdateVersion = true;
                            b.ProcessInfo = channelGroupState.ProcessInfo;
                        }

                        // A group flagged deleted stays in this dictionary; SweepDeletedEntries
                        // purges channels and their devices, not groups.
                        if (b.IsDeleted != channelGroupState.IsDeleted)
                        {
                            mustUpdateVersion = true;
                            b.IsDeleted = channelGroupState.IsDeleted;
                        }

                        // As elsewhere, one stamp per merge, and only when something differed.
                        if (mustUpdateVersion)
                        {
                            b.Version = Interlocked.Increment(ref _operationalStatisticsVersion);
                        }
                        return b;
                    });
            }
        }
    }
}
