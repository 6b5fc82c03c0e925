/*
 * Keeps the client's copy of a server's operational status: Guid-keyed dictionaries of device
 * statistics, device states, channel statistics and channel group states, plus per-tab and
 * per-group lists of channel statistics. The constructor seeds the dictionaries from a first
 * snapshot and then passes that same snapshot through UpdateCache, which files channels into the
 * tab and group lists and pushes values to loaded view models. Later UpdateCache calls merge each
 * incoming record into the cached object in place, or add it if new, then pass changes on to the
 * ChannelVm, TabVm and device view models of the ServerVm. Version holds the version of the last
 * non-null status applied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alrora.Core;
using Alrora.Share;

namespace Alrora.Client
{
    public class StatsCache
    {
        private readonly ServerVm m_ServerVm;
        private readonly Dictionary<Guid, DeviceStatistic> m_DeviceStatistics;
        private readonly Dictionary<Guid, DeviceStateInfo> m_DeviceState;
        private readonly Dictionary<Guid, ChannelStatistic> m_ChannelStatistics;
        private readonly Dictionary<Guid, ChannelGroupState> m_ChannelGroupState;
        /// <summary>
        /// Channel statistics grouped by the group that owns a tab; entries are only added, by
        /// FileToGroupAndTab.
        /// </summary>
        private readonly Dictionary<Guid, List<ChannelStatistic>> m_GroupStatistics = new Dictionary<Guid, List<ChannelStatistic>>();
        /// <summary>
        /// Channel statistics grouped by tab key, which is the channel's ChannelGroupKey.
        /// </summary>
        private readonly Dictionary<Guid, List<ChannelStatistic>> m_TabStatistics = new Dictionary<Guid, List<ChannelStatistic>>();

        /// <summary>
        /// Overwritten by the constructor before anything can read it, so -1 never shows through
        /// Version.
        /// </summary>
        private long m_Version = -1;

        /// <summary>
        /// Created lazily on first read and bound to the main window's dispatcher.
        /// </summary>
        private SafeObservable<ChannelStatisticVm> m_BindableChannelStatistics;

        /// <summary>
        /// ToDictionary throws if the snapshot holds two records with the same key;
        /// initialStatistics must not be null.
        /// </summary>
        public StatsCache(OperationalStatus initialStatistics, ServerVm serverVm)
        {
            m_ServerVm = serverVm;

            m_Version = initialStatistics.Version;
            m_DeviceStatistics = initialStatistics.DeviceStatistics.ToDictionary(d => d.DeviceKey, d => d);
            m_DeviceState = initialStatistics.DeviceStates.ToDictionary(d => d.DeviceKey, d => d);
            m_ChannelGroupState = initialStatistics.ChannelGroupStates.ToDictionary(g => g.ChannelGroupKey, g => g);
            m_ChannelStatistics = initialStatistics.ChannelStatistics.ToDictionary(c => c.ChannelKey, c => c);

			// The initial fill is bracketed by SuspendEvents and ResumeEvents, unlike the single
			// adds UpdateCache makes for new channels.
			BindableChannelStatistics.SuspendEvents();
			m_ChannelStatistics.Values.ForEach(c => BindableChannelStatistics.Add(new ChannelStatisticVm(m_ServerVm, c)));
            BindableChannelStatistics.ResumeEvents();

            // Re-applying the snapshot finds every record already cached, so each is merged with
            // itself and no state-change event fires. The pass serves to run CheckChannelState,
            // push values to loaded channels and file channels and devices into the tab, group and
            // channel collections.
            UpdateCache(initialStatistics);
        }

		public SafeObservable<ChannelStatisticVm> BindableChannelStatistics
        {
            get
            {
                return m_BindableChannelStatistics ?? (m_BindableChannelStatistics = SafeObservable<ChannelStatisticVm>.CreateSafeObservable(m_ServerVm.MainWindowVm.MainWindow.Dispatcher));
            }
        }

        /// <summary>
        /// Merges in four passes: group states, channel statistics, device statistics, device
        /// states. The device passes file into channel statistics, so a device whose channel
        /// arrives in the same status finds it. A null status is ignored and leaves Version
        /// unchanged.
        /// </summary>
        public void UpdateCache(OperationalStatus opStatus)
        {
            if (opStatus == null)
            {
                return;
            }

            try
            {
                // Update the cached group statistics with the version from this update
                foreach (var groupStat in opStatus.ChannelGroupStates)
                {
                    ChannelGroupState cachedGroupState;
                    // Known groups are updated in place so every holder of the cached object sees
                    // the change; unknown ones are stored as received.
                    if (m_ChannelGroupState.TryGetValue(groupStat.ChannelGroupKey, out cachedGroupState))
                    {
                        cachedGroupState.UpdateFrom(groupStat);
                    }
                    else
                    {
                        m_ChannelGroupState.Add(groupStat.ChannelGroupKey, groupStat);
                    }

                    // If this is a Tab state then update the tab
                    if (groupStat.ParentKey != null)
                    {
                        TabVm tabVm;
                        if (m_ServerVm.TabsByKey.TryGetValue(groupStat.ChannelGroupKey, out tabVm))
                        {
                            tabVm.TabEntity.UpdateFrom(groupStat, true);
                        }
                    }
                }

                // Snapshot of the loaded channels, taken once and used for every lookup in the
                // channel and device passes.
                var visibleChannelVms = m_ServerVm.Channels.ToList();
                foreach (var channelStat in opStatus.ChannelStatistics)
                {
                    // Stays empty for new channels and for channels deleted both before and after,
                    // so in those cases any non-empty LockUser counts as a locking change in
                    // PushState.
                    string lockUsername = string.Empty;

                    var refreshChannelView = false;

                    ChannelStatistic cachedChannelStatistic;
                    if (m_ChannelStatistics.TryGetValue(channelStat.ChannelKey, out cachedChannelStatistic))
                    {
                        // A flip of IsDeleted in either direction forces the channel view to
                        // refresh.
                        refreshChannelView = cachedChannelStatistic.IsDeleted != channelStat.IsDeleted;

                        // Skipped only when the channel was deleted and still is, so no state
                        // event fires for it.
                        if (!cachedChannelStatistic.IsDeleted || !channelStat.IsDeleted)
                        {
                            lockUsername = cachedChannelStatistic.LockUser;
                            if (cachedChannelStatistic.ActualStateTypeCode != channelStat.ActualStateTypeCode)
                            {
                                FireChannelStateChangedEvent(cachedChannelStatistic.ChannelKey, cachedChannelStatistic.ActualStateTypeCode, channelStat.ActualStateTypeCode);
                            }
                        }

                        // The merge comes after the old lock user and state were read, since
                        // UpdateFrom overwrites them.
                        cachedChannelStatistic.UpdateFrom(channelStat);
                    }
                    else
                    {
                        // A new channel is cached as received and given a bindable view model; if
                        // it starts in any state other than Stopped, this is reported as a change
                        // from Stopped.
                        cachedChannelStatistic = channelStat;
                        m_ChannelStatistics.Add(channelStat.ChannelKey, channelStat);
                        BindableChannelStatistics.Add(new ChannelStatisticVm(m_ServerVm, channelStat));

                        if (cachedChannelStatistic.ActualStateTypeCode != ChannelStateStrings.Stopped)
                        {
                            FireChannelStateChangedEvent(cachedChannelStatistic.ChannelKey, ChannelState.Stopped.ToString(), cachedChannelStatistic.ActualStateTypeCode);
                        }
                    }

                    //  Is anything out of sync?
                    CheckChannelState(cachedChannelStatistic);

                    //  Find whether there is a loaded ChannelVm
                    var channelVm = visibleChannelVms.FirstOrDefault(c => c.ChannelKey == channelStat.ChannelKey);
                    // Only channels with a loaded ChannelVm get values pushed; the others are
                    // still cached and filed.
                    if (channelVm != null)
                    {
                        var channelStatisticVm = BindableChannelStatistics.FirstOrDefault(s => s.ChannelStatistic.ChannelKey == channelStat.ChannelKey);
                        // The view model is pointed at the bindable statistic only when its
                        // current reference differs.
                        if (!Equals(channelVm.ChannelStatistic, channelStatisticVm))
                        {
                            channelVm.ChannelStatistic = channelStatisticVm;
                        }

                        // The locking flag compares the lock user from before the merge with the
                        // one after it.
                        PushState(channelStat, channelVm, lockUsername != cachedChannelStatistic.LockUser, refreshChannelView);
                    }

                    // Filed whether or not the channel is loaded, so tab and group lists cover all
                    // channels of loaded tabs.
                    FileToGroupAndTab(channelStat);
                }

                foreach (var deviceStat in opStatus.DeviceStatistics)
                {
                    DeviceStatistic cachedDeviceStatistic;
                    // Known devices are merged in place; a new one resets the statistic on its
                    // device view model when its channel and device are loaded.
                    if (m_DeviceStatistics.TryGetValue(deviceStat.DeviceKey, out cachedDeviceStatistic))
                    {
                        cachedDeviceStatistic.UpdateFrom(deviceStat);
                    }
                    else
                    {
                        m_DeviceStatistics.Add(deviceStat.DeviceKey, deviceStat);
                        var channelVm = visibleChannelVms.FirstOrDefault(c => c.ChannelKey == deviceStat.ChannelKey);
                        if (channelVm != null)
                        {
                            var delivery = channelVm.Devices.FirstOrDefault(d => d.DeviceKey == deviceStat.DeviceKey);
                            if (delivery != null)
                            {
                                delivery.ResetDeviceStatistic();
                            }
                        }
                    }

                    FileToChannel(deviceStat);
                }

                // Device states follow the same merge, and a loaded device view model takes every
                // state update, after a reset when the state is new.
                foreach (var deviceState in opStatus.DeviceStates)
                {
                    var hasAddedDeviceState = false;
                    DeviceStateInfo cachedDeviceState;
                    if (m_DeviceState.TryGetValue(deviceState.DeviceKey, out cachedDeviceState))
                    {
                        cachedDeviceState.UpdateFrom(deviceState);
                    }
                    else
                    {
                        m_DeviceState.Add(deviceState.DeviceKey, deviceState);
                        hasAddedDeviceState = true;
                    }

                    var channelVm = visibleChannelVms.FirstOrDefault(c => c.ChannelKey == deviceState.ChannelKey);
                    if (channelVm != null)
                    {
                        var deviceVm = channelVm.Devices.FirstOrDefault(d => d.DeviceKey == deviceState.DeviceKey);
                        if (deviceVm != null)
                        {
                            if (hasAddedDeviceState)
                            {
                                deviceVm.ResetDeviceStatistic();
                            }

                            deviceVm.DeviceEntity.UpdateFrom(deviceState);
                        }
                    }

                    FileToChannel(deviceState);
                }
            }
            finally
            {
                // Runs even when a step above throws, so Version advances to this status although
                // its merge may be partial; the exception still propagates.
                m_Version = opStatus.Version;
            }
        }

        /// <summary>
        /// Searches the live channel list rather than the snapshot, and does nothing for a channel
        /// that is not loaded.
        /// </summary>
        private void FireChannelStateChangedEvent(Guid channelKey, string oldState, string newState)
        {
            var channelVm = m_ServerVm.Channels.FirstOrDefault(c => c.ChannelKey == channelKey);
            if(channelVm == null)
            {
                return;
            }
            channelVm.FireOnChannelStateChanged(oldState, newState);
        }

        private void PushState(ChannelStatistic channelStat, ChannelVm channel, bool lockingChanged, bool refreshChannelView)
        {
            // Deleted channels, and channels whose deletion flag just flipped, refresh their name
            // and are re-committed in the tab's collection view on a background dispatch, so
            // sorting and filtering see the new state.
            if(channelStat.IsDeleted || refreshChannelView)
            {
                channel.RefreshName();
                m_ServerVm.DispatchBackground(() =>
                    {
                        channel.Tab.ChannelsView.EditItem(channel);
                        channel.Tab.ChannelsView.CommitEdit();
                    }); 
            }

            channel.ChannelEntity.Sequence = channelStat.Sequence;

            // While the channel is being saved no foreign change is flagged; otherwise a differing
            // configuration version counts as another user's change unless this user holds the
            // lock.
            if (!channel.IsSaving)
            {
                if (channelStat.ConfigurationVersion != channel.ChannelEntity.ConfigurationVersion && channelStat.LockUser != m_ServerVm.UserKey)
                {
                    channel.AvailableConfigurationVersion = channelStat.ConfigurationVersion;
                    channel.ChangedByOtherUser = true;
                }
            }

            if (lockingChanged)
            {
                channel.RefreshLockState();
            }

            // A live channel whose group key changed moves to the new tab without saving, provided
            // that tab is loaded; deleted channels stay put.
            if (channel.ChannelEntity.ChannelGroupKey != channelStat.ChannelGroupKey && !channelStat.IsDeleted)
            {
                TabVm newTabForVm;
                if (m_ServerVm.TabsByKey.TryGetValue(channelStat.ChannelGroupKey, out newTabForVm))
                {
                    channel.MoveToTabWithoutSave(newTabForVm);
                }
            }

            // store the version locally
            channel.ChannelStatistic.StatisticsVersion = channelStat.Version;
        }
        
        /// <summary>
        /// Adds the statistic to its tab's list and to the list of the group that owns that tab,
        /// each at most once per ChannelKey, and flags that group's stats as changed. Channels
        /// whose group key is not a loaded tab are skipped entirely.
        /// </summary>
        private void FileToGroupAndTab(ChannelStatistic channelStat)
        {
            TabVm tabVm;
            if (!m_ServerVm.TabsByKey.TryGetValue(channelStat.ChannelGroupKey, out tabVm))
            {
                return;
            }

            List<ChannelStatistic> tabStats;
            if (!m_TabStatistics.TryGetValue(channelStat.ChannelGroupKey, out tabStats))
            {
                m_TabStatistics.Add(channelStat.ChannelGroupKey, tabStats = new List<ChannelStatistic>());
            }

            // The duplicate check is a linear scan by ChannelKey, so the first object filed for a
            // channel is the one kept.
            if(!tabStats.Any(c=>c.ChannelKey == channelStat.ChannelKey))
            {
                tabStats.Add(channelStat);
            }

            var groupKey = tabVm.Group.GroupEntity.ChannelGroupKey;
            //  Signal the group needs updating
            tabVm.Group.StatsCacheChanged = true;

            List<ChannelStatistic> groupStats;
            if (!m_GroupStatistics.TryGetValue(groupKey, out groupStats))
            {
                // A newly created group list already holds the statistic, so the check below then
                // finds it and adds nothing.
                m_GroupStatistics.Add(groupKey, groupStats = new List<ChannelStatistic> { channelStat });
            }

            if (!groupStats.Any(g=>g.ChannelKey == channelStat.ChannelKey))
            {
                groupStats.Add(channelStat);
            }
        }

        /// <summary>
        /// As device stats can (currently) only occur for a channel, file the stats there
        /// </summary>
        private void FileToChannel(DeviceStatistic deviceStatistic)
        {
            ChannelStatistic channelStatistic;
            // Ignored when the channel is not cached; otherwise the device is attached once per
            // DeviceKey, keeping the first object filed, and the group of the channel's tab is
            // flagged as changed.
            if (m_ChannelStatistics.TryGetValue(deviceStatistic.ChannelKey, out channelStatistic))
            {
                if (!channelStatistic.DeviceStatistics.ContainsKey(deviceStatistic.DeviceKey))
                {
                    channelStatistic.DeviceStatistics.Add(deviceStatistic.DeviceKey, deviceStatistic);
                }

                TabVm tabVm;
                if (m_ServerVm.TabsByKey.TryGetValue(channelStatistic.ChannelGroupKey, out tabVm))
                {
                    tabVm.Group.StatsCacheChanged = true;
                }
            }
        }

        /// <summary>
        /// As device state can (currently) only occur for a channel, file it there
        /// </summary>
        private void FileToChannel(DeviceStateInfo deviceState)
        {
            ChannelStatistic channelStatistic;
            // Same filing as for device statistics, into the channel's DeviceStates.
            if (m_ChannelStatistics.TryGetValue(deviceState.ChannelKey, out channelStatistic))
            {
                if (!channelStatistic.DeviceStates.ContainsKey(deviceState.DeviceKey))
                {
                    channelStatistic.DeviceStates.Add(deviceState.DeviceKey, deviceState);
                }

                TabVm tabVm;
                if (m_ServerVm.TabsByKey.TryGetValue(channelStatistic.ChannelGroupKey, out tabVm))
                {
                    tabVm.Group.StatsCacheChanged = true;
                }
            }
        }

        /// <summary>
        /// Retrieve the channel statistics of a given group
        /// </summary>
        public List<ChannelStatistic> GetGroupStatistics(Guid groupKey)
        {
            List<ChannelStatistic> channelStats;
            // An unknown group gets a fresh empty list that is not stored, so adding to it leaves
            // the cache unchanged; a known group returns the cached list itself.
            if (!m_GroupStatistics.TryGetValue(groupKey, out channelStats))
            {
                return new List<ChannelStatistic>();
            }

            return channelStats;
        }

        /// <summary>
        /// Retrieve the channel statistics of a given tab
        /// </summary>
        public List<ChannelStatistic> GetTabStatistics(Guid tabKey)
        {
            List<ChannelStatistic> channelStats;
            // Same lookup as GetGroupStatistics, keyed by tab.
            if (!m_TabStatistics.TryGetValue(tabKey, out channelStats))
            {
                return new List<ChannelStatistic>();
            }

            return channelStats;
        }

        /// <summary>
        /// Retrieve all device the statistics
        /// </summary>
        public Dictionary<Guid, DeviceStatistic> DeviceStatistics
        {
            get
            {
                // Returns the live dictionary, not a copy, so callers see later merges; the same
                // holds for the three dictionaries below.
                return m_DeviceStatistics;
            }
        }

        /// <summary>
        /// Retrieve all device the states
        /// </summary>
        public Dictionary<Guid, DeviceStateInfo> DeviceStates
        {
            get
            {
                return m_DeviceState;
            }
        }

        /// <summary>
        /// Retrieve all channel the statistics
        /// </summary>
        public Dictionary<Guid, ChannelStatistic> ChannelStatistics
        {
            get
            {
                return m_ChannelStatistics;
            }
        }

        /// <summary>
        /// Retrieve all group the statistics
        /// </summary>
        public Dictionary<Guid, ChannelGroupState> GroupStatistics
        {
            get
            {
                // Holds every group state, tabs included, keyed by ChannelGroupKey.
                return m_ChannelGroupState;
            }
        }

        public long Version
        {
            get { return m_Version; }
        }

        /// <summary>
        /// Sets StateErrored whenever the requested and actual state codes differ by ordinal,
        /// case-sensitive string comparison, and clears it when they match; UpdateCache runs this
        /// for every incoming channel statistic.
        /// </summary>
        private void CheckChannelState(ChannelStatistic channelStatistic)
        {
            if (channelStatistic.RequestedStateTypeCode == channelStatistic.ActualStateTypeCode)
            {
                channelStatistic.StateErrored = false;
            }
            else
            {
                channelStatistic.StateErrored = true;
            }
        }
    }
}
