/*
 * Presents one tab of channels in the WPF client, wrapping a ChannelGroup entity and reaching its
 * server through the owning GroupVm. Channels holds the tab's ChannelVm objects, except on the
 * search tab, which borrows the main window's search results. Several cached ListCollectionView
 * objects sort and filter that same list for the tab display, device installs and dialogs. The
 * SelectedChannel setter coordinates expansion, the single selected flag, the default device and
 * the SelectedChannelChanged notification. Commands create, reorder, import, export, bulk-clone,
 * start, stop, delete, copy and paste channels and send changes through the server proxy, while
 * channel order lives in each entity's Sequence, which additions bump past duplicates and several
 * operations renumber from 0 and save.
 */
namespace Alrora.Client
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using Alrora.Core;
    using Alrora.Share;
    using Alrora.Share.Entity;
    using Ionic.Zip;
    using Microsoft.Win32;

    public class TabVm : ViewModelBase
    {
        /// <summary>
        /// Fixed channel-group keys mark the special tabs. The Is...Tab properties below compare
        /// the entity's key against them, and Guid.Empty marks the system channel tab. Only
        /// SearchTab, HiddenTab and Guid.Empty count toward IsSystemTab; DefaultTab does not.
        /// </summary>
        public static Guid DefaultTab = new Guid("049502db-880d-41f3-a16d-74f38d0aa0e9");
        public static Guid SearchTab = new Guid("045602db-880d-41f3-a16d-74f38d0aa0e7");

        public static Guid HiddenTab = new Guid("19935dba-a7af-4786-bb0c-4392a16492c9");

        /// <summary>
        /// Keeps the entity and the owning group, then relays every entity property change as this
        /// object's own change notification so bindings on the tab see it. A Name change also
        /// notifies the main window first, before the relay.
        /// </summary>
        public TabVm(ChannelGroup tabEntity, GroupVm groupVm)
        {
            m_TabEntity = tabEntity;
            m_GroupVm = groupVm;

            tabEntity.PropertyChanged += (o, e) =>
            {
                if (e.PropertyName == "Name")
                {
                    Group.Server.MainWindowVm.MainWindow.OnTabNameChanged(this);
                }
                RaisePropertyChanged(e);
            };
        }

        /// <summary>
        /// Raised at the end of the SelectedChannel setter, carrying the newly selected channel.
        /// </summary>
        public EventHandler<ChannelSelectionChangedEventArgs> SelectedChannelChanged;

        #region Member Variables

        private readonly ChannelGroup m_TabEntity;
        private readonly GroupVm m_GroupVm;

        /// <summary>
        /// Starts at positive infinity, so the first finite width assigned always passes the
        /// half-pixel threshold in TabWidth.
        /// </summary>
        private double m_TabWidth = double.PositiveInfinity;

        private bool m_IsSelected;

        private bool m_IsExpanded;

        private bool m_IsManualSizeMode;

        private int m_TabZIndex;

        private bool m_IsChecked;

        #endregion Member Variables

        #region Properties

        public ChannelGroup TabEntity
        {
            get { return m_TabEntity; }
        }

        public ServerVm Server
        {
            get { return Group.Server; }
        }

        public GroupVm Group
        {
            get { return m_GroupVm; }
        }

        public bool IsSelected
        {
            get { return m_IsSelected; }
            set
            {
                if (m_IsSelected != value)
                {
                    m_IsSelected = value;
                    RaisePropertyChanged("IsSelected");
                }
            }
        }

        public bool IsExpanded
        {
            get { return m_IsExpanded; }
            set
            {
                if (m_IsExpanded != value)
                {
                    m_IsExpanded = value;
                    RaisePropertyChanged("IsExpanded");
                }
            }
        }

        public bool IsHiddenTab { get { return TabEntity.ChannelGroupKey == HiddenTab; } }
        public bool IsSystemChannelTab { get { return TabEntity.ChannelGroupKey == Guid.Empty; } }
        public bool IsSearchTab { get { return TabEntity.ChannelGroupKey == SearchTab; } }
        /// <summary>
        /// The create, import, export, bulk, start, stop and delete commands all disable themselves
        /// on these tabs.
        /// </summary>
        public bool IsSystemTab { get { return IsHiddenTab || IsSearchTab || IsSystemChannelTab; } }

        /// <summary>
        /// A channel counts as visible when its entity is not deleted. On the search tab this
        /// checks the shared search results, since Channels returns them there.
        /// </summary>
        public bool HasVisibleChannels { get { return Channels.Any(c => !c.ChannelEntity.IsDeleted); } }

        public BitmapImage TabIcon
        {
            get
            {
                return null;
            }
        }

        public double TabWidth
        {
            get { return m_TabWidth; }
            set
            {
                // Changes of half a pixel or less are ignored, so small layout jitter raises no
                // notification. Example: 120 to 120.4 is dropped, while 120 to 121 is applied.
                // Assigning infinity while the width is already infinite gives infinity minus
                // infinity, which is NaN, so the comparison is false and nothing changes.
                if (Math.Abs(m_TabWidth - value) > 0.5)
                {
                    m_TabWidth = value;
                    RaisePropertyChanged("TabWidth");
                }
            }
        }

        /// <summary>
        /// A plain slot with no change notification, unlike TabWidth.
        /// </summary>
        public double DesiredWidth { get; set; }

        /// <summary>
        /// Starts as Auto, so the channel pane sizes to its content until a concrete height is
        /// assigned.
        /// </summary>
        GridLength m_ChannelPaneHeight = GridLength.Auto;
        public GridLength ChannelPaneHeight
        {
            get { return m_ChannelPaneHeight; }
            set
            {
                if (m_ChannelPaneHeight != value)
                {
                    m_ChannelPaneHeight = value;
                    RaisePropertyChanged("ChannelPaneHeight");
                }
            }
        }

        public bool IsManualSizeMode
        {
            get { return m_IsManualSizeMode; }
            set
            {
                if (m_IsManualSizeMode != value)
                {
                    m_IsManualSizeMode = value;
                    RaisePropertyChanged("IsManualSizeMode");
                }
            }
        }

        public int TabZIndex
        {
            get { return m_TabZIndex; }
            set
            {
                if (m_TabZIndex != value)
                {
                    m_TabZIndex = value;
                    RaisePropertyChanged("TabZIndex");
                }
            }
        }

        public bool IsChecked
        {
            get { return m_IsChecked; }
            set
            {
                if (m_IsChecked != value)
                {
                    m_IsChecked = value;
                    RaisePropertyChanged("IsChecked");
                }
            }
        }

        private SafeTracker<ChannelVm> m_Channels = null;

        /// <summary>
        /// The search tab owns no list: it hands out the main window's shared search results, or a
        /// new empty tracker on each call when no server is attached. Every other tab creates its
        /// tracker once, on first read, and keeps it.
        /// </summary>
        public SafeTracker<ChannelVm> Channels
        {
            get
            {
                if (IsSearchTab)
                {
                    if (Group.Server != null)
                        return Group.Server.MainWindowVm.SearchResults;
                    else
                        return SafeTracker<ChannelVm>.CreateSafeTracker(Dispatcher, null);
                }

                if (m_Channels == null)
                {
                    m_Channels = SafeTracker<ChannelVm>.CreateSafeTracker(Dispatcher, null);
                    // On each Add, a new channel whose Sequence equals another channel's is moved
                    // to the end. Example: sequences 0, 1, 2 plus a new channel at 1 gives the new
                    // one 3 (maximum 2, plus 1). Removes, resets and replaces are ignored here, so
                    // gaps left by removals stay until a renumber.
                    m_Channels.CollectionChanged += (o, e) =>
                    {
                        if (e.Action != System.Collections.Specialized.NotifyCollectionChangedAction.Add)
                            return;

                        foreach (ChannelVm channelVm in e.NewItems.Cast<ChannelVm>())
                        {
                            if (Channels.Any(c => c != channelVm && c.ChannelEntity.Sequence == channelVm.ChannelEntity.Sequence))
                                channelVm.ChannelEntity.Sequence = Channels.Max(c => c.ChannelEntity.Sequence) + 1;
                        }
                    };
                }
                return m_Channels;
            }
        }

        private ListCollectionView m_ChannelsView = null;
        public IEditableCollectionView ChannelsView
        {
            get
            {
                if (m_ChannelsView == null)
                {
                    // Built once over whatever Channels returns at first access. On the search tab
                    // that is the search-results instance of that moment, and the results keep
                    // their own order because no sort is added.
                    m_ChannelsView = new ListCollectionView(Channels);
                    if (!IsSearchTab)
                        m_ChannelsView.SortDescriptions.Add(new SortDescription("ChannelEntity.Sequence", ListSortDirection.Ascending));

                    // Hides a channel if either its statistic or its entity is flagged deleted.
                    // The channel stays in Channels, so code that reads the list directly still
                    // sees it.
                    m_ChannelsView.Filter = c =>
                    {
                        ChannelVm channelVm = (ChannelVm)c;
                        return !channelVm.ChannelStatistic.ChannelStatistic.IsDeleted &&
                            !channelVm.ChannelEntity.IsDeleted;
                    };
                }
                return m_ChannelsView;
            }
        }

        private List<ChannelStatistic> m_RunningChannelsProcessDialog = null;
        public List<ChannelStatistic> RunningChannelsProcessDialog
        {
            get { return m_RunningChannelsProcessDialog; }
            set
            {
                if (m_RunningChannelsProcessDialog != value)
                {
                    // Dropping the cached view makes the next read of
                    // RunningChannelsProcessDialogView build a new one over the new list. The
                    // getter call just below does that at once, so the refresh runs on the new
                    // view; when the new value is null, no view exists and the refresh is skipped.
                    m_RunningChannelsProcessDialog = value;
                    m_RunningChannelsProcessDialogView = null;
                    RaisePropertyChanged("RunningChannelsProcessDialog");
                    RaisePropertyChanged("RunningChannelsProcessDialogView");

                    if (RunningChannelsProcessDialogView != null)
                        ((ICollectionView)RunningChannelsProcessDialogView).Refresh();
                }
            }
        }

        private ListCollectionView m_RunningChannelsProcessDialogView = null;
        public IEditableCollectionView RunningChannelsProcessDialogView
        {
            get
            {
                // Returns null until a list is assigned; the view is then built once over the
                // current list.
                if (RunningChannelsProcessDialog == null)
                    return null;

                if (m_RunningChannelsProcessDialogView == null)
                {
                    m_RunningChannelsProcessDialogView = new ListCollectionView(RunningChannelsProcessDialog);
                    m_RunningChannelsProcessDialogView.SortDescriptions.Add(new SortDescription("ChannelName", ListSortDirection.Ascending));
                    // Case-insensitive substring match on ChannelName, and an empty or whitespace
                    // filter shows every entry. Example: the filter "feed" keeps "Main Feed" and
                    // "FEEDER".
                    m_RunningChannelsProcessDialogView.Filter = chnl =>
                    {
                        ChannelStatistic channelStatistic = (ChannelStatistic)chnl;
                        return String.IsNullOrWhiteSpace(RunningChannelsFilter) ||
                            channelStatistic.ChannelName.IndexOf(RunningChannelsFilter, StringComparison.InvariantCultureIgnoreCase) >= 0;
                    };
                }
                return m_RunningChannelsProcessDialogView;
            }
        }

        private string m_RunningChannelsFilter = null;
        public string RunningChannelsFilter
        {
            get { return m_RunningChannelsFilter; }
            set
            {
                if (m_RunningChannelsFilter != value)
                {
                    m_RunningChannelsFilter = value;
                    RaisePropertyChanged("RunningChannelsFilter");

                    // With no list there is no view to update. The filter text is still stored,
                    // and it applies once a list is assigned and its view is built.
                    if (RunningChannelsProcessDialog == null)
                        return;

                    // Editing and committing each item makes the view re-run its filter and sort
                    // on it, so the new text takes effect without rebuilding the view.
                    RunningChannelsProcessDialog.ForEach(c => RunningChannelsProcessDialogView.EditItem(c));
                    RunningChannelsProcessDialogView.CommitEdit();
                }
            }
        }

        private ListCollectionView m_InstallChannelsView = null;
        public IEditableCollectionView InstallChannelsView
        {
            get
            {
                if (m_InstallChannelsView == null)
                {
                    // Shares Channels with ChannelsView but is sorted and filtered on its own. It
                    // also shows deleted channels, because its filter looks only at devices.
                    m_InstallChannelsView = new ListCollectionView(Channels);
                    m_InstallChannelsView.SortDescriptions.Add(new SortDescription("ChannelEntity.Sequence", ListSortDirection.Ascending));

                    // While a device is being imported, keeps only channels that hold another
                    // device built from the same plugin, leaving out the importing device itself.
                    // With no import in progress, every channel passes.
                    m_InstallChannelsView.Filter = c =>
                    {
                        return Server.ImportingDevice != null ?
                            ((ChannelVm)c).Devices.Any(d => d.DeviceEntity.Plugin.PluginKey == Server.ImportingDevice.DeviceEntity.Plugin.PluginKey && d != Group.Server.ImportingDevice) :
                            true;
                    };
                }
                return m_InstallChannelsView;
            }
        }

        public IEnumerable<ChannelVm> ImportableChannels
        {
            // Uses the same test as the InstallChannelsView filter but without its null check, so
            // it may only be enumerated while Server.ImportingDevice is set. It is lazy and is
            // evaluated again on each enumeration.
            get { return Channels.Where(c => c.Devices.Any(d => d.DeviceEntity.Plugin.PluginKey == Server.ImportingDevice.DeviceEntity.Plugin.PluginKey && d != Group.Server.ImportingDevice)); }
        }

        ChannelVm m_SelectedChannel;

        #region SuspendSelection

        /// <summary>
        /// While this is true, the SelectedChannel setter still stores and announces the new value
        /// but stops before expanding, collapsing or marking any channel.
        /// </summary>
        bool m_IsSelectionSuspended { get; set; }
        public void SuspendSelection()
        {
            m_IsSelectionSuspended = true;
        }

        public void ResumeSelection()
        {
            m_IsSelectionSuspended = false;
        }

        #endregion SuspendSelection

        /// <summary>
        /// One-shot flag: set it before assigning SelectedChannel and the setter leaves expansion
        /// states alone. The setter clears it only when it gets past the null and suspension check.
        /// </summary>
        public bool SelectionChangedByDeviceClick { get; set; }

        public ChannelVm SelectedChannel
        {
            get { return m_SelectedChannel; }
            set
            {
                // A right-click that would change the selection is ignored entirely. A right-click
                // on the channel that is already selected falls through but skips collapsing and
                // the expansion toggle.
                bool rightClick = Mouse.RightButton == MouseButtonState.Pressed;
                bool refreshSelection = m_SelectedChannel != value;

                // If the contextual menu is coming up this is just a set for theming.
                if (rightClick && refreshSelection)
                {
                    // No change
                    return;
                }

                if (refreshSelection)
                {
                    m_SelectedChannel = value;
                    RaisePropertyChanged("SelectedChannel");
                    // CurrentDevice on the main window depends on this selection, so it is
                    // announced again whenever the selection changes.
                    Group?.Server?.MainWindowVm.RaisePropertyChanged("CurrentDevice");
                }

                if (SelectedChannel == null || this.m_IsSelectionSuspended)
                    return;

                // Snapshot of the other expanded channels, taken before any expansion changes
                // below.
                List<ChannelVm> otherSelectedChannels = Channels.Where(c => c.IsExpanded && c != SelectedChannel).ToList();

                // Collapsing the others touches bindable state, so it happens only on the
                // dispatcher thread; on any other thread the other channels stay expanded. Holding
                // left Ctrl also keeps them expanded.
                if (Dispatcher.CheckAccess())
                {
                    if (!Keyboard.IsKeyDown(Key.LeftCtrl) && !rightClick && !this.SelectionChangedByDeviceClick && refreshSelection)
                        otherSelectedChannels.ForEach(c => c.IsExpanded = false);
                }
                // A new selection always expands, and picking the same channel again toggles it.
                // Example: select A (A expands), select A again (A collapses), select B (B expands
                // and A collapses).
                if (!rightClick && !this.SelectionChangedByDeviceClick)
                    SelectedChannel.IsExpanded = refreshSelection || !SelectedChannel.IsExpanded;

                // Exactly one channel ends with IsSelected true.
                Channels.Where(c => c != SelectedChannel).ForEach(c => c.IsSelected = false);
                SelectedChannel.IsSelected = true;
                    this.SelectionChangedByDeviceClick = false;

                if (SelectedChannel.SelectedDevice == null &&
                    SelectedChannel.Devices != null &&
                    SelectedChannel.Devices.Count > 0)
                {
                    // Leaves no device selected if every device is non-processing; this picks the
                    // lowest-sequence processing device when none is selected yet.
                    SelectedChannel.SelectedDevice = SelectedChannel.Devices.OrderBy(d => d.DeviceEntity.Sequence)
                                                                            .FirstOrDefault(d => !d.DeviceEntity.IsNonProcessingDevice);
                }
                else
                {
                    // Undo/Redo breadcrumb
                    Group.Server.MainWindowVm.RecordRightBarSelection();
                }

                // Subscribers receive the new channel only after expansion, the selection flags
                // and the default device are settled.
                if (SelectedChannelChanged != null)
                    SelectedChannelChanged(this, new ChannelSelectionChangedEventArgs(SelectedChannel));

                // Undo/Redo breadcrumb
                Group.Server.MainWindowVm.RecordRightBarSelection();
            }
        }

        private ICollectionView m_OtherTabsView;
        public ICollectionView OtherTabsView
        {
            get
            {
                if (m_OtherTabsView == null)
                {
                    // Sibling tabs of the same group in Sequence order, leaving out this tab and
                    // every system tab. The view is built once over Group.Tabs.
                    m_OtherTabsView = new ListCollectionView(Group.Tabs);
                    m_OtherTabsView.SortDescriptions.Add(new SortDescription("TabEntity.Sequence", ListSortDirection.Ascending));

                    m_OtherTabsView.Filter = t =>
                    {
                        TabVm tab = (TabVm)t;
                        return tab != this && !tab.IsSystemTab;
                    };
                }
                return m_OtherTabsView;
            }
        }

        private IEditableCollectionView m_MoveToGroupsView;
        public IEditableCollectionView MoveToGroupsView
        {
            get
            {
                if (m_MoveToGroupsView == null)
                {
                    // Groups this tab can move to: same server and same repository as the tab,
                    // never the all-group or a system group. The first sort key puts all-groups
                    // first, but the filter removes them, so the order is in effect by name.
                    ListCollectionView view = new ListCollectionView(Server.Groups);
                    view.SortDescriptions.Add(new SortDescription("GroupEntity.IsAllGroup", ListSortDirection.Descending));
                    view.SortDescriptions.Add(new SortDescription("GroupEntity.Name", ListSortDirection.Ascending));

                    view.Filter = g =>
                    {
                        GroupVm groupVm = (GroupVm)g;
                        return !groupVm.GroupEntity.IsAllGroup &&
                               !groupVm.IsSystemGroup &&
                               groupVm.Server == Server &&
                               groupVm.GroupEntity.RepositoryKey == TabEntity.RepositoryKey;
                    };

                    m_MoveToGroupsView = view;
                }
                return m_MoveToGroupsView;
            }
        }




        #endregion Properties

        #region Commands

        RelayCommand m_CreateChannelCommand;
        public ICommand CreateChannelCommand
        {
            get { return m_CreateChannelCommand ?? (m_CreateChannelCommand = new RelayCommand(p => CreateChannel(), p => !IsSystemTab)); }
        }

        private void CreateChannel()
        {
            // Builds an unsaved channel in this tab and hands it to the create dialog. The channel
            // starts stopped, takes a unique name derived from "New Channel", and gets a sequence
            // one past the current maximum, or 0 for an empty tab.
            Channel channel = new Channel()
            {
                Name = GetUniqueChannelName("New Channel"),
                ChannelKey = Guid.NewGuid(),
                ActualState = ChannelState.Stopped,
                ChannelGroupKey = TabEntity.ChannelGroupKey,
                Sequence = Channels.Count == 0 ? 0 : Channels.Max(c => c.ChannelEntity.Sequence) + 1
            };

            // Add system device - documentation
            channel.Devices.Add(new Device() { Plugin = Group.Server.Plugins.FirstOrDefault(d => d.PluginClassName == "Alrora.SystemDevice.Documentation.DocumentationDevice"), DeviceKey = Guid.NewGuid(), ChannelKey = channel.ChannelKey, Sequence = -1 });
            // Add a default device
            channel.Devices.Add(new Device() { Sequence = 0, DeviceKey = Guid.NewGuid(), ChannelKey = channel.ChannelKey });
            // Add system device - queue
            channel.Devices.Add(new Device() { Plugin = Group.Server.Plugins.FirstOrDefault(d => d.PluginClassName == "Alrora.SystemDevice.QueueDevice.QueueDevice"), DeviceKey = Guid.NewGuid(), ChannelKey = channel.ChannelKey, Sequence = 1 });

            // The ChannelVm is given this tab as its owner but is not added to Channels here.
            CreateEditChannelDialog frm = new CreateEditChannelDialog(new ChannelVm(channel, this));
            frm.ShowDialog();
        }

        /// <summary>
        /// Swaps toMove with the channel whose Sequence is exactly one lower. Nothing happens if
        /// toMove is already first or if no channel holds that number; for example, a gap between 2
        /// and 5 blocks moving 5 up. Example: A=0, B=1, C=2; moving C up gives B=2, C=1.
        /// </summary>
        public void MoveUp(ChannelVm toMove)
        {
            ChannelVm first = Channels.OrderBy(c => c.ChannelEntity.Sequence).FirstOrDefault();
            if (first == null)
                return;

            if (toMove.ChannelEntity.Sequence <= first.ChannelEntity.Sequence)
                return;

            ChannelVm other = Channels.FirstOrDefault(c => c.ChannelEntity.Sequence == toMove.ChannelEntity.Sequence - 1);
            if (other == null)
                return;

            other.ChannelEntity.Sequence = toMove.ChannelEntity.Sequence;
            toMove.ChannelEntity.Sequence--;

            // The renumbering inside runs synchronously before the method's first await, so the
            // sequences are contiguous before the view is told to re-sort. The save to the server
            // then finishes in the background.
            ResequenceChannelsAsync();

            // Passing both swapped items through edit and commit makes ChannelsView re-sort them
            // into their new positions.
            ChannelsView.EditItem(other);
            ChannelsView.EditItem(toMove);
            ChannelsView.CommitEdit();
        }

        /// <summary>
        /// Mirror of MoveUp that swaps with the channel numbered exactly one higher. Example: A=0,
        /// B=1, C=2; moving A down gives A=1, B=0.
        /// </summary>
        public void MoveDown(ChannelVm toMove)
        {
            ChannelVm last = Channels.OrderBy(c => c.ChannelEntity.Sequence).LastOrDefault();
            if (last == null)
                return;

            if (toMove.ChannelEntity.Sequence >= last.ChannelEntity.Sequence)
                return;

            ChannelVm other = Channels.FirstOrDefault(c => c.ChannelEntity.Sequence == toMove.ChannelEntity.Sequence + 1);
            if (other == null)
                return;

            other.ChannelEntity.Sequence = toMove.ChannelEntity.Sequence;
            toMove.ChannelEntity.Sequence++;

            ResequenceChannelsAsync();

            ChannelsView.EditItem(other);
            ChannelsView.EditItem(toMove);
            ChannelsView.CommitEdit();
        }

        /// <summary>
        /// Renumbers all channels 0, 1, 2 and so on in current Sequence order, with ties keeping
        /// list order because OrderBy is stable. It then sends the whole key-to-sequence map.
        /// Example: 0, 2, 2, 7 becomes 0, 1, 2, 3.
        /// </summary>
        private async void ResequenceChannelsAsync()
        {
            int counter = 0;
            Channels.OrderBy(c => c.ChannelEntity.Sequence).ForEach(c => c.ChannelEntity.Sequence = counter++);
            await SaveChannelSequencesAsync();
        }

        private async Task SaveChannelSequencesAsync()
        {
            // Sends every channel in Channels, not only the ones that moved. ToDictionary throws
            // if two entries share a ChannelKey.
            await Group.Server.Proxy.SetChannelSequencesAsync(Channels.ToDictionary(channel => channel.ChannelKey, channel => channel.ChannelEntity.Sequence));
        }

        RelayCommand m_ImportChannelCommand;
        public ICommand ImportChannelCommand
        {
            get { return m_ImportChannelCommand ?? (m_ImportChannelCommand = new RelayCommand(InstallChannelsFromFile, p => !IsSystemTab)); }
        }

        /// <summary>
        /// @param p - parameter as passed by button, "1" indicates the tab is at the bottom of the screen, other values
        /// indicate the tab is at the top of the screen
        /// </summary>
        public void InstallChannelsFromFile(object p)
        {
            // Only one .eldetor file can be picked, and it must exist. Cancelling the file dialog
            // ends the command.
            OpenFileDialog openFile = new OpenFileDialog
            {
                Filter = "Channel Files (*.eldetor)|*.eldetor;",
                Title = "Select Channel File",
                CheckFileExists = true,
                Multiselect = false
            };
            if (openFile.ShowDialog() != true)
                return;

            // In order to size the import dialog properly we need to know if the originating tab header is top or bottom
            ImportDialog frm = new ImportDialog(openFile.FileName, Group.Server, (p as string == "1" ? ImportTargetTypes.Tab : ImportTargetTypes.Group), false)
            {
                Owner = Application.Current.MainWindow,
                MaxHeight = Application.Current.MainWindow.ActualHeight,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };

            // The import dialog parses the file when it is constructed, and it is shown only if
            // that parse succeeded. A p that is not the string "1", including null or a non-string
            // value, selects the Group target.
            if (frm.ParseSuccess)
                frm.ShowDialog();
        }

        RelayCommand m_ExportTabChannelsCommand;
        public ICommand ExportTabChannelsCommand
        {
            get
            {
                // Enabled only on a non-system tab while connected, and only when the tab has at
                // least one channel that is neither a system entity nor a summary channel. The
                // dialog still receives the full list.
                return m_ExportTabChannelsCommand ?? (m_ExportTabChannelsCommand = new RelayCommand(p => ExportTabChannels(),
                                                                                                    p => !IsSystemTab &&
                                                                                                         Server.ConnectionManager.ConnectionState == ConnectionState.Connected &&
                                                                                                         Channels.Any(c => !c.ChannelEntity.IsSystemEntity &&
                                                                                                                           !c.ChannelEntity.IsSummaryChannel)));
            }
        }

        private void ExportTabChannels()
        {
            Window exportFrm = new ExportChannelsDialog(Channels.ToList())
            {
                Owner = Application.Current.MainWindow
            };
            exportFrm.ShowDialog();
        }

        RelayCommand m_BulkImportChannelCommand;
        public ICommand BulkImportChannelCommand
        {
            get { return m_BulkImportChannelCommand ?? (m_BulkImportChannelCommand = new RelayCommand(p => BulkInstallChannelsForTest(), p => !IsSystemTab)); }
        }

        /// <summary>
        /// Creates NumGroups copies of every channel in the chosen file, all in this tab, on a
        /// worker thread with a cancellable progress bar. Each copy gets new channel and device
        /// keys, a name suffixed with its copy number, and the next sequence numbers.
        /// </summary>
        private void BulkInstallChannelsForTest()
        {
            AddDummyGroupsDialog frm = new AddDummyGroupsDialog(true, Group.Server, this.Group.GroupEntity.Repository, Group.GroupEntity.ApplicationServer)
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };

            // Cancelling the settings dialog ends the command before any progress bar is added.
            if (frm.ShowDialog() != true)
                return;

            SimpleProgressBar pb = (SimpleProgressBar)Group.Server.MainWindowVm.ProgressBars.AddWithReturn(new SimpleProgressBar()
            {
                CanCancel = true
            });
            Task.Run(() =>
            {
                try
                {
                    StringBuilder sb = new StringBuilder();
                    // Parse problems come back as text in sb rather than as an exception. Any text
                    // is turned into an exception, so the catch below reports it and nothing is
                    // created.
                    List<Channel> sourceChannels = ImportExport.ParseZipFile(ref sb, frm.ChannelFile, String.Empty, Group.Server.Plugins.ToList()).ToList();
                    if (sb != null && sb.Length > 0)
                        throw new Exception(sb.ToString());

                    // Interlocked.Increment returns the incremented value, so the first clone gets
                    // this value plus one. Example: a highest sequence of 4 gives 5 here, then 6
                    // for the first clone and 7 for the next.
                    int nextChannelSequence = Channels.Any() ? Channels.Max(c => c.ChannelEntity.Sequence) + 1 : 0;

                    for (int i = 0; i < frm.NumGroups; i++)
                    {
                        // Checked once per copy, so a cancel takes effect between copies and never
                        // in the middle of one. Returning still runs the finally that removes the
                        // progress bar, and no finished message is shown.
                        if (Group.Server.MainWindowVm.IsAppClosing || pb.CancellationTokenSource.IsCancellationRequested)
                        {
                            // Abort, the form is closing or the user clicked cancel on the progress bar.
                            return;
                        }
                        // iter is a new variable on each pass, so the queued lambda sees that
                        // pass's index. Progress is set at the start of each pass, so with 4
                        // copies it shows 0, 0.25, 0.5 and 0.75.
                        double iter = i;
                        DispatchAsync(() => pb.Progress = iter / frm.NumGroups);

                        // Make one clone of the members and devices, this will make it so the resulting channels can have "like" settings
                        // where "like" IDs like LocalObjectID are "translated" where they can resolve to the new channels cloned

                        Dictionary<Guid, Guid> newKeyDict = new Dictionary<Guid, Guid>();
                        List<ChannelVm> newChannels = new List<ChannelVm>();
                        foreach (Channel chlNewChannel in sourceChannels)
                        {
                            Channel chlClone = chlNewChannel.Clone<Channel>();
                            Guid newChannelKey = Guid.NewGuid();
                            // newKeyDict maps each source channel and device key to its new key,
                            // for this copy only. A source file that repeats a key makes Add
                            // throw, which ends the run through the catch.
                            newKeyDict.Add(chlNewChannel.ChannelKey, newChannelKey);
                            chlClone.ChannelKey = newChannelKey;
                            chlClone.ChannelGroupKey = this.TabEntity.ChannelGroupKey;
                            // Example: a source channel "Feed" becomes "Feed.1" in the first copy
                            // and "Feed.2" in the second.
                            chlClone.Name = chlClone.Name + "." + (i + 1);
                            chlClone.Sequence = Interlocked.Increment(ref nextChannelSequence);

                            foreach (Share.Entity.Device devToPrep in chlClone.Devices)
                            {
                                Guid newDeviceKey = Guid.NewGuid();
                                newKeyDict.Add(devToPrep.DeviceKey, newDeviceKey);
                                devToPrep.DeviceKey = newDeviceKey;
                                devToPrep.ChannelKey = newChannelKey;
                            }

                            ChannelVm newChannel = new ChannelVm(chlClone, this);

                            newChannels.Add(newChannel);

                            // This specifically skips the lock update, do it after we've "afterimported"
                            // for each device
                            newChannel.SaveChannelAsync(true);

                            // When nothing is selected, the first channel added becomes the
                            // selection. Because the setter then runs on this worker thread, its
                            // dispatcher-only collapse step is skipped.
                            Channels.Add(newChannel);
                            if (SelectedChannel == null)
                                SelectedChannel = newChannel;
                        }
                        // Second pass, run after every channel of this copy exists: AfterImport
                        // lets each device rewrite its references through newKeyDict. Only when a
                        // device reports a change is the channel saved again before the lock
                        // request; otherwise the lock is requested straight away.
                        foreach (ChannelVm channel in newChannels)
                        {
                            bool dirty = false;
                            foreach (DeviceVm device in channel.Devices)
                            {
                                if (device.AfterImport(newKeyDict))
                                    dirty = true;
                            }
                            // This weird logic is to preserve the old behavior in the case there
                            // was NOT a device that needed changing.

                            if (dirty)
                            {
                                channel.SaveChannelAsync(true).ContinueWith(r => this.Group.Server.Proxy.UpdateChannelLockAsync(new ChannelLockRequest(LockState.Lock, channel.ChannelKey, this.Group.Server.UserKey)));
                            } 
                            else
                            {
                                Group.Server.Proxy.UpdateChannelLockAsync(new ChannelLockRequest(LockState.Lock, channel.ChannelKey, this.Group.Server.UserKey));
                            }
                        }
                    }
                    // Reached only when every copy was made without a cancel or an error.
                    Dispatch(() => MessageBox.Show("Finished adding channels"));
                }
                catch (Exception ex)
                {
                    // An error stops the run, and the copies already added stay in the tab.
                    DisplayErrorDialog(ex);
                }
                finally
                {
                    // Runs on every exit path, including cancel.
                    DispatchAsync(() => Group.Server.MainWindowVm.ProgressBars.Remove(pb));
                }
            });
        }


        RelayCommand m_StartAllCommand;
        public ICommand StartAllCommand
        {
            get { return m_StartAllCommand ?? (m_StartAllCommand = new RelayCommand(p => StartAllChannels(), p => !IsSystemTab && HasVisibleChannels)); }
        }

        /// <summary>
        /// Targets ordinary, enabled channels whose actual or requested state is stopped, and sends
        /// nothing when there are none. The requested state is set before the call and the actual
        /// state only after the call returns. Because the method is async void and nothing awaits
        /// it, it catches every error itself and shows it in a dialog.
        /// </summary>
        private async void StartAllChannels()
        {
            try
            {
                List<ChannelVm> channels = Channels.Where(c => !c.ChannelEntity.IsSystemEntity &&
                                                               !c.ChannelEntity.IsDisabled &&
                                                               (c.ChannelStatistic.ChannelStatistic.ActualStateTypeCode == ChannelStateStrings.Stopped ||
                                                                c.ChannelStatistic.ChannelStatistic.RequestedStateTypeCode == ChannelStateStrings.Stopped))
                                                   .ToList();
                if (!channels.Any())
                    return;

                // Indicate the requested state so it appears in the UI immediately
                channels.ForEach(c => c.ChannelStatistic.ChannelStatistic.RequestedStateTypeCode = ChannelStateStrings.Running);

                await Group.Server.Proxy.StartStopChannelsAsync(new ChannelStartStopRequest(ChannelState.Running, channels.Select(c => c.ChannelKey).ToList()));

                // Indicate the actual state so it appears in the UI immediately
                channels.ForEach(c => c.ChannelStatistic.ChannelStatistic.ActualStateTypeCode = ChannelStateStrings.Running);
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
        }

        RelayCommand m_StopAllCommand;
        public ICommand StopAllCommand
        {
            get { return m_StopAllCommand ?? (m_StopAllCommand = new RelayCommand(p => StopAllChannels(), p => !IsSystemTab && HasVisibleChannels)); }
        }

        /// <summary>
        /// Mirror of StartAllChannels, with running and stopped swapped.
        /// </summary>
        private async void StopAllChannels()
        {
            try
            {
                List<ChannelVm> channels = Channels.Where(c => !c.ChannelEntity.IsSystemEntity &&
                                                               !c.ChannelEntity.IsDisabled &&
                                                               (c.ChannelStatistic.ChannelStatistic.ActualStateTypeCode == ChannelStateStrings.Running ||
                                                                c.ChannelStatistic.ChannelStatistic.RequestedStateTypeCode == ChannelStateStrings.Running))
                                                   .ToList();
                if (!channels.Any())
                    return;

                // Indicate the requested state so it appears in the UI immediately
                channels.ForEach(c => c.ChannelStatistic.ChannelStatistic.RequestedStateTypeCode = ChannelStateStrings.Stopped);

                await Group.Server.Proxy.StartStopChannelsAsync(new ChannelStartStopRequest(ChannelState.Stopped, channels.Select(c => c.ChannelKey).ToList()));

                // Indicate the actual state so it appears in the UI immediately
                channels.ForEach(c => c.ChannelStatistic.ChannelStatistic.ActualStateTypeCode = ChannelStateStrings.Stopped);
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
        }

        /// <summary>
        /// Tries the name itself, then the name with 1 to 49 appended. Each try is compared
        /// case-insensitively against every tab in every group of the server, this tab included.
        /// Example: "Main" taken and "Main1" free gives "Main1"; if all 50 are taken, the input
        /// comes back unchanged.
        /// </summary>
        public string GetUniqueTabName(string tabName)
        {
            for (int i = 0; i < 50; i++)
            {
                string newName = i == 0 ? tabName : tabName + i;
                if (!Server.Groups.Any(g => g.Tabs.Any(t => String.Compare(t.TabEntity.Name, newName, StringComparison.OrdinalIgnoreCase) == 0)))
                {
                    tabName = newName;
                    break;
                }
            }
            return tabName;
        }

        /// <summary>
        /// A trailing underscore and number is split off as the base name and the starting suffix.
        /// Each candidate is compared case-insensitively with every channel's Name and
        /// TempChannelName in this tab. Example: "New Channel" already taken leads to "New
        /// Channel_1", then "New Channel_2", and the first free one is returned.
        /// </summary>
        public string GetUniqueChannelName(string name)
        {
            int firstSuffix = 1;
            string newName = name;
            int nameStart = name.LastIndexOf('_');
            // An underscore at index 0 is not treated as a separator. If the text after the last
            // underscore is not a number, TryParse leaves firstSuffix at 0 and the whole name
            // stays the base, so "My_Feed" goes on to "My_Feed_0", then "My_Feed_1".
            if (nameStart > 0 && nameStart < name.Length)
            {
                if (Int32.TryParse(name.Substring(nameStart + 1), out firstSuffix))
                    newName = name.Substring(0, nameStart);
            }

            // After 50 candidates, the base name without a suffix is returned with no further
            // check.
            for (int i = firstSuffix; i < firstSuffix + 50; i++)
            {
                if (Channels.All(c => String.Compare(name, c.ChannelEntity.Name, StringComparison.InvariantCultureIgnoreCase) != 0 &&
                                      String.Compare(name, c.ChannelEntity.TempChannelName, StringComparison.InvariantCultureIgnoreCase) != 0))
                {
                    // All Channel names are unique
                    return name;
                }

                name = String.Format("{0}_{1}", newName, i);
            }

            // Couldn't find a unique name within 50 tries
            return newName;
        }

        /// <summary>
        /// Does the same 0-based renumbering as ResequenceChannelsAsync, but the server write is
        /// optional and awaited, so callers can order work after it. Pass false to renumber only in
        /// memory.
        /// </summary>
        public async Task SequenceChannelsAsync(bool commitToDb)
        {
            int nextSequence = -1;
            Dictionary<Guid, int> channelSequence = new Dictionary<Guid, int>();
            foreach (ChannelVm channel in Channels.OrderBy(c => c.ChannelEntity.Sequence))
            {
                channel.ChannelEntity.Sequence = ++nextSequence;
                channelSequence.Add(channel.ChannelKey, nextSequence);
            }

            if (commitToDb)
                await Group.Server.Proxy.SetChannelSequencesAsync(channelSequence);
        }

        RelayCommand m_DeleteChannelsCommand;
        public ICommand DeleteChannelsCommand
        {
            // Enabled on a connected, non-system tab that has at least one channel which is
            // neither a system entity nor a summary channel.
            get { return m_DeleteChannelsCommand ?? (m_DeleteChannelsCommand = new RelayCommand(p => DeleteChannelsAsync(), 
                                                                                                p => Channels.Any(c => !c.ChannelEntity.IsSystemEntity && !c.ChannelEntity.IsSummaryChannel) && 
                                                                                                     !IsSystemTab && 
                                                                                                     Group.Server.ConnectionManager.ConnectionState == ConnectionState.Connected)); }
        }

        /// <summary>
        /// Acts on the whole tab: after confirmation, every channel not already deleted is purged.
        /// It refuses, listing the names, if any channel in the tab, deleted ones included, reports
        /// an actual state other than the stopped string.
        /// </summary>
        private async void DeleteChannelsAsync()
        {
            List<ChannelVm> channels = Channels.Where(c => !c.ChannelEntity.IsDeleted).ToList();

            string unstoppedChannels = (Channels.Where(c => c.ChannelStatistic.ChannelStatistic.ActualStateTypeCode != ChannelState.Stopped.ToString())).Select(c => c.ChannelName).Stringify("\n");

            if (!String.IsNullOrWhiteSpace(unstoppedChannels))
            {
                MessageDialog.ShowFormat("Stop Channels", true, MessageDialogStyle.Ok, "The following channels must be stopped before deleting:\n\n{0}", unstoppedChannels);
                return;
            }

            string channelsToDelete = Channels.Select(c => c.ChannelName).Stringify("\n");
            if (new YesDialog() { MessageText = String.Format("Permanently delete the following channels?\n\n{0}", channelsToDelete) }.ShowDialog() != true)
                return;

            // Once the purge finishes, the first remaining channel that is neither deleted nor a
            // summary channel is selected. When none is left this is null, and the setter only
            // clears the selection.
            await Group.Server.PurgeChannelsAsync(channels);
            // User has chosen to purge the channels from the system, rather than merely delete

            SelectedChannel = Channels.FirstOrDefault(c => !c.ChannelEntity.IsDeleted && !c.ChannelEntity.IsSummaryChannel);
        }

        RelayCommand m_CopyTabChannelsCommand;
        public ICommand CopyTabChannelsCommand
        {
            // Always enabled, on system tabs too.
            get { return m_CopyTabChannelsCommand ?? (m_CopyTabChannelsCommand = new RelayCommand(p => CopyTabChannels(), p => true)); }
        }

        /// <summary>
        /// Writes this tab's non-deleted channels, in Sequence order, into one .eldetor zip in the
        /// temp folder. The path then goes on the clipboard as a file drop, the form
        /// PasteChannelsCommand accepts.
        /// </summary>
        private async void CopyTabChannels()
        {
            FrameworkElement pb = Group.Server.MainWindowVm.ProgressBars.AddWithReturn(MainWindowVm.CreateIndeterminateProgressBar());
            try {
                List<ChannelVm> channels = Channels.OrderBy(c => c.ChannelEntity.Sequence).Where(c => !c.ChannelEntity.IsDeleted).ToList();
                string fileName = "Alrora";
                // The archive is named after the single channel, or the tab for several, or
                // "Alrora" for none.
                if (channels.Count == 1)
                    fileName = channels.First().ChannelName;
                else if (channels.Count>1)
                    fileName = channels.First().Tab.TabEntity.Name;

                fileName = FileUtility.CleanFileName(fileName);

                // Name pattern: the cleaned base name, "_v14-", the current date as
                // year-month-day, then ".eldetor".
                string tmp = Path.Combine(Path.GetTempPath(), String.Format("{0}_v14-{1}.eldetor", fileName, DateTime.Now.Date.ToString("yyyy-MM-dd")));

                using (ZipFile zf = new ZipFile())
                {
                    int counter = 0;
                    foreach (ChannelVm channel in channels)
                    {
                        // The tab and group names are written into each channel entity before
                        // export so the archive carries them, and the live entities keep these
                        // values afterwards.
                        channel.ChannelEntity.TabName = TabEntity.Name;
                        channel.ChannelEntity.GroupName = Group.GroupEntity.Name;
                        
                        // This only occurs for local export
                        string serverName = Server.ServerEntity.Name;

                        Channel channelEntity = channel.ChannelEntity;
                        ZipFile zipFile = zf;
                        IChannelServiceClient proxy = Server.Proxy;
                        // Channels are exported one at a time, awaited in order, each with a
                        // running index from 0.
                        await ImportExport.ExportChannelToFile(serverName, channelEntity, zipFile, proxy, counter++);
                    }

                    zf.Save(tmp);
                }

                // The drop list holds only this archive.
                DispatchAsync(() => Clipboard.SetFileDropList(new System.Collections.Specialized.StringCollection() { tmp }));
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
            finally
            {
                // Removed on success and on failure alike.
                DispatchAsync(() => Group.Server.MainWindowVm.ProgressBars.Remove(pb));
            }
        }

        RelayCommand m_PasteChannelsCommand;
        public ICommand PasteChannelsCommand
        {
            // Enabled whenever the clipboard holds any file list; whether it contains a channel
            // file is checked only when the command runs.
            get { return m_PasteChannelsCommand ?? (m_PasteChannelsCommand = new RelayCommand(p => PasteChannelsFromClipboard(), p => Clipboard.ContainsFileDropList())); }
        }

        private void PasteChannelsFromClipboard()
        {
            try
            {
                // Only the first .eldetor file on the clipboard is used; other files are ignored.
                string file = Clipboard.GetFileDropList().Cast<string>().FirstOrDefault(f => f.EndsWith(".eldetor", StringComparison.InvariantCultureIgnoreCase));
                if (file == null)
                    throw new Exception("No Alrora channels found on the clipboard.");

                // Imports into a tab target, with the dialog centred on the main window.
                new ImportDialog(file, Group.Server, ImportTargetTypes.Tab, false) { Owner = Group.Server.MainWindowVm.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner }.ShowDialog();
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
        }

        /// <summary>
        /// Imports without showing a dialog: the ImportDialog is built only to parse the file and
        /// supply its view model, which imports into this tab with minimised progress. A failed
        /// parse returns silently. A null or missing file or an import error is shown in an error
        /// dialog instead of reaching the caller, and the window is closed in every case.
        /// </summary>
        public async Task PasteChannelsFromFile(string file)
        {
            ImportDialog importFrm = null;

            try
            {
                if (file == null || !File.Exists(file))
                    throw new Exception("File empty or not found");

                importFrm = new ImportDialog(file, Group.Server, ImportTargetTypes.Tab, false);

                ImportDialogVm vm = (ImportDialogVm)importFrm.DataContext;
                if (!vm.ParseSuccess)
                    return;

                await vm.ImportChannels(this, minimizeProgress: true);
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
            finally
            {
                if (importFrm != null)
                    importFrm.Close();
            }
        }

        ChannelListbox m_TabContent;
        public ChannelListbox TabContent
        {
            // Created once per tab and reused, so every read returns the same control instance,
            // bound to this tab.
            get
            {
                if (m_TabContent == null)
                {
                    m_TabContent = new ChannelListbox()
                    {
                        DataContext = this
                    };
                }
                return m_TabContent;
            }
        }

        #endregion Commands

        /// <summary>
        /// The tab name serves as display text wherever the tab is shown through ToString.
        /// </summary>
        public override string ToString()
        {
            return TabEntity.Name;
        }
    }
}
