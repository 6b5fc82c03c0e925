/*
 * Backs a change-history screen that lists stored configuration versions of one channel, of a
 * whole group or of deleted channels. It pages through them and shows a diff between the selected
 * version and the one before it. Choosing a group selects its all-channels entry, and choosing a
 * channel runs QueryChangeTrackers. That query ends by setting SelectedChangeTracking, whose
 * setter loads the snapshot, finds the previous version and sets CompareToChangeTracking, whose
 * setter diffs the pair and selects the first change. Snapshots are downloaded on demand and
 * cached on each ChangeTrackingContainer, and IsLoading and SkipQuery make QueryChangeTrackers
 * return while a load runs or during construction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Entity;

namespace Alrora.Client
{
    /// <summary>
    /// Holds the selection chain group, channel, version and compare version, where each setter
    /// triggers the next step, so setting one of these properties can start server calls.
    /// </summary>
    public class ChangeHistoryUiVm : ViewModelBase
    {
        private readonly MainWindowVm m_MainWindowVm;
        /// <summary>
        /// Set while ChannelOnPropertyChanged mirrors a device selection, so the PropertyChanged
        /// events raised by its own assignments are ignored instead of recursing.
        /// </summary>
        private bool m_BulkChangeSelection;
        /// <summary>
        /// Cursor per page: entry n is the id passed to the server for page n. Entry 0 is null for
        /// the newest records, and later entries are the smallest ChangeTrackingId of the page
        /// before; page 0 with ids 50 down to 41 stores 41 at index 1.
        /// </summary>
        private readonly List<int?> m_PageIds = new List<int?>();
        private bool m_ShowQueryForDeletedChannelsButton = true;
        private ChangeHistoryView m_SelectedView = ChangeHistoryView.Diff;
        /// <summary>
        /// Remembers the mode of the last query so the paging commands repeat either a
        /// deleted-channels query or a group and channel query.
        /// </summary>
        private bool m_IsDeletedChannelQuery;
        private GroupVm m_SelectedGroup;
        private ChannelVm m_SelectedChannel;
        private int m_PageId;
        /// <summary>
        /// Page size sent to the server with every history request.
        /// </summary>
        private int m_QueryCount = 10;
        private ObservableCollection<ChangeTrackingContainer> m_ChangeTrackingItems;
        private ICollectionView m_ChangeTrackingItemsView;
        private ChangeTrackingContainer m_SelectedChangeTracking;
        private ChangeTrackingContainer m_CompareToChangeTracking;
        private bool m_IsLoading;
        private ChangeTrackingDetail m_SelectedChangeTrackingDetail;
        private RelayCommand m_PrevPageCommand;
        private RelayCommand m_NextPageCommand;
        private RelayCommand m_QueryCTCommand;
        private RelayCommand m_CopyConfigurationToClipboardCommand;
        private RelayCommand m_ToggleUnchangedBlockVisibilityCommand;

        /// <summary>
        /// SkipQuery is raised while the initial selection is applied so the setters do not query
        /// yet, and it is reset in finally even if a setter throws. A channel-loading continuation
        /// that runs after the reset does query.
        /// </summary>
        public ChangeHistoryUiVm(MainWindowVm mainWindowVm, GroupVm groupVm, ChannelVm channelVm)
        {
            m_MainWindowVm = mainWindowVm;

            try
            {
                SkipQuery = true;

                SelectedGroup = groupVm;
                if (channelVm == null && SelectedGroup != null)
                {
                    SelectedChannel = SelectedGroup.Channels.FirstOrDefault();
                }

                mainWindowVm.OnSelectedServerChanged += OnSelectedServerChanged;

                // The deleted-channels button is offered only when no specific channel was passed
                // in.
                ShowQueryForDeletedChannelsButton = channelVm == null;
            }
            finally
            {
                SkipQuery = false;
            }
        }

        /// <summary>
        /// When the current group is missing or belongs to another server, the new server's
        /// selected group is taken, which cascades to its all-channels entry and a new query.
        /// </summary>
        private void OnSelectedServerChanged(object sender, EventArgs e)
        {
            if (SelectedGroup == null || SelectedGroup.Server != MainWindowVm.SelectedServer)
            {
                SelectedGroup = MainWindowVm.SelectedServer.SelectedGroup;
            }
        }

        public MainWindowVm MainWindowVm
        {
            get { return m_MainWindowVm; }
        }

        public bool ShowQueryForDeletedChannelsButton
        {
            get { return m_ShowQueryForDeletedChannelsButton; }
            set
            {
                if (m_ShowQueryForDeletedChannelsButton != value)
                {
                    m_ShowQueryForDeletedChannelsButton = value;
                    RaisePropertyChanged("ShowQueryForDeletedChannelsButton");
                }
            }
        }

        public ChangeHistoryView SelectedView
        {
            get { return m_SelectedView; }
            set
            {
                if (m_SelectedView != value)
                {
                    m_SelectedView = value;
                    RaisePropertyChanged("SelectedView");
                }
            }
        }

        /// <summary>
        /// While true, QueryChangeTrackers returns at once; in this class only the constructor sets
        /// it.
        /// </summary>
        public bool SkipQuery { get; private set; }

        public GroupVm SelectedGroup
        {
            get { return m_SelectedGroup; }
            set
            {
                if (m_SelectedGroup != value)
                {
                    m_SelectedGroup = value;
                    RaisePropertyChanged("SelectedGroup");

                    if (value == null)
                        return;

                    if (!SelectedGroup.AreChannelsLoaded)
                    {
                        // Channels load asynchronously. The continuation assigns AllChannel once
                        // they arrive, and runs on the calling thread's synchronization context.
                        MainWindowVm.SelectedServer.LoadGroupChannelsAsync(SelectedGroup)
                            .ContinueWith(r => SelectedChannel = SelectedGroup.AllChannel,
                                          TaskScheduler.FromCurrentSynchronizationContext());
                    }
                    else
                    {
                        // Assigning the all-channels entry goes through the SelectedChannel setter
                        // and so starts a query.
                        SelectedChannel = SelectedGroup.AllChannel;
                    }
                }
            }
        }

        public ChannelVm SelectedChannel
        {
            get { return m_SelectedChannel; }
            set
            {
                if (m_SelectedChannel != value)
                {
                    m_SelectedChannel = value;
                    RaisePropertyChanged("SelectedChannel");

                    // A null channel clears the selection without querying.
                    if (value == null)
                        return;

                    // Any other new channel starts a fresh query from page 0.
                    QueryChangeTrackers(true, false, false);
                }
            }
        }

        public int QueryCount
        {
            get { return m_QueryCount; }
            set
            {
                if (m_QueryCount != value)
                {
                    m_QueryCount = value;
                    RaisePropertyChanged("QueryCount");
                }
            }
        }

        public int PageId
        {
            get { return m_PageId; }
            set
            {
                if (m_PageId != value)
                {
                    m_PageId = value;
                    RaisePropertyChanged("PageId");
                    RaisePropertyChanged("PageNumber");
                }
            }
        }

        /// <summary>
        /// One-based text for display, so PageId 0 shows 1.
        /// </summary>
        public string PageNumber
        {
            get { return (PageId + 1).ToString(CultureInfo.InvariantCulture); }
        }

        public ObservableCollection<ChangeTrackingContainer> ChangeTrackingItems
        {
            get { return m_ChangeTrackingItems ?? (m_ChangeTrackingItems = new ObservableCollection<ChangeTrackingContainer>()); }
        }

        /// <summary>
        /// Built once over the default view of ChangeTrackingItems and sorted by the nested
        /// ConfigurationVersion, newest first, so the live entry appended last still shows by its
        /// version.
        /// </summary>
        public ICollectionView ChangeTrackingItemsView
        {
            get
            {
                if (m_ChangeTrackingItemsView == null && ChangeTrackingItems != null)
                {
                    m_ChangeTrackingItemsView = CollectionViewSource.GetDefaultView(ChangeTrackingItems);
                    m_ChangeTrackingItemsView.SortDescriptions.Add(
                        new SortDescription("ChangeTracking.ConfigurationVersion", ListSortDirection.Descending));
                }
                return m_ChangeTrackingItemsView;
            }
        }

        public ChangeTrackingContainer SelectedChangeTracking
        {
            get { return m_SelectedChangeTracking; }
            set
            {
                if (m_SelectedChangeTracking != value)
                {
                    m_SelectedChangeTracking = value;
                    RaisePropertyChanged("SelectedChangeTracking");

                    if (SelectedChangeTracking == null)
                        return;

                    // The previous version is searched after the snapshot loads. The continuation
                    // reads the m_SelectedChangeTracking field when it runs, so it uses whatever
                    // selection is current then.
                    LoadChangeTrackingBinary(SelectedChangeTracking).ContinueWith(r =>
                        {
                            // Previous version is the highest ConfigurationVersion below the
                            // selected one for the same channel among loaded items; versions 7, 5
                            // and 3 with 5 selected give 3.
                            var previous = ChangeTrackingItems
                                .Where(c => c.ChangeTracking.ChannelKey == m_SelectedChangeTracking.ChangeTracking.ChannelKey)
                                .OrderByDescending(c => c.ChangeTracking.ConfigurationVersion)
                                .FirstOrDefault(c => c.ChangeTracking.ConfigurationVersion < m_SelectedChangeTracking.ChangeTracking.ConfigurationVersion);

                            // If the loaded page holds no older version, the server is asked for
                            // the neighbours of this record and Item1 becomes the previous one;
                            // with none, CompareToChangeTracking stays null and no diff runs.
                            if (previous == null)
                            {
                                var prevAndNext = ((IChannelService) MainWindowVm.SelectedServer.Proxy)
                                    .GetPrevAndNextChangeTrackingHistory(SelectedChangeTracking.ChangeTracking.ChangeTrackingId,
                                                                         SelectedChangeTracking.ChangeTracking.ChannelKey, true, false);
                                if (prevAndNext != null)
                                {
                                    previous = new ChangeTrackingContainer {ChangeTracking = prevAndNext.Item1};
                                }
                            }

                            CompareToChangeTracking = previous;
                        });
                }
            }
        }

        public ChangeTrackingContainer CompareToChangeTracking
        {
            get { return m_CompareToChangeTracking; }
            set
            {
                if (m_CompareToChangeTracking != value)
                {
                    m_CompareToChangeTracking = value;
                    RaisePropertyChanged("CompareToChangeTracking");

                    if (m_CompareToChangeTracking == null)
                        return;

                    // The compare and selected containers are captured now so the continuation
                    // diffs this exact pair even if the selection changes while loading.
                    var ct = m_CompareToChangeTracking;
                    var selected = SelectedChangeTracking;
                    LoadChangeTrackingBinary(ct).ContinueWith(r =>
                        {
                            if (selected == null)
                                return;

                            // Diff runs on the older channel with the selected one as argument;
                            // the change details are then read from the selected channel's
                            // devices.
                            ct.Channel.Diff(selected.Channel);

                            // Devices are visited in Sequence order and the first change of the
                            // first device that has any is selected and flagged, so the detail
                            // pane opens on the earliest changed device.
                            foreach (var device in selected.Channel.Devices.OrderBy(d => d.DeviceEntity.Sequence))
                            {
                                if (device.PropChanges != null)
                                {
                                    SelectedChangeTrackingDetail = device.PropChanges.FirstOrDefault();
                                    if (SelectedChangeTrackingDetail != null)
                                    {
                                        SelectedChangeTrackingDetail.IsSelected = true;
                                        return;
                                    }
                                }
                            }
                        });
                }
            }
        }

        public bool IsLoading
        {
            get { return m_IsLoading; }
            set
            {
                if (m_IsLoading != value)
                {
                    m_IsLoading = value;
                    RaisePropertyChanged("IsLoading");
                }
            }
        }

        public ChangeTrackingDetail SelectedChangeTrackingDetail
        {
            get { return m_SelectedChangeTrackingDetail; }
            set
            {
                if (m_SelectedChangeTrackingDetail != value)
                {
                    m_SelectedChangeTrackingDetail = value;
                    RaisePropertyChanged("SelectedChangeTrackingDetail");
                }
            }
        }

        public ICommand PrevPageCommand
        {
            get
            {
                // Enabled only past the first page and when no load runs. Stepping back to page 0
                // makes QueryChangeTrackers reset the cursor list.
                return m_PrevPageCommand ?? (m_PrevPageCommand = new RelayCommand(p =>
                    {
                        PageId--;
                        QueryChangeTrackers(false, false, m_IsDeletedChannelQuery);
                    }, p => PageId > 0 && !IsLoading));
            }
        }

        public ICommand NextPageCommand
        {
            get
            {
                // The new page's cursor is the smallest id on the current page, skipping the live
                // entry, which has no server id. An existing slot is overwritten, so going back
                // and forward again replaces it. Enabled only with at least 10 items, so Min
                // always has records to work on.
                return m_NextPageCommand ?? (m_NextPageCommand = new RelayCommand(p =>
                    {
                        PageId++;
                        int minId = ChangeTrackingItems.Where(c => !c.IsCurrentChannel).Min(c => c.ChangeTracking.ChangeTrackingId);
                        if (m_PageIds.Count <= PageId)
                            m_PageIds.Add(minId);
                        else
                            m_PageIds[PageId] = minId;

                        QueryChangeTrackers(false, true, m_IsDeletedChannelQuery);
                    }, p => ChangeTrackingItems != null && ChangeTrackingItems.Count >= 10 && !IsLoading));
            }
        }

        public ICommand QueryCTCommand
        {
            get
            {
                // A parameter whose text is deleted queries deleted channels; anything else, null
                // included, queries the selected group and channel. Both start from page 0.
                return m_QueryCTCommand ?? (m_QueryCTCommand = new RelayCommand(
                    p => QueryChangeTrackers(true, false, p != null && p.ToString() == "deleted"),
                    p => !IsLoading));
            }
        }

        /// <summary>
        /// The list is cleared before the request, so it stays empty if the call fails. The error
        /// is shown in a dialog and IsLoading is cleared in finally.
        /// </summary>
        public async Task QueryChangeTrackers(bool isNewQuery, bool isForwardPage, bool isDeletedChannelQuery)
        {
            if (IsLoading || SkipQuery)
                return;

            try
            {
                IsLoading = true;
                m_IsDeletedChannelQuery = isDeletedChannelQuery;

                // A new query, or being on page 0, resets the cursors to a single null entry.
                if (PageId == 0 || isNewQuery)
                {
                    PageId = 0;
                    m_PageIds.Clear();
                    m_PageIds.Add(null);
                }

                ChangeTrackingItems.Clear();

                IList<ChangeTracking> changeTrackings;
                // Deleted-channel mode sends no group or channel filter, only the page size and
                // cursor.
                if (m_IsDeletedChannelQuery)
                {
                    changeTrackings = await MainWindowVm.SelectedServer.Proxy.GetChangeTrackingHistoryAsync(
                        QueryCount, null, null, m_PageIds[PageId]);
                }
                else
                {
                    // The all-channels entry maps to a null channel key, so the server returns
                    // history for the whole group.
                    changeTrackings = await MainWindowVm.SelectedServer.Proxy.GetChangeTrackingHistoryAsync(
                        QueryCount,
                        SelectedGroup.GroupEntity.ChannelGroupKey,
                        SelectedChannel.ChannelEntity.IsAllChannel ? (Guid?) null : SelectedChannel.ChannelKey,
                        m_PageIds[PageId]);
                }

                ChangeTrackingItems.AddRange(changeTrackings.Select(c => new ChangeTrackingContainer {ChangeTracking = c}));

                // For a single real channel a synthetic entry for the live configuration is
                // appended, so the newest stored version can be diffed against the running one.
                if (!m_IsDeletedChannelQuery && !SelectedChannel.ChannelEntity.IsAllChannel)
                {
                    var current = ChangeTrackingItems.AddWithReturn(new ChangeTrackingContainer
                        {
                            ChangeTracking = new ChangeTracking
                                {
                                    Channel = SelectedChannel.ChannelEntity,
                                    ChannelKey = SelectedChannel.ChannelKey,
                                    User = "(current user)",
                                    ChannelName = SelectedChannel.ChannelEntity.Name,
                                    ConfigurationVersion = SelectedChannel.ChannelEntity.ConfigurationVersion,
                                    Comments = "(current version)",
                                    CreatedDateTime = DateTime.UtcNow
                                }
                        });
                    // The live ChannelVm is attached directly and IsCurrentChannel is set, so no
                    // snapshot is downloaded for this entry.
                    current.Channel = SelectedChannel;
                    current.IsCurrentChannel = true;
                }

                // Selecting the highest ConfigurationVersion starts the load and diff chain
                // through the SelectedChangeTracking setter; an empty result selects null.
                SelectedChangeTracking = ChangeTrackingItems.OrderByDescending(c => c.ChangeTracking.ConfigurationVersion).FirstOrDefault();
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Fetches and caches the snapshot only when the container has no channel yet. The handler
        /// is removed before being added, so a container loaded twice is not subscribed twice.
        /// Errors are shown in a dialog, not thrown.
        /// </summary>
        private async Task LoadChangeTrackingBinary(ChangeTrackingContainer ct)
        {
            try
            {
                var channel = ct.Channel ?? (ct.Channel = await GetChangeTrackingChannel(ct));
                if (channel == null)
                    return;

                ((NotifyBase) channel).PropertyChanged -= ChannelOnPropertyChanged;
                ((NotifyBase) channel).PropertyChanged += ChannelOnPropertyChanged;

                foreach (var device in channel.Devices)
                {
                    // Each device gets the server plugin with the same PluginKey, or null if none
                    // matches.
                    device.DeviceEntity.Plugin = MainWindowVm.SelectedServer.Plugins
                        .FirstOrDefault(d => d.PluginKey == device.DeviceEntity.PluginKey);
                }
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
        }

        /// <summary>
        /// Returns null without a server call when the container has no record, already holds
        /// snapshot bytes, or is the live entry.
        /// </summary>
        private async Task<ChannelVm> GetChangeTrackingChannel(ChangeTrackingContainer ctc)
        {
            if (ctc == null || ctc.ChangeTracking == null)
                return null;

            if (ctc.ChangeTracking.ChangeTrackingBytes != null || ctc.IsCurrentChannel)
                return null;

            var changeTracking = await MainWindowVm.SelectedServer.Proxy.GetChangeTrackingAsync(ctc.ChangeTracking.ChangeTrackingId);
            // The bytes are kept on the record so later calls see them.
            ctc.ChangeTracking.ChangeTrackingBytes = changeTracking.ChangeTrackingBytes;

            // The snapshot sits under a throwaway TabVm whose group key is a fresh Guid, so it is
            // not tied to a real tab.
            var tab = new TabVm(new ChannelGroup {ChannelGroupKey = Guid.NewGuid()}, SelectedGroup);
            return new ChannelVm(Serialization.Deserialize<Channel>(Compression.Decompress(ctc.ChangeTracking.ChangeTrackingBytes, -1)), tab)
                {
                    IsImportChannel = true,
                    IsSelected = true
                };
        }

        /// <summary>
        /// Mirrors a device selection made in either shown version onto both versions by DeviceKey;
        /// a device missing from one version leaves nothing selected there.
        /// </summary>
        private void ChannelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "SelectedDevice" || SelectedChangeTracking == null || m_BulkChangeSelection)
                return;

            try
            {
                // Assigning SelectedDevice below raises SelectedDevice again on these channels,
                // and this flag makes those nested calls return at once.
                m_BulkChangeSelection = true;

                var channel = sender as ChannelVm;
                if (channel == null || channel.SelectedDevice == null)
                    return;

                Guid deviceKey = channel.SelectedDevice.DeviceKey;

                if (SelectedChangeTracking.Channel != null)
                {
                    SelectedChangeTracking.Channel.SelectedDevice =
                        SelectedChangeTracking.Channel.Devices.FirstOrDefault(d => d.DeviceKey == deviceKey);
                }

                if (CompareToChangeTracking != null && CompareToChangeTracking.Channel != null)
                {
                    CompareToChangeTracking.Channel.SelectedDevice =
                        CompareToChangeTracking.Channel.Devices.FirstOrDefault(d => d.DeviceKey == deviceKey);
                }
            }
            finally
            {
                m_BulkChangeSelection = false;
            }
        }

        public ICommand CopyConfigurationToClipboardCommand
        {
            get
            {
                return m_CopyConfigurationToClipboardCommand ??
                       (m_CopyConfigurationToClipboardCommand = new RelayCommand(CopyConfigurationToClipboard, p => true));
            }
        }

        /// <summary>
        /// Copies the device's configuration text; parameters that are not a DeviceVm are ignored.
        /// </summary>
        private void CopyConfigurationToClipboard(object p)
        {
            var device = p as DeviceVm;
            if (device == null)
                return;

            Clipboard.SetText(device.DeviceEntity.Configuration);
        }

        public ICommand ToggleUnchangedBlockVisibilityCommand
        {
            get
            {
                return m_ToggleUnchangedBlockVisibilityCommand ??
                       (m_ToggleUnchangedBlockVisibilityCommand = new RelayCommand(ToggleUnchangedBlockVisibility, p => true));
            }
        }

        /// <summary>
        /// Flips the per-device flag that shows or hides unchanged blocks in the diff.
        /// </summary>
        private void ToggleUnchangedBlockVisibility(object p)
        {
            var device = p as DeviceVm;
            if (device == null)
                return;

            device.ShowUnchangedBlocks = !device.ShowUnchangedBlocks;
        }
    }

    /// <summary>
    /// Wraps one history record with its loaded ChannelVm, and only Channel raises change
    /// notification. IsCurrentChannel marks the synthetic live entry.
    /// </summary>
    public class ChangeTrackingContainer : NotifyBase
    {
        private ChannelVm m_Channel;

        public ChangeTracking ChangeTracking { get; set; }

        public bool IsCurrentChannel { get; set; }

        public ChannelVm Channel
        {
            get { return m_Channel; }
            set
            {
                if (m_Channel != value)
                {
                    m_Channel = value;
                    RaisePropertyChanged("Channel");
                }
            }
        }
    }
}
