/*
 * A view model for one channel. It wraps a Channel entity and keeps a tracked collection of
 * DeviceVm wrappers in step with that entity's devices, and it exposes WPF commands to save,
 * start, stop, lock, move, export and compare the channel. Entity PropertyChanged events go
 * through OnChannelEntityChanged. When they pass its filters they set IsChannelConfigurationDirty,
 * which sets IsDirty, which asks the server for a lock through CreateLockAsync. Selecting the
 * channel records a snapshot of the device settings in m_Snapshots: CancelEdit restores the newest
 * snapshot, while EndEdit and AfterChannelSave replace or discard them. A save pushes the device
 * UI configuration strings into the entities, may ask for a change note, rebuilds keywords, sends
 * the entity through Server.Proxy and copies the returned version fields back. Run state and lock
 * state are read from ChannelStatistic, which is taken from the server stats cache or else created
 * locally with both state codes set to Stopped.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Alrora.Core;
using Alrora.License;
using Alrora.Share;
using Alrora.Share.Entity;
using Alrora.Share.Logger;
using Alrora.SystemDevice.ChangeHistory;
using Alrora.SystemDevice.Documentation;
using Alrora.SystemDevice.SystemSettings;
using Ionic.Zip;

#endregion

namespace Alrora.Client
{
    using Device = Alrora.Share.Entity.Device;

    /// <summary>
    ///     Holds a channel's properties and that client channel's server channel stats
    /// </summary>
    public class ChannelVm : ViewModelBase, IClientChannel, IInternalReferenceProvider
    {
        public const string DeletedText = "{DELETED}";
        private static readonly ILogger Logger = LogManager.GetLogger("ChannelVm");
        /// <summary>
        /// One shared zero-length array is assigned to the channel's Rowversion and to each
        /// device's Rowversion after a save, so resetting them allocates nothing.
        /// </summary>
        private static readonly byte[] m_EmptyRowversion = new byte[0];

        /// <summary>
        /// Serializes the lazy filling of plugin AssemblyFiles and of m_InternalReferences in the
        /// two internal-assembly lookups, which device UIs may call from more than one thread.
        /// </summary>
        private readonly object m_InternalRefLock = new object();
        /// <summary>
        /// Used as a stack of revert points. BeginEdit and AddChannelSnapshot append,
        /// CancelEditInternal and EndEdit work on the last entry, and ResetRevertData empties the
        /// list.
        /// </summary>
        private readonly List<ChannelSnapshot> m_Snapshots = new List<ChannelSnapshot>();
        /// <summary>
        /// While true, OnChannelEntityChanged returns at once, so entity updates neither set dirty
        /// flags nor trigger locks.
        /// </summary>
        private bool m_IsDirtyTrackingSuspended;
        private RelayCommand m_SaveChannelCommand;
        private RelayCommand m_StartChannelCommand;
        private RelayCommand m_StopChannelCommand;
        private RelayCommand m_EditChannelCommand;
        private RelayCommand m_DeleteChannelCommand;
        private RelayCommand m_RevertChannelCommand;
        private object m_ClientMessageChannelLock;
        private Channel m_ChannelEntity;
        private TabVm m_Tab;
        /// <summary>
        /// Created on first access to Devices and bound to the application dispatcher. Its change
        /// events drive WireDevices and validation checks.
        /// </summary>
        private SafeTracker<DeviceVm> m_Devices;
        private CompositeCollection m_DevicesWithAll;
        /// <summary>
        /// A pseudo-device shown first in DevicesWithAll. It is not part of ChannelEntity.Devices.
        /// </summary>
        private DeviceVm m_AllDevice;
        private IEditableCollectionView m_DevicesView;
        private DeviceVm m_selectedDevice;
        private bool m_IsImportChannel;
        private bool m_IsChecked;
        private bool m_IsExpanded;
        private bool m_IsSelected;
        private DateTime m_ChannelStateChangedStamp;
        private DateTime m_LockStateChangedStamp;
        private bool m_IsSaving;
        private bool m_HasValidationErrors;
        private ChannelStatisticVm m_ChannelStatistic;
        private bool m_IsChannelConfigurationDirty;
        private bool m_IsDirty;
        private RelayCommand m_MoveChannelUpCommand;
        private RelayCommand m_MoveChannelDownCommand;
        private RelayCommand m_CopyLastErrorToClipboardCommand;
        private RelayCommand m_ShowChannelEventsDialogCommand;
        /// <summary>
        /// A cache of assembly references keyed by simple assembly name. It is filled once, under
        /// m_InternalRefLock, by GetAlroraInternalAssemblyName.
        /// </summary>
        private Dictionary<string, AssemblyName> m_InternalReferences;
        private RelayCommand m_CloneChannelCommand;
        private RelayCommand m_MoveToTabPopupCommand;
        private RelayCommand m_MoveToTabCommand;
        private RelayCommand m_JumpToChannelCommand;
        private RelayCommand m_ShowRealtimeChartCommand;
        private RelayCommand m_ShowHistoricalChartCommand;
        private RelayCommand m_ViewChannelHistoryCommand;
        private RelayCommand m_ViewChannelInSearchCommand;
        private bool m_ChangedByOtherUser;
        private RelayCommand m_CreateLockCommand;
        private RelayCommand m_ClearLockCommand;
        private RelayCommand m_ShowChannelLockDialogCommand;
        private RelayCommand m_ReloadChannelFromServerCommand;
        private RelayCommand m_ExportToNugetCommand;
        private RelayCommand m_ExportSingleChannelCommand;
        private RelayCommand m_ClearChannelErrorCommand;
        private RelayCommand m_ToggleChannelFlagCommand;
        /// <summary>
        /// The three device fields below cache devices looked up in the server's system channel.
        /// They stay null until a lookup succeeds.
        /// </summary>
        private DeviceVm m_DocumentationDevice;
        private DeviceVm m_SystemSettingsDevice;
        private DeviceVm m_ChangeHistoryDevice;
        private RelayCommand m_CopyChannelCommand;
        private bool m_HasDiffs;
        /// <summary>
        /// The import fields below compare an imported channel with a channel on the server and
        /// feed CollidesWithExistingChannel.
        /// </summary>
        private ChannelVm m_MatchingChannel;
        private bool m_ReplaceExistingChannel;
        private Guid m_TargetChannelGroupKey;
        private RelayCommand m_ShowChannelDiffCommand;
        private RelayCommand m_ToggleMessageTotalsCommand;


        /// <summary>
        ///     Holds a channel's properties and that client channel's server channel stats
        /// </summary>
        public ChannelVm(Channel channel, TabVm tab)
        {
            // Tab is assigned before ChannelEntity because the ChannelEntity setter calls
            // SyncDevices, which reads Tab.Group.Server.Plugins to fill in missing device plugins.
            Tab = tab;
            ChannelEntity = channel;
            if (channel != null)
            {
                // The ChannelEntity setter has already subscribed this handler. Removing it before
                // adding it leaves exactly one subscription, so each entity change is handled
                // once.
                ChannelEntity.PropertyChanged -= OnChannelEntityChanged;
                ChannelEntity.PropertyChanged += OnChannelEntityChanged;
            }
        }

        /// <summary>
        /// Filters entity changes in a fixed order: suspension, non-dirtying args, an empty name, a
        /// skip list of server-maintained names, ActualState and RequestedState. Whatever is left
        /// sets IsChannelConfigurationDirty. That flag cascades to IsDirty and a lock request.
        /// </summary>
        private void OnChannelEntityChanged(object sender, PropertyChangedEventArgs e)
        {
            if (m_IsDirtyTrackingSuspended) return;
            // An entity can raise EldetorPropertyChangedEventArgs with MakesChannelDirty set to false
            // for changes that only affect display. Those changes stop here, before any of the
            // name checks below.
            var eldetorArgs = e as EldetorPropertyChangedEventArgs;
            if (eldetorArgs != null && !eldetorArgs.MakesChannelDirty)
            {
                Logger.DebugFormat("Skipping dirty state set: {0}", eldetorArgs.PropertyName);
                return;
            }
            else if (string.IsNullOrWhiteSpace(e.PropertyName))
            {
                // Empty propertyname passed to a PropertyChanged event causes a global refresh
                Logger.DebugFormat("Global refresh (empty propertyname) sent.");
                return;
            }
            //Temporarily disable the following properties, as the WPF bindings are not TwoWay
            if (e.PropertyName == "Count" || e.PropertyName == "LastError" || e.PropertyName == "ConfigurationBytes" ||
                e.PropertyName == "LockUser" || e.PropertyName == "ActualStateTypeCode" || e.PropertyName == "RequestedStateTypeCode" ||
                e.PropertyName == "Sequence" || e.PropertyName == "ChannelGroupKey" || e.PropertyName == "Rowversion" ||
                e.PropertyName == "LastSaveNote" || e.PropertyName == "Keywords" || e.PropertyName == "ChannelGroup" || e.PropertyName == "ConfigurationVersion" ||
                e.PropertyName == "IsDeletePending" || e.PropertyName == "ModifiedDateTime")
            {
                Logger.DebugFormat("Skipping dirty state set (String-match): {0}", e.PropertyName);
                return;
            }
            else if (e.PropertyName == "IsDeleted" && ChannelEntity.IsDeleted)
            {
                // IsDeleted is not in the skip list, so after the devices fire their deleted
                // events this change also falls through to the final branch and marks the channel
                // configuration dirty.
                Devices.ForEach(d => d.FireDeletedEvent());
            }

            // An ActualState change is re-raised on this view model and the commands are
            // re-queried, so the Start and Stop buttons update without marking the channel dirty.
            if (e.PropertyName == ReflectionUtil.GetPropertyName((Channel d) => d.ActualState))
            {
                RaisePropertyChanged(ReflectionUtil.GetPropertyName((Channel d) => d.ActualState));
                InvalidateRequerySuggested();
            }
            else if (e.PropertyName == ReflectionUtil.GetPropertyName((Channel d) => d.RequestedState))
            {
                // pass - special case to make sure this isn't considered a dirty state set.
            }
            else
            {
                // Name is the one dirtying property with a derived value. ChannelName is raised by
                // hand because it is computed from the entity name and the statistic flags.
                if (e.PropertyName == ReflectionUtil.GetPropertyName((Channel d) => d.Name))
                {
                    // Force a manual refresh of derrived data.
                    RaisePropertyChanged(ReflectionUtil.GetPropertyName((ChannelVm d) => d.ChannelName));
                }
                Logger.DebugFormat("Dirty state set: {0}", e.PropertyName);
                // Setting this to true also sets IsDirty, and that starts CreateLockAsync.
                IsChannelConfigurationDirty = true;
            }
        }

        public void SuspendDirtyTracking()
        {
            // The guard is a single flag with no counter. If suspend and resume pairs are nested,
            // the first Resume ends the suspension.
            m_IsDirtyTrackingSuspended = true;
        }

        public void ResumeDirtyTracking()
        {
            m_IsDirtyTrackingSuspended = false;
        }

        private void OnDeviceChanged(object sender, PropertyChangedEventArgs e)
        {
            // Devices.MemberPropertyChanged routes every device property change here, but only a
            // ValidationErrors change recomputes the channel-level flag.
            if (e.PropertyName == ReflectionUtil.GetPropertyName((DeviceVm d) => d.ValidationErrors))
            {
                InspectForValidationErrors();
            }
        }

        public event EventHandler<EventArgs> OnDeviceVersionChanged;

        public void InvokeOnDeviceVersionChanged()
        {
            // Handler exceptions are logged as warnings and swallowed, so a failing subscriber
            // cannot break the caller that reports the version change.
            try
            {
                if (OnDeviceVersionChanged != null)
                {
                    OnDeviceVersionChanged(this, new EventArgs());
                }
            }
            catch (Exception ex)
            {

                Logger.WarnFormat(5810, "Failure during OnDeviceVersionChanged event: {0}",  ex.GetExceptionChain(false));
            }
        }

        /// <summary>
        ///     Used to determine if channel start/stop should be disabled for QueueDevice
        /// </summary>
        public bool StateChangeRequested { get; set; }

        public void InspectForValidationErrors()
        {
            // Runs on the dispatcher in the background. Deleted devices are excluded, so errors on
            // a removed device do not block saving. Example: two live devices, one with an error,
            // gives true.
            DispatchBackground(() =>
            {
                HasValidationErrors = Devices.Where(d => !d.DeviceEntity.IsDeleted).Any(d => d.ValidationErrors.Any());
            });
        }

        #region Commands

        public ICommand SaveChannelCommand
        {
            get
            {
                // The command is enabled in admin mode or while the channel is dirty. The Task
                // from SaveChannelAsync is not awaited, so errors surface through its own catch
                // and error dialog.
                return m_SaveChannelCommand ??
                       (m_SaveChannelCommand =
                        new RelayCommand(p => SaveChannelAsync(), p => Tab.Group.Server.MainWindowVm.IsInAdminMode || IsDirty));
            }
        }

        public ICommand StartChannelCommand
        {
            get
            {
                return m_StartChannelCommand ??
                       (m_StartChannelCommand =
                        new RelayCommand(p => StartChannelAsync(), p => CanStartChannel()));
            }
        }

        /// <summary>
        /// Decides whether Start is enabled. Cases, in order: a Lite product outside the default
        /// group gives false; a stopped channel on a connected server, or admin mode, gives true;
        /// otherwise it gives true only while a transition is pending. Example: actual "Running"
        /// and requested "Stopped" gives true.
        /// </summary>
        private bool CanStartChannel()
        {
            // Under a EldetorOne licence, channels can be started only in the server's default group.
            if (Tab.Group.Server.LicenseInfo.Product == ProductType.Lite && Tab.Group != Tab.Group.Server.DefaultGroupVm)
            {
                return false; // Can't manage groups in EldetorOne.
            }
            else if ((ChannelStatistic.ChannelStatistic.ActualStateTypeCode == ChannelState.Stopped.ToString() && Server.ConnectionManager.ConnectionState == ConnectionState.Connected) || Server.MainWindowVm.IsInAdminMode)
            {
                return true;
            }
            else
            {
                return ChannelStatistic.ChannelStatistic.ActualStateTypeCode != ChannelStatistic.ChannelStatistic.RequestedStateTypeCode;
            }
        }

        public ICommand StopChannelCommand
        {
            get
            {
                // Mirrors CanStartChannel: Stop is enabled for a running channel on a connected
                // server, in admin mode, or while the actual and requested state codes differ.
                return m_StopChannelCommand ??
                       (m_StopChannelCommand =
                        new RelayCommand(p => StopChannelAsync(), p => (ChannelStatistic.ChannelStatistic.ActualStateTypeCode == ChannelState.Running.ToString() && Server.ConnectionManager.ConnectionState == ConnectionState.Connected) || Server.MainWindowVm.IsInAdminMode || ChannelStatistic.ChannelStatistic.ActualStateTypeCode != ChannelStatistic.ChannelStatistic.RequestedStateTypeCode));
            }
        }

        public ICommand EditChannelCommand
        {
            get
            {
                // Editing needs a stopped channel and a live connection, unless admin mode
                // overrides both.
                return m_EditChannelCommand ??
                       (m_EditChannelCommand =
                        new RelayCommand(p => ShowEditChannelDialog(),
                            p => (ChannelStatistic.ChannelStatistic.ActualStateTypeCode == ChannelState.Stopped.ToString() && Server.ConnectionManager.ConnectionState == ConnectionState.Connected) || Tab.Group.Server.MainWindowVm.IsInAdminMode));
            }
        }

        public ICommand DeleteChannelCommand
        {
            get
            {
                // Unlike Edit, Delete has no admin-mode override. The channel must be stopped and
                // the server connected.
                return m_DeleteChannelCommand ??
                       (m_DeleteChannelCommand =
                        new RelayCommand(p => DeleteChannel(),
                            p => ChannelStatistic.ChannelStatistic.ActualStateTypeCode == ChannelState.Stopped.ToString() && Server.ConnectionManager.ConnectionState == ConnectionState.Connected));
            }
        }

        private void DeleteChannel()
        {
            // Build the confirmation dialog
            var dialog = new YesDialog()
            {
                MessageText = "Delete " + ChannelName + "? This channel will be permanently deleted! Type 'yes' into the textbox below to continue.",
                Title = "Delete?"
            };

            // The purge starts only when the dialog returns true. The returned Task is not
            // awaited, so DeleteChannel returns before the server finishes.
            bool? result = dialog.ShowDialog();
            if (result.HasValue && result == true)
            {
                PermanentChannelDeleteAsync();
            }
        }

        public ICommand RevertChannelCommand
        {
            get
            {
                // Passes true so the user must confirm before unsaved changes are dropped.
                return m_RevertChannelCommand ??
                       (m_RevertChannelCommand =
                        new RelayCommand(p => RevertChannel(true), p => Tab.Group.Server.MainWindowVm.IsInAdminMode || IsDirty));
            }
        }

        #endregion

        #region ChannelProperties

        public object ClientMessageChannelLock
        {
            // Created lazily on first read and handed out for callers to lock on. The same object
            // is returned after that.
            get { return m_ClientMessageChannelLock ?? (m_ClientMessageChannelLock = new object()); }
        }

        public Guid ChannelGroupKey
        {
            // Read from the tab's entity, not from ChannelEntity.ChannelGroupKey.
            // PrepareToMoveToTab keeps the two in step when the channel changes tabs.
            get { return Tab.TabEntity.ChannelGroupKey; }
        }

        public Channel ChannelEntity
        {
            get { return m_ChannelEntity; }
            set
            {
                if (value != m_ChannelEntity)
                {
                    // The current selection is captured before Devices.Clear drops the old
                    // wrappers, so SyncDevices can select the new wrapper that has the same
                    // DeviceKey.
                    DeviceVm prevSelection = SelectedDevice;
                    if (ChannelEntity != null)
                    {
                        m_ChannelEntity.PropertyChanged -= OnChannelEntityChanged;
                    }
                    m_ChannelEntity = value;
                    RaisePropertyChanged(ReflectionUtil.GetPropertyName((ChannelVm d) => d.ChannelEntity));
                    if (ChannelEntity == null)
                    {
                        // Setting the entity to null leaves the existing device wrappers in place.
                        // Only a non-null entity rebuilds them.
                        return;
                    }
                    ChannelEntity.PropertyChanged += OnChannelEntityChanged;
                    // Clearing first means every wrapper is rebuilt from the new entity rather
                    // than updated by UpdateFrom.
                    Devices.Clear();
                    SyncDevices(selectedDevice: prevSelection);

                }
            }
        }

        /// <summary>
        /// Syncs viewmodels with entities.
        /// </summary>
        public bool SyncDevices(bool removeMissingDevices = true, DeviceVm selectedDevice = null)
        {
            // Walks the entity devices in Sequence order, updates matching wrappers in place and
            // adds wrappers for new devices, then optionally removes wrappers whose key is no
            // longer present. It returns true only when wrappers were added or removed. Example:
            // entity devices A and B with wrappers A and C adds B and removes C, and returns true.
            bool modified = false;
            foreach (Device device in ChannelEntity.Devices.OrderBy(d => d.Sequence))
            {
                // Plugins are resolved from the server list by PluginKey. Import channels skip
                // this, and a key with no match leaves Plugin null.
                if (device.Plugin == null && !IsImportChannel)
                {
                    device.Plugin = Tab.Group.Server.Plugins.FirstOrDefault(dd => dd.PluginKey == device.PluginKey);
                }
                // Deleted entity devices get no new wrapper and no update, but an existing wrapper
                // for them is left alone by the removal pass below.
                if (device.IsDeleted)
                {
                    continue;
                }
                // Wrappers already flagged deleted are ignored here, so a deleted wrapper is not
                // reused and a fresh wrapper with the same key is added beside it.
                DeviceVm vm = Devices.FirstOrDefault(d => !d.IsDeleted && d.DeviceKey == device.DeviceKey);
                if (vm != null)
                {
                    vm.DeviceEntity.UpdateFrom(device);
                }
                else
                {
                    Devices.Add(new DeviceVm(device, this));
                    modified = true;
                }
            }

            if (removeMissingDevices)
            {
                foreach (DeviceVm device in Devices.ToList())
                {
                    // The check runs against all entity devices, deleted ones included, so a
                    // wrapper is removed only when its key has gone from the entity entirely.
                    Device entity = ChannelEntity.Devices.FirstOrDefault(d => d.DeviceKey == device.DeviceKey);
                    if (entity == null)
                    {
                        Devices.Remove(device);
                        modified = true;
                    }
                }
            }
            if (selectedDevice != null)
            {
                // The selection is re-resolved by key. When the previously selected device is
                // gone, SelectedDevice becomes null.
                SelectedDevice = Devices.FirstOrDefault(d => d.DeviceEntity.DeviceKey == selectedDevice.DeviceEntity.DeviceKey);
            }
            return modified;
        }

        public TabVm Tab
        {
            get { return m_Tab; }
            set
            {
                if (m_Tab != value)
                {
                    m_Tab = value;
                    RaisePropertyChanged(ReflectionUtil.GetPropertyName((ChannelVm d) => d.Tab));
                }
            }
        }

        public ServerVm Server
        {
            get
            {
                // Returns null when Tab is null. Tab.Group itself is not null-checked.
                return Tab == null ? null : Tab.Group.Server;
            }
        }

        public SafeTracker<DeviceVm> Devices
        {
            get
            {
                if (m_Devices == null)
                {
                    // Uses the application dispatcher, so the collection must be created while
                    // Application.Current exists.
                    m_Devices = new SafeTracker<DeviceVm>(System.Windows.Application.Current.Dispatcher);
                    m_Devices.MemberPropertyChanged += OnDeviceChanged;
                    // Any add, remove or reset re-links PrevDevice and NextDevice, so the
                    // neighbours stay right after collection changes.
                    m_Devices.CollectionChanged += (o, e) => WireDevices(); // register for SequencedIelement notifications
                }
                return m_Devices;
            }
        }

        public CompositeCollection DevicesWithAll
        {
            get
            {
                // Built once. The first container holds only AllDevice and the second is the live
                // Devices collection, so device additions appear without rebuilding.
                return m_DevicesWithAll ?? (m_DevicesWithAll =
                    new CompositeCollection()
                    {
                        new CollectionContainer { Collection = new[] { AllDevice } },
                        new CollectionContainer { Collection = Devices }
                    });
            }
        }

        public DeviceVm AllDevice
        {
            get
            {
                // Sequence -9 places the pseudo-device ahead of regular devices when sorted. It is
                // created once and is never added to ChannelEntity.Devices.
                return m_AllDevice ?? (m_AllDevice = new DeviceVm(new Device()
                {
                    Name = "All",
                    Sequence = -9,
                    ChannelKey = this.ChannelKey
                }, this) { IsAllDevice = true });
            }
        }

        /// <summary>
        ///     Assigns next and prev devices to assist with device ordering
        /// </summary>
        public void WireDevices()
        {
            // Deleted devices are skipped and keep any old links, while live devices are linked in
            // Sequence order. Example: sequences 0, 1 and 2 give the first a null PrevDevice and
            // the last a null NextDevice.
            List<DeviceVm> devices = Devices.Where(d => !d.DeviceEntity.IsDeleted).OrderBy(d => d.DeviceEntity.Sequence).ToList();

            for (int n = 0; n < devices.Count; n++)
            {
                devices[n].PrevDevice = (n == 0) ? null : devices[n - 1];
                devices[n].NextDevice = (n == devices.Count - 1) ? null : devices[n + 1];
            }
        }

        public IEditableCollectionView DevicesView
        {
            get
            {
                if (m_DevicesView == null)
                {
                    // This is the shared default view of Devices, so the sort and filter set here
                    // also apply to other bindings that use the default view of the same
                    // collection.
                    ICollectionView v = CollectionViewSource.GetDefaultView(Devices);
                    // The sort path is built from property names and comes out as
                    // "DeviceEntity.Sequence", so devices show in processing order.
                    v.SortDescriptions.Add(new SortDescription(Util.GetPropertyName<DeviceVm>(q=>q.DeviceEntity) + "." + Util.GetPropertyName<Device>(w=>w.Sequence), ListSortDirection.Ascending));
                    // Hides wrappers whose entity is missing or deleted. After such a state
                    // changes, RefreshDevicesView re-runs the filter.
                    v.Filter = o =>
                    {
                        var device = (DeviceVm)o;
                        return device.DeviceEntity != null && !device.DeviceEntity.IsDeleted;
                    };

                    m_DevicesView = (IEditableCollectionView)v;
                }
                return m_DevicesView;
            }
        }

        /// <summary>
        /// Gets the server queues (all non-sync queue devices).
        /// </summary>
        /// <returns>A list of queues of type DevicViewModel.</returns>
        public List<IDeviceUIParams> GetServerQueues()
        {
            // Collects non-synchronous queue devices across all server channels. It skips the All
            // channel, deleted channels and deleted devices, and orders each channel's queues by
            // Sequence.
            var queueDevices = new List<IDeviceUIParams>();
            var pluginClassName = typeof(SystemDevice.QueueDevice.QueueDevice).FullName;
            // First throws when the server has no plugin for the QueueDevice class, so this method
            // needs that plugin to be registered.
            var queuePlugin = Tab.Group.Server.Plugins.First(p => p.PluginClassName == pluginClassName);
            foreach (var ch in Server.Channels.ToList().Where(c => !c.ChannelEntity.IsAllChannel && !c.ChannelEntity.IsDeleted))
            {
                foreach (var device in ch.Devices.ToList().Where(d => d.DeviceEntity.PluginKey == queuePlugin.PluginKey && !d.IsDeleted).OrderBy(d => d.DeviceEntity.Sequence))
                {
                    // The configuration may not have been loaded if the user never opened the
                    // device, so it is loaded here before the cast reads IsSynchronous.
                    EnsureDeviceConfiguration(device);
                    var config = (IQueueDeviceConfiguration)device.DeviceEntity.DeviceConfiguration;
                    if (!config.IsSynchronous)
                    {
                        queueDevices.Add(device);
                    }
                }
            }
            return queueDevices;
        }

        /// <summary>
        /// Gets the group queues (all non-sync queue devices in this channel's group).
        /// </summary>
        /// <returns>A list of queues of type DevicViewModel.</returns>
        public List<IDeviceUIParams> GetGroupQueues()
        {
            // Same collection as GetServerQueues, but limited to channels whose tab belongs to
            // this channel's group. The group is compared by reference.
            var queueDevices = new List<IDeviceUIParams>();
            var pluginClassName = typeof(SystemDevice.QueueDevice.QueueDevice).FullName;
            var queuePlugin = Tab.Group.Server.Plugins.First(p => p.PluginClassName == pluginClassName);
            foreach (var ch in Server.Channels.ToList().Where(c => !c.ChannelEntity.IsAllChannel && !c.ChannelEntity.IsDeleted && c.Tab.Group == this.Tab.Group))
            {
                foreach (var device in ch.Devices.ToList().Where(d => d.DeviceEntity.PluginKey == queuePlugin.PluginKey && !d.IsDeleted).OrderBy(d => d.DeviceEntity.Sequence))
                {
                    EnsureDeviceConfiguration(device);
                    var config = (IQueueDeviceConfiguration)device.DeviceEntity.DeviceConfiguration;
                    if (!config.IsSynchronous)
                    {
                        queueDevices.Add(device);
                    }
                }
            }
            return queueDevices;
        }

        private void EnsureDeviceConfiguration(DeviceVm deviceVm)
        {
            // Loads without forcing, and only when the factory or the configuration object is
            // missing. A failure is logged at debug level and swallowed, so callers continue with
            // whatever state the device has.
            if (deviceVm.DeviceEntity.DeviceConfigurationFactory == null || deviceVm.DeviceEntity.DeviceConfiguration == null)
            {
                try
                {
                    deviceVm.LoadDeviceConfiguration(false);
                }
                catch (Exception e)
                {
                    Logger.Debug($"Failed to load device {deviceVm.DeviceEntity}. {e.GetExceptionChain(false)}");
                }
            }
        }


        public void RefreshDevicesView()
        {
            ((ICollectionView)DevicesView).Refresh();
        }

        public DeviceVm SelectedDevice
        {
            get { return m_selectedDevice; }
            set
            {
                if (m_selectedDevice != value)
                {
                    // Also notifies the main window's CurrentDevice. The new device's UI is loaded
                    // on the dispatcher thread, directly when already on it or else through
                    // Dispatch, and then its selected event fires.
                    m_selectedDevice = value;
                    RaisePropertyChanged(ReflectionUtil.GetPropertyName((ChannelVm d) => d.SelectedDevice));
                    Tab?.Group?.Server?.MainWindowVm.RaisePropertyChanged("CurrentDevice");
                    if (SelectedDevice != null)
                    {
                        if (Dispatcher.CheckAccess())
                        {
                            SelectedDevice.LoadDeviceUiDispatched();
                        }
                        else
                        {
                            Dispatch(() => SelectedDevice.LoadDeviceUiDispatched());
                        }
                        SelectedDevice.FireSelectedEvent();
                    }
                }
            }
        }

        /// <summary>
        ///     True if channel is from imported file, will not overwrite the channel on the server when saved
        /// </summary>
        public bool IsImportChannel
        {
            get { return m_IsImportChannel; }
            set
            {
                // Import channels skip plugin lookup in SyncDevices, are never saved or locked,
                // and build their own statistic instead of using the stats cache.
                if (m_IsImportChannel != value)
                {
                    m_IsImportChannel = value;
                    RaisePropertyChanged(ReflectionUtil.GetPropertyName((ChannelVm d) => d.IsImportChannel));
                }
            }
        }

        /// <summary>
        ///     Channel is a copy created to test or modify the config, not on server and can't be saved
        /// </summary>
        public bool IsImport
        {
            get { return IsImportChannel; }
        }

        /// <summary>
        ///     True if channel is checked in PopOutStatistics
        /// </summary>
        public bool IsChecked
        {
            get { return m_IsChecked; }
            set
            {
                if (m_IsChecked != value)
                {
                    m_IsChecked = value;
                    RaisePropertyChanged(ReflectionUtil.GetPropertyName((ChannelVm d) => d.IsChecked));
                }
            }
        }

        /// <summary>
        ///     Indicates whether this channel is expanded in the channel list.
        /// </summary>
        public bool IsExpanded
        {
            get { return m_IsExpanded; }
            set
            {
                if (m_IsExpanded != value)
                {
                    m_IsExpanded = value;
                    RaisePropertyChanged(false, ReflectionUtil.GetPropertyName((ChannelVm d) => d.IsExpanded));
                }
            }
        }

        /// <summary>
        ///     Indicates whether this channel is selected. Selecting a channel takes a snapshot for reverting.
        /// </summary>
        public bool IsSelected
        {
            get { return m_IsSelected; }
            set
            {
                if (m_IsSelected != value)
                {
                    m_IsSelected = value;
                    RaisePropertyChanged(false, ReflectionUtil.GetPropertyName((ChannelVm d) => d.IsSelected));
                    // Only the first selection while no snapshot exists records one. Later
                    // reselection keeps the existing revert point.
                    if (IsSelected && !HasSnapshot)
                    {
                        BeginEdit();
                    }
                }
            }
        }

        public DateTime ChannelStateChangedStamp
        {
            get { return m_ChannelStateChangedStamp; }
            set
            {
                if (m_ChannelStateChangedStamp != value)
                {
                    m_ChannelStateChangedStamp = value;
                    RaisePropertyChanged(ReflectionUtil.GetPropertyName((ChannelVm d) => d.ChannelStateChangedStamp));
                }
            }
        }

        public DateTime LockStateChangedStamp
        {
            get { return m_LockStateChangedStamp; }
            set
            {
                if (m_LockStateChangedStamp != value)
                {
                    m_LockStateChangedStamp = value;
                    RaisePropertyChanged(ReflectionUtil.GetPropertyName((ChannelVm d) => d.LockStateChangedStamp));
                }
            }
        }

        /// <summary>
        ///     True if channel is currently saving, temporarily disables saving
        /// </summary>
        public bool IsSaving
        {
            get { return m_IsSaving; }
            set
            {
                if (m_IsSaving != value)
                {
                    m_IsSaving = value;
                    RaisePropertyChanged(ReflectionUtil.GetPropertyName((ChannelVm d) => d.IsSaving));
                }
            }
        }

        /// <summary>
        ///     True if any device in this channel has validation errors.
        /// </summary>
        public bool HasValidationErrors
        {
            get { return m_HasValidationErrors; }
            set
            {
                if (m_HasValidationErrors != value)
                {
                    m_HasValidationErrors = value;
                    RaisePropertyChanged(ReflectionUtil.GetPropertyName((ChannelVm d) => d.HasValidationErrors));
                }
            }
        }

        /// <summary>
        ///     The channel configuration number incremented on the server,
        ///     indicating that an updated channel configuration is available
        ///     to the client.
        /// </summary>
        public int AvailableConfigurationVersion { get; set; }

        /// <summary>
        /// This bool is used for verifing that the notes where submitted in a save to server call.
        /// </summary>
        public bool ChannelNotesSubmitted { get; set; }

        public async Task StartChannelAsync()
        {
            try
            {
                try
                {
                    if (OnBeforeChannelStarted != null)
                    {
                        OnBeforeChannelStarted(this, new EventArgs());
                    }
                }
                catch (Exception) //Catch exceptions in the event handler.
                { }

                ChannelStateChangedStamp = DateTime.Now;
                StateChangeRequested = true;
                ChannelStatistic.ChannelStatistic.RequestedStateTypeCode = ChannelState.Running.ToString();
                await Server.Proxy.StartStopChannelsAsync(new ChannelStartStopRequest(ChannelState.Running, ChannelEntity.ChannelKey));
                ChannelStatistic.ChannelStatistic.ActualStateTypeCode = ChannelState.Running.ToString();

                try
                {
                    if (OnAfterChannelStarted != null)
                    {
                        OnAfterChannelStarted(this, new EventArgs());
                    }
                }
                catch (Exception) //Catch exceptions in the event handler.
                { }
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
        }

        public event EventHandler<EventArgs> OnBeforeChannelStarted;
        public event EventHandler<EventArgs> OnAfterChannelStarted;


        public async Task StopChannelAsync()
        {
            try
            {
                if (OnBeforeChannelStopped != null)
                {
                    OnBeforeChannelStopped(this, new EventArgs());
                }
            }
            catch (Exception) //Catch exceptions in the event handler.
            { }

            ChannelStateChangedStamp = DateTime.Now;
            StateChangeRequested = true;
            ChannelStatistic.ChannelStatistic.RequestedStateTypeCode = ChannelState.Stopped.ToString();
            await Server.Proxy.StartStopChannelsAsync(new ChannelStartStopRequest(ChannelState.Stopped, ChannelEntity.ChannelKey));
            ChannelStatistic.ChannelStatistic.ActualStateTypeCode = ChannelState.Stopped.ToString();

            try
            {
                if (OnAfterChannelStopped != null)
                {
                    OnAfterChannelStopped(this, new EventArgs());
                }
            }
            catch (Exception) //Catch exceptions in the event handler.
            { }
        }

        public event EventHandler<EventArgs> OnBeforeChannelStopped;
        public event EventHandler<EventArgs> OnAfterChannelStopped;

        public async Task RestartAsync()
        {
            await StopChannelAsync();
            await StartChannelAsync();
        }


        public ChannelStatisticVm ChannelStatistic
        {
            get
            {
                if (m_ChannelStatistic == null)
                {
                    var channelStatistic = new ChannelStatistic()
                    {
                        ActualStateTypeCode = ChannelState.Stopped.ToString(),
                        RequestedStateTypeCode = ChannelState.Stopped.ToString(),
                        ChannelKey = ChannelEntity.ChannelKey,
                        ChannelGroupKey = Tab == null ? Guid.Empty : Tab.Group.GroupEntity.ChannelGroupKey,
                        ChannelName = ChannelEntity.Name,
                        Sequence = ChannelEntity.Sequence
                    };
                    var statVm = new ChannelStatisticVm(Server, channelStatistic) { Tab = this.Tab };

                    if (Tab == null || Tab.Group.Server.StatsCache == null || IsImportChannel)
                    {
                        m_ChannelStatistic = statVm;
                    }
                    else
                    {
                        m_ChannelStatistic = Tab.Group.Server.StatsCache.BindableChannelStatistics.FirstOrDefault(c => c.ChannelStatistic.ChannelKey == ChannelKey) ??
                            statVm;
                    }
                }
                return m_ChannelStatistic;
            }
            set
            {
                if (!Object.Equals(m_ChannelStatistic, value))
                {
                    m_ChannelStatistic = value;
                    RaisePropertyChanged(ReflectionUtil.GetPropertyName((ChannelVm d) => d.ChannelStatistic));
                }
            }
        }

        public void ResetChannelStatistic()
        {
            m_ChannelStatistic = null;
            RaisePropertyChanged(ReflectionUtil.GetPropertyName((ChannelVm d) => d.ChannelStatistic));
        }

        /// <summary>
        ///     True if the channel or its devices were modified and has not been saved.
        /// </summary>
        public bool IsChannelConfigurationDirty
        {
            get { return m_IsChannelConfigurationDirty; }
            // Only a change to true spreads to IsDirty. Setting false leaves IsDirty as it is,
            // which is why AfterChannelSave clears both.
            set
            {
                if (m_IsChannelConfigurationDirty != value)
                {
                    m_IsChannelConfigurationDirty = value;
                    RaisePropertyChanged(ReflectionUtil.GetPropertyName((ChannelVm d) => d.IsChannelConfigurationDirty));
                    if (IsChannelConfigurationDirty)
                    {
                        IsDirty = true; //CreateLockAsync() is called when setting IsDirty to true.
                    }
                }
            }
        }

        /// <summary>
        ///     True if this channel has unsaved changes. Setting it to true locks the channel.
        /// </summary>
        public bool IsDirty
        {
            get { return m_IsDirty; }
            set
            {
                if (m_IsDirty != value)
                {
                    m_IsDirty = value;
                    RaisePropertyChanged(ReflectionUtil.GetPropertyName((ChannelVm d) => d.IsDirty));
                    // On the change to true, the user is warned in the background when another
                    // user changed the channel, and a lock request starts without being awaited.
                    // Setting false releases no lock here.
                    if (IsDirty)
                    {
                        if (ChangedByOtherUser)
                        {
                            DispatchBackground(() => MessageDialog.ShowFormat("Warning!", false, MessageDialogStyle.Ok, "Warning! {0} was changed by another user and has not been reloaded. Reload this channel before making changes.", ChannelName));
                        }
                        CreateLockAsync();
                    }
                }
            }
        }

        public void SaveChannel(bool async, bool skipChannelChangeDialog = false)
        {
            // The async branch discards the Task, so this method returns before the save finishes.
            // The sync branch blocks until SaveChannelInternal returns.
            if (async)
            {
                SaveChannelAsync(skipChannelChangeDialog);
            }
            else
            {
                SaveChannelSync(skipChannelChangeDialog);
            }
        }

        /// <summary>
        ///     Send changes from Channel to the server asynchronously
        /// </summary>
        public async Task SaveChannelAsync(bool skipChannelChangeDialog = false)
        {
            // Runs a fixed chain of guards (import, open editor, validation, foreign lock, cancel
            // by handler, change note) and then calls SaveChannelInternalAsync. Every early return
            // happens before IsSaving is set, except the declined note dialog, which resets it.
            try
            {
                if (IsImportChannel) return;
                if (Tab.Server.MainWindowVm.IsCreateEditChannelWindowOpen) return;

                // Give user warning if config has validation errors
                if (HasValidationErrors && !skipChannelChangeDialog)
                {
                    bool? result = MessageDialog.Show("Warning: Validation errors exist. Continue saving channel?",
                        "Validation Warning", false, MessageDialogStyle.YesNo, true);
                    // Only an explicit No stops here. A null dialog result lets the save continue.
                    if (result == false) return;
                }

                // Give user warning if channel is locked by another user
                if (ChannelStatistic != null && ChannelStatistic.ChannelStatistic != null && !String.IsNullOrEmpty(ChannelStatistic.ChannelStatistic.LockUser) && ChannelStatistic.ChannelStatistic.LockUser != Server.UserKey)
                {
                    // In silent mode a channel locked by someone else is skipped without a prompt.
                    if (skipChannelChangeDialog) return; //Do not disrupt other user
                    bool? result = MessageDialog.ShowFormat("Warning!", false, MessageDialogStyle.YesNo, "Warning! {0} is currently locked by {1}. Saving changes to this channel while being edited by another user can result in inconsistent data. Continue Saving?", ChannelName, LockUserFriendlyName);
                    if (result == false) return;
                }

                // fire before event
                if (OnBeforeChannelSaved != null)
                {
                    var eventArgs = new ChannelSaveEventArgs();
                    // A handler cancels by setting CancelSave. An exception from a handler goes to
                    // the catch below and is shown as a save failure.
                    OnBeforeChannelSaved(this, eventArgs);
                    if (eventArgs.CancelSave)
                    {
                        return;
                    }
                }

                IsSaving = true;
                // The UI configuration strings must reach the entities before the keywords are
                // built and before the channel is serialized for the server.
                StoreDeviceConfigurations();

                string notes = "[None]";

                if (!skipChannelChangeDialog)
                {
                    // The && binds tighter than ||, so the note dialog appears for OncePerSession
                    // only before the first note of the session, and for OncePerSave on each save.
                    // Example: a second OncePerSession save skips the dialog and sends "[None]".
                    if (Server.InstallConfiguration.AlroraManagementChangeTrackingMode == ChangeTrackingMode.OncePerSession && !ChannelNotesSubmitted ||
                        Server.InstallConfiguration.AlroraManagementChangeTrackingMode == ChangeTrackingMode.OncePerSave)
                    {
                        var dialog = new ChangeTrackingDialog(ChannelName);
                        var result = dialog.ShowDialog();
                        if (result != true)
                        {
                            IsSaving = false;
                            return;
                        }
                        ChannelNotesSubmitted = true;
                        notes = dialog.Note;

                    }
                }
                ChannelEntity.SaveNote = notes;
                // Loads each live device's configuration so its keywords can be written into the
                // device entities before the channel is sent.
                GetKeywords();

                await SaveChannelInternalAsync();
            }
            catch (Exception ex)
            {
                IsSaving = false;
                DisplayErrorDialog($"Saving failed with the following exception:\n\n{ex}");
            }
        }
        public void SaveChannelSync(bool skipChannelChangeDialog = false)
        {
            // The same guard chain as SaveChannelAsync, but the server call blocks the calling
            // thread and the failure dialog is marshalled with Dispatch.
            try
            {
                if (IsImportChannel) return;
                if (Tab.Server.MainWindowVm.IsCreateEditChannelWindowOpen) return;

                // Give user warning if config has validation errors
                if (HasValidationErrors && !skipChannelChangeDialog)
                {
                    bool? result = MessageDialog.Show("Warning: Validation errors exist. Continue saving channel?",
                        "Validation Warning", false, MessageDialogStyle.YesNo, true);
                    if (result == false) return;
                }

                // Give user warning if channel is locked by another user
                if (ChannelStatistic != null && ChannelStatistic.ChannelStatistic != null && !String.IsNullOrEmpty(ChannelStatistic.ChannelStatistic.LockUser) && ChannelStatistic.ChannelStatistic.LockUser != Server.UserKey)
                {
                    if (skipChannelChangeDialog) return; //Do not disrupt other user
                    bool? result = MessageDialog.ShowFormat("Warning!", false, MessageDialogStyle.YesNo, "Warning! {0} is currently locked by {1}. Saving changes to this channel while being edited by another user can result in inconsistent data. Continue Saving?", ChannelName, LockUserFriendlyName);
                    if (result == false) return;
                }

                // fire before event
                if (OnBeforeChannelSaved != null)
                {
                    var eventArgs = new ChannelSaveEventArgs();
                    OnBeforeChannelSaved(this, eventArgs);
                    if (eventArgs.CancelSave)
                    {
                        return;
                    }
                }

                IsSaving = true;
                StoreDeviceConfigurations();

                string notes = "[None]";

                if (!skipChannelChangeDialog)
                {
                    if (Server.InstallConfiguration.AlroraManagementChangeTrackingMode == ChangeTrackingMode.OncePerSession && !ChannelNotesSubmitted ||
                        Server.InstallConfiguration.AlroraManagementChangeTrackingMode == ChangeTrackingMode.OncePerSave)
                    {
                        var dialog = new ChangeTrackingDialog(ChannelName);
                        var result = dialog.ShowDialog();
                        if (result != true)
                        {
                            IsSaving = false;
                            return;
                        }
                        ChannelNotesSubmitted = true;
                        notes = dialog.Note;

                    }
                }
                ChannelEntity.SaveNote = notes;
                GetKeywords();

                SaveChannelInternal();
            }
            catch (Exception ex)
            {
                IsSaving = false;

                Dispatch(() => MessageDialog.Show(string.Format("Saving failed with the following exception:\n\n{0}", ex), "Save Failed", false, MessageDialogStyle.Ok));
            }
        }
        /// <summary>
        /// Stores into the entities the Configuration string from the DeviceUis.
        /// </summary>
        private void StoreDeviceConfigurations()
        {
            // Only devices with both a configuration object and a factory are written. The others
            // keep their existing Configuration string. ToList protects the loop from collection
            // changes.
            foreach (var device in Devices.Where(d => d.DeviceEntity.DeviceConfiguration != null && d.DeviceEntity.DeviceConfigurationFactory != null).ToList())
            {
                device.DeviceEntity.Configuration = device.DeviceEntity.DeviceConfigurationFactory.GetConfiguration();
            }
        }

        private async Task SaveChannelInternalAsync()
        {
            try
            {
                Channel channel = this.ChannelForSave();
                // A null result ends the save at this point.
                if (channel == null) return;

                const int maxRetries = 3;
                int retryCount = 0;
                // The counter is incremented before the comparison, so a lock that stays in
                // progress causes three 500 ms waits, about 1.5 s in total, and then the save goes
                // ahead anyway.
                while (this.IsLockOperationInProgress && (++retryCount <= maxRetries))
                {
                    // Wait for a lock to complete before saving
                    await Task.Delay(500);
                }
                // Remove place holder device before save
                channel.Devices.Remove(d => d.IsPlaceHolder);

                // The response carries the server's copy of the channel, used below to refresh
                // version and time fields.
                var saveChannelResponse = await Server.Proxy.SaveChannelAsync(new SaveChannelRequest(channel));
                Channel updatedChannel = saveChannelResponse.Channel;
                // On rejection, the reason is shown on the dispatcher and this view model is
                // removed from its tab's channel list instead of being refreshed.
                if (saveChannelResponse.SaveCanceledByServer)
                {
                    //channel was not saved (other user trying to save)
                    DispatchAsync(() =>
                    {
                        MessageDialog.ShowFormat("Save Rejected", false, MessageDialogStyle.Ok, "The channel save was rejected by the server: {0}", saveChannelResponse.SaveCanceledByServerReason);
                        Tab.Channels.Remove(this);
                    });
                    return;
                }
                // Reset internal revision marker(access to Entity.rowversion and Entity.configurationversion is intentionally not public)
                this.ChannelEntity.ConfigurationVersion = updatedChannel.ConfigurationVersion;
                // ConfigurationVersion and ModifiedDateTime are in OnChannelEntityChanged's skip
                // list, so copying them back does not mark the channel dirty again.
                this.ChannelEntity.ModifiedDateTime = updatedChannel.ModifiedDateTime;

                // Reset internal revision marker for each device.
                foreach (var device in ChannelEntity.Devices.ToList())
                {
                    // Devices are matched by DeviceKey. A local device with no counterpart in the
                    // response keeps its old version and time fields.
                    var updateDevice = updatedChannel.Devices.FirstOrDefault(d => d.DeviceKey == device.DeviceKey);
                    if (updateDevice != null)
                    {
                        device.CreatedDateTime = updateDevice.CreatedDateTime;
                        // A server ModifiedDateTime of DateTime.MinValue falls back to
                        // CreatedDateTime, so a device that has never been modified shows its
                        // creation time.
                        device.ModifiedDateTime = updateDevice.ModifiedDateTime == DateTime.MinValue ? updateDevice.CreatedDateTime : updateDevice.ModifiedDateTime;
                        device.ConfigurationVersion = updateDevice.ConfigurationVersion;
                    }
                }
                // Clears dirty, lock and snapshot state, and then raises the after-save event.
                AfterChannelSave();
            }
            catch (Exception ex)
            {
                IsSaving = false;
                DisplayErrorDialog($"Saving failed with the following exception:\n\n{ex.GetExceptionChain(false)}");
            }
        }

        /// <summary>
        /// The blocking twin of SaveChannelInternalAsync. Thread.Sleep holds the calling thread
        /// during the lock wait, and the rejection dialog is shown directly rather than dispatched.
        /// </summary>
        private void SaveChannelInternal()
        {
            try
            {
                Channel channel = this.ChannelForSave();
                if (channel == null) return;

                const int maxRetries = 3;
                int retryCount = 0;
                while (this.IsLockOperationInProgress && (++retryCount <= maxRetries))
                {
                    // Wait for a lock to complete before saving
                    Thread.Sleep(500);
                }
                // Remove place holder device before save
                channel.Devices.Remove(d => d.IsPlaceHolder);

                // A synchronous proxy call, so the caller's thread waits for the server.
                var saveChannelResponse = Server.Proxy.SaveChannel(new SaveChannelRequest(channel));
                Channel updatedChannel = saveChannelResponse.Channel;
                if (saveChannelResponse.SaveCanceledByServer)
                {
                    //channel was not saved (other user trying to save)
                    MessageDialog.ShowFormat("Save Rejected", false, MessageDialogStyle.Ok, "The channel save was rejected by the server: {0}", saveChannelResponse.SaveCanceledByServerReason);
                    Tab.Channels.Remove(this);
                    return;
                }
                // Reset internal revision marker(access to Entity.rowversion and Entity.configurationversion is intentionally not public)
                this.ChannelEntity.ConfigurationVersion = updatedChannel.ConfigurationVersion;
                this.ChannelEntity.ModifiedDateTime = updatedChannel.ModifiedDateTime;

                // Reset internal revision marker for each device.
                foreach (var device in ChannelEntity.Devices.ToList())
                {
                    var updateDevice = updatedChannel.Devices.FirstOrDefault(d => d.DeviceKey == device.DeviceKey);
                    if (updateDevice != null)
                    {
                        device.CreatedDateTime = updateDevice.CreatedDateTime;
                        device.ModifiedDateTime = updateDevice.ModifiedDateTime == DateTime.MinValue ? updateDevice.CreatedDateTime : updateDevice.ModifiedDateTime;
                        device.ConfigurationVersion = updateDevice.ConfigurationVersion;
                    }
                }
                AfterChannelSave();
            }
            catch (Exception ex)
            {
                IsSaving = false;
                DisplayErrorDialog(string.Format("Saving failed with the following exception:\n\n{0}", ex.GetExceptionChain(false)));
            }
        }


        public void AfterChannelSave()
        {
            // Old revert points refer to the pre-save configuration, so they are discarded before
            // a new one is taken below.
            this.ResetRevertData();
            if (ChannelStatistic != null && ChannelStatistic.ChannelStatistic != null)
            {
                // The lock is cleared only in the local statistic. No unlock request is sent from
                // here.
                ChannelStatistic.ChannelStatistic.LockUser = String.Empty;
                RefreshLockState();
            }
            // The assignment runs right to left: IsChannelConfigurationDirty is cleared first, and
            // then IsDirty.
            IsDirty = IsChannelConfigurationDirty = false;
            // Reset the internal revision marker for the channel
            ChannelEntity.Rowversion = m_EmptyRowversion;

            //Reset the internal revision marker for each device entity
            foreach (var deviceViewModel in Devices)
            {
                // Device dirty flags are cleared along with each device's Rowversion.
                deviceViewModel.IsDirty = false;
                deviceViewModel.DeviceEntity.Rowversion = m_EmptyRowversion;
            }

            IsDirty = false;
            ChannelEntity.Rowversion = m_EmptyRowversion;
            // Re-queries the commands so that Save and Revert become disabled now that IsDirty is
            // false.
            InvalidateRequerySuggested();
            if (IsSelected) //Fix bogged down revert data if channel is still selected
            {
                // The new snapshot holds the just-saved configuration, so a later revert returns
                // to the saved state.
                BeginEdit();
            }
            // IsSaving is cleared before the after-save event, so handlers see the save as
            // finished.
            IsSaving = false;

            if (OnAfterChannelSaved != null)
                DispatchAsync(() => OnAfterChannelSaved(this, EventArgs.Empty));
        }

        public event EventHandler<ChannelSaveEventArgs> OnBeforeChannelSaved;
        public event EventHandler<EventArgs> OnAfterChannelSaved;

        public void GetKeywords()
        {
            try
            {
                // Forces each live device's configuration to load and writes the factory keywords,
                // joined with ", ", into Device.Keywords. A single exception stops the loop for
                // the remaining devices and is logged as an error.
                foreach (DeviceVm device in Devices.Where(d => !d.IsDeleted).ToList())
                {
                    device.LoadDeviceConfiguration(false);
                    if (device.DeviceEntity.DeviceConfigurationFactory != null && device.DeviceEntity.DeviceConfigurationFactory.Keywords != null)
                    {
                        device.DeviceEntity.Keywords = device.DeviceEntity.DeviceConfigurationFactory.Keywords.Stringify(", ");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat(5442, "Failed to generate keywords for channel {0}: {1}", ChannelName, ex.GetExceptionChain(false));
            }
        }

        /// <summary>
        ///     Reverts config to last known value on server
        /// </summary>
        public void RevertChannel(bool showWarningDialog)
        {
            // Confirmation is optional. CancelEdit(false) keeps the restored snapshot in the list,
            // the unlock request is not awaited, and validation errors are re-read from the device
            // UIs.
            if (showWarningDialog)
            {
                bool? result = MessageDialog.Show("Discard unsaved settings?", "Discard?", false, MessageDialogStyle.YesNo, true);
                if (result != true) return;
            }
            CancelEdit(false);
            ClearLockAsync();
            ResetValidationErrors();
        }

        private void ResetValidationErrors()
        {
            // Only devices whose UI is built are refreshed. Their error lists are replaced with
            // the WPF Validation errors currently attached to the UI element, which must be a
            // DependencyObject.
            foreach (DeviceVm device in Devices.Where(d => !d.DeviceEntity.IsDeleted && d.DeviceEntity.DeviceUi != null).ToList())
            {
                device.ValidationErrors.Clear();
                device.ValidationErrors.AddRange(Validation.GetErrors((DependencyObject)device.DeviceEntity.DeviceUi));
            }
        }

        public void RevertChannel(Guid channelKey, String configuration)
        {
            // The target channel is searched among all channels in the main window, so it may be a
            // different view model from this one.
            ChannelVm channelToRevert = Tab.Group.Server.MainWindowVm.Channels.FirstOrDefault(c => c.ChannelKey == channelKey);
            if (channelToRevert == null)
            {
                this.DisplayErrorDialog("Channel not found");
                return;
            }
            // The snapshot is deserialized from the configuration text with IsDirty false. Because
            // it is the newest entry, the revert below restores it and then clears the lock.
            channelToRevert.AddChannelSnapshot(new ChannelSnapshot()
            {
                Channel = Serialization.Deserialize<Channel>(configuration),
                IsDirty = false,
                Stamp = DateTime.UtcNow
            });
            channelToRevert.RevertChannel(false);
            ResetValidationErrors();
        }

        /// <summary>
        ///     add a snapshot of the current channel configuration to a list that can be rolled back to
        /// </summary>
        public void AddChannelSnapshot(ChannelSnapshot channelSnapshot)
        {
            // The snapshot is appended, so it becomes the one the next CancelEdit restores.
            m_Snapshots.Add(channelSnapshot);
        }

        /// <summary>
        ///     Create a new device before the device sent as a parameter
        /// </summary>
        public void InsertNewDeviceBefore(DeviceVm device)
        {
            // Every device with a Sequence from the target's value up to 99998 moves up one, and
            // the new device takes the freed value. Example: devices at 0, 1 and 2, inserting
            // before 1, become 0, 2 and 3, with the new device at 1. A placeholder at 99999 stays
            // last.
            int sequence = device.DeviceEntity.Sequence;

            // sequence new device to position of selected device
            foreach (
                DeviceVm d in
                    Devices.Where(d => d.DeviceEntity.Sequence >= device.DeviceEntity.Sequence && d.DeviceEntity.Sequence < 99999))
            {
                d.DeviceEntity.Sequence++;
            }

            var newDevice = new Device()
            {
                DeviceKey = Guid.NewGuid(),
                Sequence = sequence,
                ChannelKey = ChannelEntity.ChannelKey
            };

            // The entity is added to the channel first and the wrapper second, so the wrapper and
            // its later rewiring see the device already in ChannelEntity.Devices.
            ChannelEntity.Devices.Add(newDevice);
            Devices.Add(new DeviceVm(newDevice, this));

            // register for SequencedIelement notifications
            WireDevices();
        }

        public ICommand MoveChannelUpCommand
        {
            get
            {
                // Enabled while Sequence is above zero, on the assumption that the first channel
                // in a tab has Sequence 0.
                return m_MoveChannelUpCommand ??
                       (m_MoveChannelUpCommand = new RelayCommand(p => Tab.MoveUp(this), p => ChannelEntity.Sequence > 0));
            }
        }

        public ICommand MoveChannelDownCommand
        {
            get
            {
                // Disabled when this channel has the highest Sequence in its tab.
                return m_MoveChannelDownCommand ??
                       (m_MoveChannelDownCommand =
                        new RelayCommand(p => Tab.MoveDown(this), p => Tab.Channels.OrderBy(c => c.ChannelEntity.Sequence).LastOrDefault() != this));
            }
        }

        /// <summary>
        /// Removes a channel from the channel list and deletes it from the database
        /// </summary>
        public async Task PermanentChannelDeleteAsync()
        {
            // After the purge, a selected tab picks the first channel that is neither deleted nor
            // a summary channel. The selection becomes null when none is left.
            await Server.PurgeChannelsAsync(new List<ChannelVm> { this });
            if (Tab.IsSelected)
            {
                Tab.SelectedChannel = Tab.Channels.FirstOrDefault(c => !c.ChannelEntity.IsDeleted && !c.ChannelEntity.IsSummaryChannel);
            }
        }

        #endregion ChannelCommands

        public ICommand CopyLastErrorToClipboardCommand
        {
            get
            {
                // Enabled only when LastError has text. The text is placed on the clipboard as
                // plain text.
                return m_CopyLastErrorToClipboardCommand ??
                       (m_CopyLastErrorToClipboardCommand =
                        new RelayCommand(p => Clipboard.SetData(DataFormats.Text, ChannelStatistic.ChannelStatistic.LastError), p => !String.IsNullOrEmpty(ChannelStatistic.ChannelStatistic.LastError)));
            }
        }

        public void ShowEditChannelDialog()
        {
            var createEditChannelDialog = new CreateEditChannelDialog(this);
            createEditChannelDialog.ShowDialog();
        }

        public ICommand ShowChannelEventsDialogCommand
        {
            get
            {
                return m_ShowChannelEventsDialogCommand ??
                       (m_ShowChannelEventsDialogCommand =
                        new RelayCommand(p => ShowChannelEventsDialog(), p => !ChannelEntity.IsSummaryChannel));
            }
        }

        public void ShowChannelEventsDialog()
        {
            // Non-modal and owned by the main window when an application exists, so it stays over
            // the main window while the user keeps working.
            var eventsDialog = new EventDialog(this, null)
            {
                Owner = Application.Current != null ? Application.Current.MainWindow : null,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            eventsDialog.Show();
        }

        /// <summary>
        ///     This method fires the OnChannelStateChanged event which allows subscribers to react as the channel state changes.
        /// </summary>
        public event EventHandler<ChannelStateChangedEventArgs> OnChannelStateChanged;

        public void FireOnChannelStateChanged(string oldState, string newState)
        {
            // Synchronous. Subscribers run on the caller's thread before this method returns.
            if (OnChannelStateChanged != null)
            {
                OnChannelStateChanged(this, new ChannelStateChangedEventArgs(oldState, newState));
            }
        }

        /// <summary>
        /// Gets the internal reference updater. This object is used by device uis that wish to use
        /// updating internal references (e.g. assembly files and hl7 structures).
        /// </summary>
        public IInternalReferenceProvider InternalReferenceUpdater
        {
            // This view model implements the reference lookups itself, so it returns itself.
            get { return this; }
        }

        public string GetInternalAssemblyName(AssemblyName assemblyName, string pluginClassName)
        {
            // Uses the first device whose plugin has the given class name, and returns null when
            // there is none. Devices without a plugin are not filtered out first.
            DeviceVm device = Devices.FirstOrDefault(d => d.DeviceEntity.Plugin.PluginClassName == pluginClassName);
            if (device == null)
            {
                return null;
            }
            lock (this.m_InternalRefLock)
            {
                // The plugin's AssemblyFiles list is filled only when it is empty, from the
                // references of the plugin assembly. The fill runs under the lock, so concurrent
                // callers do not add the entries twice.
                if (!device.DeviceEntity.Plugin.AssemblyFiles.Any())
                {
                    var refAssemblies = AssemblyReferenceCacheCecil.GetReferencedAssemblies(new AssemblyName(device.DeviceEntity.Plugin.AssemblyNameString)).Values;
                    device.DeviceEntity.Plugin.AssemblyFiles.AddRange(refAssemblies.Select(an => new AssemblyFile()
                    {
                        AssemblyNameString = an.FullName,
                        PluginClassName = device.DeviceEntity.Plugin.PluginClassName,
                        PluginAssemblyName = device.DeviceEntity.Plugin.AssemblyNameString
                    }));
                }
            }
            // The lookup is by simple name and runs outside the lock. Example: a request for
            // assembly name "X" returns the full name stored for the reference named "X", or null.
            return device.DeviceEntity.Plugin.AssemblyFiles.FirstOrDefault(a => a.Name == assemblyName.Name)?.AssemblyNameString;
        }

        public string GetAlroraInternalAssemblyName(AssemblyName assemblyName)
        {
            lock (this.m_InternalRefLock)
            {
                // The references of the assembly that contains FileWriterDevice are read once and
                // cached for the life of this view model.
                if (m_InternalReferences == null)
                {
                    m_InternalReferences = AssemblyReferenceCacheCecil.GetReferencedAssemblies(typeof(Alrora.Device.FileWriter.FileWriterDevice).Assembly.GetName());
                }
                AssemblyName internalRef;
                // Returns the cached full name for the requested simple name, or null when that
                // assembly is not among the cached references.
                return m_InternalReferences.TryGetValue(assemblyName.Name, out internalRef) ? internalRef.FullName : null;
            }
        }


        #region ICxManagementClient Members

        public string CurrentUser
        {
            get
            {
                if (Tab == null || Tab.Group == null || Tab.Group.Server == null)
                {
                    return "Unknown";
                }
                if (!String.IsNullOrEmpty(Tab.Group.Server.ServerEntity.DefaultUser) &&
                    Tab.Group.Server.ServerEntity.Password != null && Tab.Group.Server.ServerEntity.Password.Length > 0)
                {
                    return Tab.Group.Server.ServerEntity.DefaultUser;
                }
                else
                {
                    return Environment.UserDomainName + @"\" + Environment.UserName;
                }
            }
        }

        public bool IsNew
        {
            get { return ChannelEntity.IsNew; }
        }

        public async Task SendEmailAsync(string fromAddress, string toAddresses, string username, string password, string smtpServerAddress, int port, bool enableSsl)
        {
            // A disconnected server causes a throw before the request is built. The SMTP settings
            // are passed through to the server, which sends the mail.
            if (Server.ConnectionManager.ConnectionState != ConnectionState.Connected)
            {
                throw new Exception($"There is no available connection to {Server.ServerEntity.Host}");
            }

            var config = new EmailNotificationConfiguration
            {
                FromAddress = fromAddress,
                AdministratorEmails = toAddresses,
                Username = username,
                Password = password,
                SMTPServer = smtpServerAddress,
                Port = port,
                EnableSsl = enableSsl,
            };

            await Server.Proxy.SendEmailAsync(config);
        }

        [Obsolete("Have your device implement an interface and then use the DeviceUiParams.GetProxy<YourInterface>() within your device Ui.")]
        public DataSet ExecuteQuerySQL(string sql, DatabaseConnectionParameters cnParams)
        {
            // The SQL runs on the server through the proxy. Each SQL member first throws when
            // there is no connection.
            if (Server.ConnectionManager.ConnectionState != ConnectionState.Connected)
            {
                throw new Exception($"There is no available connection to {Server.ServerEntity.Host}");
            }
            return Server.Proxy.ExecuteQuerySQL(sql, cnParams);
        }

        [Obsolete("Have your device implement an interface and then use the DeviceUiParams.GetProxy<YourInterface>() within your device Ui.")]
        public int ExecuteNonQuerySQL(string sql, DatabaseConnectionParameters cnParams)
        {
            if (Server.ConnectionManager.ConnectionState != ConnectionState.Connected)
            {
                throw new Exception($"There is no available connection to {Server.ServerEntity.Host}");
            }
            return Server.Proxy.ExecuteNonQuerySQL(sql, cnParams);
        }

        [Obsolete("Have your device implement an interface and then use the DeviceUiParams.GetProxy<YourInterface>() within your device Ui.")]
        public async Task<DataSet> ExecuteQuerySqlAsync(string sql, DatabaseConnectionParameters cnParams)
        {
            if (Server.ConnectionManager.ConnectionState != ConnectionState.Connected)
            {
                throw new Exception($"There is no available connection to {Server.ServerEntity.Host}");
            }
            return await Server.Proxy.ExecuteQuerySQLAsync(sql, cnParams);
        }
        [Obsolete("Have your device implement an interface and then use the DeviceUiParams.GetProxy<YourInterface>() within your device Ui.")]
        public async Task<int> ExecuteNonQuerySqlAsync(string sql, DatabaseConnectionParameters cnParams)
        {
            if (Server.ConnectionManager.ConnectionState != ConnectionState.Connected)
            {
                throw new Exception($"There is no available connection to {Server.ServerEntity.Host}");
            }
            return await Server.Proxy.ExecuteNonQuerySQLAsync(sql, cnParams);
        }

        [Obsolete("Use the async/await version")]
        public void TestConnection(DatabaseConnectionParameters connectionParams, OperationCompleted testCompleted, object userState)
        {
            // A legacy callback pattern: the work runs as a Task on the pool, and the result is
            // "Success" or the exception chain text. The callback is posted to the Dispatcher from
            // finally, so it runs on the UI thread once per call whether the test succeeded or
            // failed.
            var task = new Task(state =>
            {
                string asyncOp = null;
                Exception error = null;
                try
                {
                    if (Server.ConnectionManager.ConnectionState != ConnectionState.Connected)
                    {
                        throw new Exception($"There is no available connection to {Server.ServerEntity.Name}");
                    }
                    Server.Proxy.TestDatabaseConnection(connectionParams);
                    asyncOp = "Success";
                }
                catch (Exception ex)
                {
                    error = ex;
                    asyncOp = $"{ex.GetExceptionChain(false)}";
                }
                finally
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        testCompleted(new OperationCompletedEventArgs()
                        {
                            Error = error,
                            Result = asyncOp,
                            UserState = state
                        });
                    }));
                }
            }, userState);
            task.Start();
        }

        [Obsolete("Use the async/await version")]
        public void TestDatabaseConnectionWithAdminRole(DatabaseConnectionParameters connectionParams, OperationCompleted testCompleted, object userState)
        {
            // The same callback pattern as TestConnection, using the admin-role test on the
            // server.
            var task = new Task(state =>
            {
                string result = "";
                Exception error = null;
                try
                {
                    if (Server.ConnectionManager.ConnectionState != ConnectionState.Connected)
                    {
                        throw new Exception($"There is no available connection to {Server.ServerEntity.Host}");
                    }
                    Server.Proxy.TestDatabaseConnectionWithAdminRole(connectionParams);
                    result = "Success";
                }
                catch (Exception ex)
                {
                    error = ex;
                    result = ex.GetExceptionChain(false);
                }
                finally
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        testCompleted(new OperationCompletedEventArgs()
                        {
                            Error = error,
                            Result = result,
                            UserState = state
                        });
                    }));
                }
            }, userState);
            task.Start();
        }

        public async Task TestConnectionAsync(DatabaseConnectionParameters connectionParams)
        {
            // Unlike the callback version, failures propagate to the awaiting caller as
            // exceptions.
            if (Server.ConnectionManager.ConnectionState != ConnectionState.Connected)
            {
                throw new Exception($"There is no available connection to {Server.ServerEntity.Name}");
            }
            await Server.Proxy.TestDatabaseConnectionAsync(connectionParams);
        }

        public async Task TestDatabaseConnectionWithAdminRoleAsync(DatabaseConnectionParameters connectionParams)
        {
            if (Server.ConnectionManager.ConnectionState != ConnectionState.Connected)
            {
                throw new Exception($"There is no available connection to {Server.ServerEntity.Host}");
            }
            await Server.Proxy.TestDatabaseConnectionWithAdminRoleAsync(connectionParams);
        }

        [Obsolete("Use the async/await version")]
        public void SendFile(Guid deviceKey, string fileName, byte[] fileBytes, bool overwriteExisting, EventHandler<AsyncCompletedEventArgs> uploadCompleted, object userState)
        {
            // The completion handler receives AsyncCompletedEventArgs holding the error, or null,
            // with cancelled set to false and the caller's userState. It is dispatched from
            // finally as in TestConnection.
            var task = new Task(state =>
            {
                Exception error = null;
                try
                {
                    if (Server.ConnectionManager.ConnectionState != ConnectionState.Connected)
                    {
                        throw new Exception($"There is no available connection to {Server.ServerEntity.Host}");
                    }
                    Server.Proxy.SendFile(deviceKey, fileName, fileBytes, overwriteExisting);
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                finally
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        uploadCompleted(this, new AsyncCompletedEventArgs(error, false, userState));
                    }));
                }
            }, userState);
            task.Start();
        }

        public async Task SendFileAsync(Guid deviceKey, string fileName, byte[] fileBytes, bool overwriteExisting)
        {
            // Forwards straight to the proxy. Any exception reaches the caller through the awaited
            // Task.
            await Server.Proxy.SendFileAsync(deviceKey, fileName, fileBytes, overwriteExisting);
        }

        /// <summary>
        /// Gets the queue device nearest to the sender of deviceUiParams
        /// </summary>
        /// <param name="deviceUiParams">The parameters calling this method.</param>
        /// <returns>The queue device for the current channel as a <see cref="IQueueDeviceUI"/>.</returns>
        public IQueueDeviceUI GetUpstreamQueueDevice(IDeviceUIParams deviceUiParams)
        {
            // Finds the calling device, then takes the queue device with the highest Sequence that
            // is still below the caller's. Example: queue A at 0, queue B at 2 and the caller at 3
            // gives B. The UI is built when needed and its DataContext is returned, while failures
            // are logged and give null.
            try
            {
                if (deviceUiParams == null)
                {
                    throw new Exception($"Parameter can not be null");
                }
                var callingDevice = Devices.FirstOrDefault(d => d.DeviceKey == deviceUiParams.DeviceKey);

                if (callingDevice == null)
                {
                    throw new Exception($"Device with key {deviceUiParams.DeviceKey} not found.");
                }
                // The strict less-than comparison means a queue device asking for its own upstream
                // queue gets the queue before it, not itself.
                var queueDevice = Devices.Where(d => d.DeviceEntity.Sequence < callingDevice.DeviceEntity.Sequence).OrderByDescending(d => d.DeviceEntity.Sequence).FirstOrDefault(d => d.IsQueueDevice);
                if (queueDevice == null)
                {
                    return null;
                }

                //Device does not need to be loaded unless the user has browsed to it at least once...
                if (queueDevice.DeviceEntity.DeviceUi == null)
                {
                    // Building the UI is what creates the DataContext the return statement reads,
                    // so a device never browsed to is loaded here.
                    queueDevice.LoadDeviceUi(false);
                }
                return ((FrameworkElement)queueDevice.DeviceEntity.DeviceUi).DataContext as IQueueDeviceUI;
            }
            catch (Exception ex)
            {
                Logger.WarnFormat(5222, "Failed to find upstream queue for channel {0}: {1}", ChannelName, ex);
                return null;
            }
        }

        /// <summary>
        /// Gets the queue device nearest to the sender of deviceUiParams
        /// </summary>
        /// <param name="deviceUiParams">The parameters calling this method.</param>
        /// <returns>The queue device for the current channel as a <see cref="IQueueDeviceUI"/>.</returns>
        public async Task<IQueueDeviceUI> GetUpstreamQueueDeviceAsync(IDeviceUIParams deviceUiParams)
        {
            try
            {
                if (deviceUiParams == null)
                {
                    throw new Exception($"Parameter can not be null");
                }

                var callingDevice = Devices.FirstOrDefault(d => d.DeviceKey == deviceUiParams.DeviceKey);

                if (callingDevice == null)
                {
                    throw new Exception($"Device with key {deviceUiParams.DeviceKey} not found.");
                }

                // The async version returns null for a queue caller, where the synchronous version
                // looks further upstream.
                if (callingDevice.IsQueueDevice)
                {
                    return null; // Can't queue yourself.
                }

                var queueDevice = Devices.Where(d => d.DeviceEntity.Sequence < callingDevice.DeviceEntity.Sequence).OrderByDescending(d => d.DeviceEntity.Sequence).FirstOrDefault(d => d.IsQueueDevice);
                if (queueDevice == null)
                {
                    return null;
                }

                // Only the device's view model is loaded, not its visual UI. The result is null
                // when that view model does not implement IQueueDeviceUI.
                object vm = await queueDevice.LoadDeviceViewModelAsync();
                return vm as IQueueDeviceUI;
            }
            catch (Exception ex)
            {
                Logger.WarnFormat(5594, "Failed to find upstream queue for channel {0}: {1}", ChannelName, ex);
                return null;
            }
        }

        public bool IsChannelRunning
        {
            get
            {
                // Reads the actual state from the statistic, not the requested state, so a pending
                // start still reads as not running.
                return ChannelStatistic.ChannelStatistic.ActualStateTypeCode == ChannelState.Running.ToString();
            }
        }


        public Uri ServerUri
        {
            get
            {
                // The Uri is built on each read, and a malformed server URI throws here.
                return new Uri(Server.ServerEntity.Uri);
            }
        }

        public DeviceState GetDeviceState(Guid deviceKey)
        {
            // Only two states are reported: a paused device gives Paused, and any other device
            // gives Running.
            var device = Devices.FirstOrDefault(d => d.DeviceEntity.DeviceKey == deviceKey);

            if (device == null)
            {
                throw new Exception($"No device found with key {deviceKey}");
            }

            // A paused device is reported as Paused and any other device as Running.
            return device.DeviceEntity.IsPaused ? DeviceState.Paused : DeviceState.Running;
        }

        [Obsolete("Use the async/await version")]
        public void SetDeviceState(Guid deviceKey, DeviceState deviceState)
        {
            var device = Devices.FirstOrDefault(d => d.DeviceEntity.DeviceKey == deviceKey);
            if (device == null)
            {
                throw new Exception($"No device found with key {deviceKey}");
            }
            // The local flag is set before the server call, so the button changes at once even if
            // the request later fails.
            device.DeviceEntity.IsPaused = deviceState == DeviceState.Paused; // Set's local paused state so that button updates.
            this.Server.Proxy.UpdateDevice(new StartStopDeviceRequest(device.DeviceEntity.IsPaused ? DeviceState.Paused : DeviceState.Running, Tab.TabEntity.ChannelGroupKey, ChannelKey, deviceKey));
        }

        public async Task SetDeviceStateAsync(Guid deviceKey, DeviceState deviceState)
        {
            var device = Devices.FirstOrDefault(d => d.DeviceEntity.DeviceKey == deviceKey);
            if (device == null)
            {
                throw new Exception($"No device found with key {deviceKey}");
            }
            device.DeviceEntity.IsPaused = deviceState == DeviceState.Paused; // Set's local paused state so that button updates.
            // Same as SetDeviceState, but the request is awaited, so a server error reaches the
            // caller.
            await this.Server.Proxy.UpdateDeviceAsync(new StartStopDeviceRequest(device.DeviceEntity.IsPaused ? DeviceState.Paused : DeviceState.Running, Tab.TabEntity.ChannelGroupKey, ChannelKey, deviceKey));
        }

        public Guid ExecutionGroupKey
        {
            get { return Tab.TabEntity.ExecutionGroupKey; }
        }

        public Guid ChannelKey
        {
            get { return ChannelEntity.ChannelKey; }
        }

        public string ChannelName
        {
            get
            {
                // System, summary and All channels show the plain name. Other channels get "
                // [DEV]" when the statistic is not a production channel and " {DELETED}" when it
                // is flagged deleted. Example: a deleted non-production channel "Orders" shows
                // "Orders [DEV] {DELETED}".
                return ChannelEntity.IsSystemEntity || ChannelEntity.IsSummaryChannel || ChannelEntity.IsAllChannel
                    ? ChannelEntity.Name
                    : $"{ChannelEntity.Name}{(ChannelStatistic.ChannelStatistic.IsProductionChannel ? "" : " [DEV]")}{(ChannelStatistic.ChannelStatistic.IsDeleted ? " {DELETED}" : "")}";
            }
        }

        public string TabName
        {
            // "?" stands in when the tab or its entity is missing, so list displays never see
            // null.
            get { return Tab == null || Tab.TabEntity == null ? "?" : Tab.TabEntity.Name; }
        }

        public string GroupName
        {
            get { return Tab == null || Tab.Group == null || Tab.Group.GroupEntity == null ? "?" : Tab.Group.GroupEntity.Name; }
        }

        /// <summary>
        ///     Should be invoked when the name of the channel changes.
        /// </summary>
        public void RefreshName()
        {
            // Callers raise this after changes that ChannelName derives from but that do not pass
            // through OnChannelEntityChanged, such as statistic flag changes.
            RaisePropertyChanged(ReflectionUtil.GetPropertyName((ChannelVm d) => d.ChannelName));
        }

        /// <summary>
        ///     Each channel has the ability to make an exact clone of itself in the same channelGroup(Tab)
        /// </summary>
        public ICommand CloneChannelCommand
        {
            get
            {
                return m_CloneChannelCommand ??
                       (m_CloneChannelCommand =
                        new RelayCommand(p => CloneChannel(), p => true));
            }
        }

        private async Task CloneChannel()
        {
            // The server view model clones and saves the copy into the same tab. Failures are
            // shown in a dialog, not thrown, because the command discards the Task.
            try
            {
                // clone itself & pass the destination id
                await Server.CloneAndSaveChannelAsync(this, Tab);
            }
            catch (Exception ex)
            {
                DisplayErrorDialog($"Channel clone failed: {ex.GetExceptionChain(false)}");
            }
        }

        /// <summary>
        ///     Move the channel to another tab
        /// </summary>
        public ICommand MoveToTabPopupCommand
        {
            get
            {
                return m_MoveToTabPopupCommand ??
                       (m_MoveToTabPopupCommand = new RelayCommand(p => ShowMoveToTabDialog(), p => true));
            }
        }

        private async void ShowMoveToTabDialog()
        {
            try
            {
                // An async void handler, so the try/catch is the only place where errors from the
                // dialog or the move are caught.
                var d = new SelectTabDialog(Tab.Group.Server, false) { Owner = System.Windows.Application.Current.MainWindow };
                if (d.ShowDialog() == true)
                {
                    await MoveToTabAndSaveAsync(d.TargetTab);
                }
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
        }

        public ICommand MoveToTabCommand
        {
            get
            {
                // The parameter is cast with as, so a non-tab argument becomes null and
                // MoveToTabAndSaveAsync returns at once. The command is disabled when the target
                // is the current tab.
                return m_MoveToTabCommand ??
                       (m_MoveToTabCommand =
                        new RelayCommand(p => MoveToTabAndSaveAsync(p as TabVm),
                            p => p != Tab));
            }
        }

        private TabVm PrepareToMoveToTab(TabVm targetTab)
        {
            // Moves the channel locally: appends it to the target tab's sequence, makes its name
            // unique there, swaps its tab membership, selects it, and drops its statistic from the
            // old tab. It returns the old tab for resequencing.
            if (targetTab == null)
            {
                return null;
            }
            // Put channel at end of target tab
            var max = targetTab.Channels.Any() ? targetTab.Channels.Max(c => c.ChannelEntity.Sequence) : -1;
            // With an empty target tab, max starts at -1, so the channel gets Sequence 0. With
            // sequences 0 to 4 it gets 5. Sequence is in the skip list, so this does not mark the
            // channel dirty.
            ChannelEntity.Sequence = ++max;
            Logger.DebugFormat("Setting channel {0} to sequence {1}", ChannelName, ChannelEntity.Sequence);

            //Ensure this channel has a unique name in the new tab.
            ChannelEntity.Name = targetTab.GetUniqueChannelName(ChannelEntity.Name);

            // move from this tab
            TabVm fromTab = Tab;

            // Membership changes before Tab is reassigned, so this.Tab still names the source tab
            // here.
            this.Tab.Channels.Remove(this);
            targetTab.Channels.Add(this);
            // ChannelGroupKey is in the skip list, so updating it does not mark the channel dirty.
            ChannelEntity.ChannelGroupKey = targetTab.TabEntity.ChannelGroupKey;

            // select new tab & channel
            Tab = targetTab;
            // Selection is set from the outside in, first group, then tab, then channel, so each
            // level exists before the next is chosen.
            Tab.Group.Server.SelectedGroup = targetTab.Group;
            Tab.Group.SelectedTab = targetTab;
            targetTab.SelectedChannel = this;
            IsExpanded = true;

            // The stats cache keeps statistics per tab, so the old tab's entry for this channel is
            // removed to stop it showing there.
            Tab.Group.Server.StatsCache.GetTabStatistics(fromTab.TabEntity.ChannelGroupKey).Remove(c => c.ChannelKey == ChannelEntity.ChannelKey);
            return fromTab;
        }

        public void MoveToTabWithoutSave(TabVm targetTab)
        {
            // Only local state changes. No resequencing and no server call are made.
            if (targetTab == null)
            {
                return;
            }
            PrepareToMoveToTab(targetTab);
        }

        public async Task MoveToTabAndSaveAsync(TabVm targetTab)
        {
            if (targetTab == null)
            {
                return;
            }

            // The two resequencings and the server move run at the same time. WhenAll waits for
            // all three, and the first failure is rethrown when the await resumes.
            TabVm fromTab = PrepareToMoveToTab(targetTab);

            // Because the channel was removed from the source tab we need to sequence the results from that as well.
            Task resequenceSource = fromTab.SequenceChannelsAsync(true);
            // because we don't have the targeted tab's channel sequences(SequenceIndex) we need to sequence immediately
            Task resequenceTarget = Tab.SequenceChannelsAsync(true);
            // move the channel on the server
            Task<MoveChannelsResponse> serverUpdate = Tab.Group.Server.Proxy.AddChannelsToChannelGroupAsync(new MoveChannelsRequest(fromTab.TabEntity.ExecutionGroupKey, targetTab.TabEntity.ExecutionGroupKey, targetTab.TabEntity.ChannelGroupKey, new List<Guid>() { ChannelKey }));

            await Task.WhenAll(resequenceSource, resequenceTarget, serverUpdate);
        }


        public ICommand JumpToChannelCommand
        {
            get
            {
                // Disabled for system entities, and JumpToThis checks again so that direct calls
                // also leave the system channel hidden.
                return m_JumpToChannelCommand ??
                       (m_JumpToChannelCommand =
                        new RelayCommand(p => JumpToThis(), p => !ChannelEntity.IsSystemEntity)); // keep system channel hidden
            }
        }

        /// <summary>
        ///     Selects and expands the channel and shows the channel list, used for quick navigation
        /// </summary>
        public void JumpToThis()
        {
            try
            {
                if (ChannelEntity.IsSystemEntity) return; // keep system channel hidden
                // Selection is applied from the outside in, group, tab and then channel, before
                // the server is selected and the right bar is shown.
                Tab.Group.Server.SelectedGroup = Tab.Group;
                Tab.Group.SelectedTab = Tab;
                Tab.SelectedChannel = this;
                IsExpanded = true;
                Tab.Group.Server.MainWindowVm.SelectedServer = Tab.Group.Server;
                Tab.Group.Server.MainWindowVm.PrimarySelection = PrimarySelection.RightBar;
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
        }

        #region Log Realtime chart menu command

        public ICommand ShowRealtimeChartCommand
        {
            get
            {
                return m_ShowRealtimeChartCommand ??
                       (m_ShowRealtimeChartCommand =
                        new RelayCommand(p => ShowRealtimeChart(), p => true));
            }
        }

        private void ShowRealtimeChart()
        {
            try
            {
                // Turns on the chart for this channel's statistic and switches the main window to
                // the dashboards view, with this channel selected.
                if (ChannelStatistic != null)
                {
                    ChannelStatistic.IsChartVisible = true;
                }
                Tab.Group.Server.MainWindowVm.PrimarySelection = PrimarySelection.LeftBar;
                Tab.Group.Server.MainWindowVm.SystemSelection = SystemSelection.Dashboards;
                Server.SelectedDashboardChannel = ChannelStatistic;
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
        }

        #endregion Log realtime chart menu command

        #region Log Historical chart menu command

        public ICommand ShowHistoricalChartCommand
        {
            get
            {
                return m_ShowHistoricalChartCommand ??
                       (m_ShowHistoricalChartCommand =
                        new RelayCommand(p => ShowHistoricalChart(), p => true));
            }
        }

        public void ShowHistoricalChart()
        {
            try
            {
                // First throws on a channel with no devices. That exception, like other failures
                // here, is logged at info level and not shown to the user.
                var histWindow = new SystemDevice.Statistics.PopOutStats(Devices.First());
                // Show must run before the lookup below, because the statistics view model and its
                // channel wrappers are read from the window's content.
                histWindow.Show(); //This must be before setting the IsChecked.
                SystemDevice.Statistics.StatisticsViewModel statsViewModel = histWindow.StatsUI.DataContext as SystemDevice.Statistics.StatisticsViewModel;
                if (statsViewModel != null)
                {
                    // The wrapper is matched by reference to this ChannelEntity, so a wrapper
                    // built from another copy of the channel is not checked.
                    SystemDevice.Statistics.StatsChannelWrapper channel = statsViewModel.ChannelWrappers.FirstOrDefault(cw => cw.Channel == this.ChannelEntity);
                    if (channel != null)
                    {
                        channel.IsChecked = true;
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.InfoFormat("Failed to launch historical statistics window: {0}", ex.GetExceptionChain(false));
            }
        }

        #endregion Log Historical chart menu command

        #region Message Queuing

        /// <summary>
        ///     Sends message to queue to be handled similar to an ingested message
        /// </summary>
        [Obsolete("Use the async/await version")]
        public void QueueMessage(Guid queueDeviceKey, ISerializableMessage message)
        {
            // The message is cast to Queue.Entity.Message, so any other ISerializableMessage
            // implementation throws InvalidCastException.
            Server.Proxy.QueueMessage(queueDeviceKey, (Queue.Entity.Message)message);
        }

        public async Task QueueMessageAsync(Guid queueDeviceKey, ISerializableMessage message)
        {
            await Server.Proxy.QueueMessageAsync(queueDeviceKey, (Queue.Entity.Message)message);
        }

        #endregion Message Queuing

        #region ChannelMenu View Channel Logging

        public ICommand ViewChannelHistoryCommand
        {
            get
            {
                return m_ViewChannelHistoryCommand ??
                       (m_ViewChannelHistoryCommand =
                        new RelayCommand(p => ViewChannelHistory(), p => true));
            }
        }

        private void ViewChannelHistory()
        {
            try
            {
                var dialog = new ChannelChangeTrackingDialog(this)
                {
                    Owner = System.Windows.Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                dialog.ShowDialog();
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
        }

        #endregion ChannelMenu View Channel Logging

        #region View Search View Channel

        public ICommand ViewChannelInSearchCommand
        {
            get
            {
                return m_ViewChannelInSearchCommand ??
                       (m_ViewChannelInSearchCommand =
                        new RelayCommand(p => ShowInSearchPane(), p => Tab.Group.Server.MainWindowVm.SearchResults.All(c => c != this)));
            }
        }

        private void ShowInSearchPane()
        {
            try
            {
                // Adds the channel to the search results, selects it in the search tab of the
                // selected group, and switches the left bar to Search.
                MainWindowVm mainWindow = Tab.Group.Server.MainWindowVm;
                mainWindow.SearchResults.Add(this);
                Tab.Group.Server.SelectedGroup.SearchTab.SelectedChannel = this;
                mainWindow.PrimarySelection = PrimarySelection.LeftBar;
                mainWindow.SystemSelection = SystemSelection.Search;
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
        }

        #endregion View Search View Channel

        #region Channel Lock

        public void RefreshLockState()
        {
            // LockUser and LockDateTime live in the statistic, so these five derived properties
            // are raised by hand after a lock change.
            RaisePropertyChanged(ReflectionUtil.GetPropertyName((ChannelVm d) => d.LockDuration));
            RaisePropertyChanged(ReflectionUtil.GetPropertyName((ChannelVm d) => d.IsLocked));
            RaisePropertyChanged(ReflectionUtil.GetPropertyName((ChannelVm d) => d.IsLockedByMe));
            RaisePropertyChanged(ReflectionUtil.GetPropertyName((ChannelVm d) => d.LockUserFriendlyName));
            RaisePropertyChanged(ReflectionUtil.GetPropertyName((ChannelVm d) => d.IsLockedByOther));
        }

        /// <summary>
        /// The lock time is compared with DateTime.UtcNow, matching the UtcNow that CreateLockAsync
        /// stores. It is zero when there is no statistic or no lock time.
        /// </summary>
        public TimeSpan LockDuration
        {
            get
            {
                if (ChannelStatistic != null && ChannelStatistic.ChannelStatistic != null)
                {
                    if (!ChannelStatistic.ChannelStatistic.LockDateTime.HasValue)
                    {
                        return TimeSpan.FromMilliseconds(0);
                    }
                    return DateTime.UtcNow.Subtract(ChannelStatistic.ChannelStatistic.LockDateTime.Value);
                }
                return TimeSpan.FromMilliseconds(0);
            }
        }

        public bool IsLocked
        {
            get { return ChannelStatistic != null && ChannelStatistic.ChannelStatistic != null && !String.IsNullOrEmpty(ChannelStatistic.ChannelStatistic.LockUser); }
        }

        public bool IsLockedByMe
        {
            get
            {
                // The channel counts as locked by me when LockUser is non-empty and equals this
                // server's UserKey. IsLockedByOther is the same test with the comparison reversed.
                if (ChannelStatistic != null && ChannelStatistic.ChannelStatistic != null && !String.IsNullOrEmpty(ChannelStatistic.ChannelStatistic.LockUser) && ChannelStatistic.ChannelStatistic.LockUser == Tab.Group.Server.UserKey)
                {
                    return true;
                }
                return false;
            }
        }

        public bool IsLockedByOther
        {
            get
            {
                if (ChannelStatistic != null && ChannelStatistic.ChannelStatistic != null && !String.IsNullOrEmpty(ChannelStatistic.ChannelStatistic.LockUser) && ChannelStatistic.ChannelStatistic.LockUser != Tab.Group.Server.UserKey)
                {
                    return true;
                }
                return false;
            }
        }

        public bool ChangedByOtherUser
        {
            get
            {
                return m_ChangedByOtherUser;
            }
            set
            {
                if (m_ChangedByOtherUser != value)
                {
                    m_ChangedByOtherUser = value;
                    RaisePropertyChanged(ReflectionUtil.GetPropertyName((ChannelVm d) => d.ChangedByOtherUser));
                }
            }
        }

        public string LockUserFriendlyName
        {
            get
            {
                if (ChannelStatistic == null || ChannelStatistic.ChannelStatistic == null || ChannelStatistic.ChannelStatistic.LockUser == null)
                {
                    return "";
                }

                // Takes the text before the last backslash. When no backslash is found, or the
                // only one is at the start (idx is -1 or 0), the whole value is returned. Example:
                // "abc\def" gives "abc".
                int idx = ChannelStatistic.ChannelStatistic.LockUser.LastIndexOf('\\');
                return idx <= 0 ? ChannelStatistic.ChannelStatistic.LockUser : ChannelStatistic.ChannelStatistic.LockUser.Substring(0, idx);
            }
        }

        public ICommand CreateLockCommand
        {
            get
            {
                // Enabled only while nobody holds the lock.
                return m_CreateLockCommand ?? (m_CreateLockCommand =
                    new RelayCommand(p => CreateLockAsync(),
                        p => ChannelStatistic != null && ChannelStatistic.ChannelStatistic != null && string.IsNullOrEmpty(ChannelStatistic.ChannelStatistic.LockUser)
                        ));
            }
        }
        /// <summary>
        /// Set while a lock request is in flight. The save paths poll it before sending the
        /// channel.
        /// </summary>
        private bool IsLockOperationInProgress { get; set; }
        public async Task CreateLockAsync()
        {
            try
            {
                // Import channels and channels not yet on the server cannot be locked, so the
                // request is skipped for them.
                if (IsImportChannel || this.IsNew)
                {
                    return; //Do not try to lock an import channel
                }
                Logger.DebugFormat("Create channel lock {0}", ChannelName);
                // Cleared in the continuation's finally block, so the flag resets whether the
                // request succeeds or fails.
                IsLockOperationInProgress = true;
                // The continuation runs whatever the outcome. A faulted request is rethrown inside
                // it and reported there, so the outer await completes normally. On success the
                // lock is recorded locally with UtcNow and this user's key.
                await Server.Proxy.UpdateChannelLockAsync(new ChannelLockRequest(LockState.Lock, ChannelKey, Tab.Group.Server.UserKey)).ContinueWith(r =>
                {
                    try
                    {
                        if (r.Exception != null)
                        {
                            throw r.Exception.Flatten();
                        }
                        if (ChannelStatistic != null && ChannelStatistic.ChannelStatistic != null)
                        {
                            ChannelStatistic.ChannelStatistic.LockDateTime = DateTime.UtcNow;
                            ChannelStatistic.ChannelStatistic.LockUser = Server.UserKey;
                        }
                        RefreshLockState();
                    }
                    catch (Exception ex)
                    {
                        DisplayErrorDialog("Channel Lock Failed: {0}", ex.GetExceptionChain(false));
                    }
                    finally
                    {
                        IsLockOperationInProgress = false;
                    }
                });
            }
            catch (Exception ex)
            {
                // This catches failures raised before the continuation runs. They are not shown
                // while the application is closing.
                if (!Server.MainWindowVm.IsAppClosing)
                {
                    DisplayErrorDialog("Channel Lock Failed: {0}", ex.GetExceptionChain(false));
                }
            }
        }

        public ICommand ClearLockCommand
        {
            // Enabled while anyone holds the lock, including another user.
            get { return m_ClearLockCommand ?? (m_ClearLockCommand = new RelayCommand(p => ClearLockAsync(), p => ChannelStatistic != null && ChannelStatistic.ChannelStatistic != null && !String.IsNullOrEmpty(ChannelStatistic.ChannelStatistic.LockUser))); }
        }

        public async Task ClearLockAsync()
        {
            try
            {
                // No import or new-channel check is made here. The local LockUser is cleared only
                // after the server accepts the unlock.
                await Server.Proxy.UpdateChannelLockAsync(new ChannelLockRequest(LockState.UnLock, ChannelKey, Tab.Group.Server.UserKey));

                if (ChannelStatistic != null && ChannelStatistic.ChannelStatistic != null)
                {
                    ChannelStatistic.ChannelStatistic.LockUser = String.Empty;
                    Logger.DebugFormat("Clear channel lock {0}", ChannelName);
                }
                RefreshLockState();
            }
            catch (Exception ex)
            {
                MessageDialog.Show(string.Format("{0}", ex.Message), "Operation Failed", false, MessageDialogStyle.Ok);
            }
        }

        public ICommand ShowChannelLockDialogCommand
        {
            get
            {
                return m_ShowChannelLockDialogCommand ??
                       (m_ShowChannelLockDialogCommand =
                        new RelayCommand(p => ShowChannelLockDialog(), p => true));
            }
        }

        public void ShowChannelLockDialog()
        {
            var dialog = new ChannelLockDialog(this);
            dialog.ShowDialog();
        }

        #endregion Channel Lock

        public ICommand ReloadChannelFromServerCommand
        {
            get
            {
                return m_ReloadChannelFromServerCommand ??
                       (m_ReloadChannelFromServerCommand =
                        new RelayCommand(p => ReloadChannelFromServerAsync(), p => true));
            }
        }

        public async Task ReloadChannelFromServerAsync()
        {
            try
            {
                // The wait cursor is reset in finally, which also covers the early return when the
                // user declines the overwrite.
                Mouse.OverrideCursor = Cursors.Wait;
                // Give user warning if reloading a dirty channel that will be saved
                if (IsDirty)
                {
                    bool? result = MessageDialog.Show("Reloading this channel will overwrite any existing unsaved changes. Continue?", "Overwrite?", false, MessageDialogStyle.YesNo, true);
                    if (result != true) return;
                }

                // The key is kept because SyncChannelAsync may replace the device wrappers, and
                // the old wrapper reference would then be stale.
                var selectedDeviceKey = Guid.Empty;
                if (SelectedDevice != null)
                {
                    selectedDeviceKey = SelectedDevice.DeviceEntity.DeviceKey;
                }

                await this.Server.SyncChannelAsync(this.ChannelKey);

                if (selectedDeviceKey != Guid.Empty)
                {
                    // Falls back to the device with the lowest Sequence when the previously
                    // selected device no longer exists.
                    SelectedDevice = Devices.FirstOrDefault(d => d.DeviceKey == selectedDeviceKey) ?? Devices.OrderBy(d => d.DeviceEntity.Sequence).FirstOrDefault();
                }
                ChangedByOtherUser = false;

                // Channel was updated, check for validation errors.
                InspectForValidationErrors();

                // With the lock held by this user, EndEdit swaps the newest snapshot for one of
                // the reloaded state and keeps the dirty state. Otherwise a dirty channel is made
                // clean and its revert history restarts from the reloaded state.
                if (ChannelStatistic != null && ChannelStatistic.ChannelStatistic != null && ChannelStatistic.ChannelStatistic.LockUser == Server.UserKey)
                {
                    EndEdit();
                }
                else if (IsDirty)
                {
                    //If not locked, do not retain the dirty state of this channel after Reload.(handles the 'arrow' icon).
                    IsDirty = false;
                    m_Snapshots.Clear();
                    BeginEdit();
                }

                // Redraw all uis with updated config.
                Devices.ForEach(d => d.RefreshUi());
            }
            catch (Exception ex)
            {
                MessageDialog.Show("Reloading " + ChannelName + " failed with the following exception:\n\n" + ex.GetExceptionChain(false), "Operation Failed", false, MessageDialogStyle.Ok);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        public ICommand ExportToNugetCommand
        {
            get
            {
                return m_ExportToNugetCommand ??
                       (m_ExportToNugetCommand =
                        new RelayCommand(p => ExportToNuget(), p => true));
            }
        }

        private async Task ExportToNuget()
        {
            // Passes a one-item list to the shared server export.
            await Server.ExportChannelsToNugetAsync(new List<ChannelVm>() { this });
        }

        public NugetSettings GetNugetSettings()
        {
            // These two members forward to the client-wide NuGet settings, so a change is not
            // limited to this channel.
            return ClientSettings.GetNugetSettings();
        }

        public void SetNugetSettings(NugetSettings settings)
        {
            ClientSettings.SetNugetSettings(settings);
        }

        /// <summary>
        /// Toggles the channel between paused and running. Only affects queue devices.
        /// </summary>
        /// <returns></returns>
        public async Task ToggeleChannelPausedState()
        {
            // Each live queue device toggles itself, so mixed states stay mixed. Example: one
            // paused queue and one running queue swap states. The toggles run together and are
            // awaited together.
            await Task.WhenAll(Devices.Where(d => !d.IsDeleted && d.IsQueueDevice).Select(d => d.ToggleDeviceStateAsync()));
        }

        public void AddPlaceholderDevice()
        {
            // A placeholder is added only when the channel has no devices or its highest-Sequence
            // device has a plugin, so calls in a row do not stack placeholders.
            DeviceVm lastDevice = Devices.OrderBy(d => d.DeviceEntity.Sequence).LastOrDefault();
            if (lastDevice == null || lastDevice.DeviceEntity.Plugin != null)
            {
                // Sequence 99999 keeps the placeholder last. InsertNewDeviceBefore leaves 99999
                // alone, and the save paths remove placeholders before sending.
                Device newDevice = ChannelEntity.Devices.AddWithReturn(
                new Device()
                {
                    Sequence = 99999,
                    DeviceKey = Guid.NewGuid(),
                    ChannelKey = ChannelEntity.ChannelKey
                });
                Devices.Add(new DeviceVm(newDevice, this));
            }
        }

        public void SequenceDevices()
        {
            // Non-processing devices are numbered -1, -2 and so on, starting from the highest
            // original Sequence, while regular devices are numbered 0, 1, 2 in ascending order.
            // Deleted devices and placeholders keep their numbers and use up none. Example:
            // regular devices at 0, 5 and 9 become 0, 1 and 2.
            int sequence = -1;

            // set sequence for "negative" (non processing) devices stats listener etc.
            foreach (DeviceVm dev in Devices.Where(d => d.DeviceEntity.IsNonProcessingDevice).OrderByDescending(d => d.DeviceEntity.Sequence).ToList())
            {
                if (dev.IsDeleted || dev.DeviceEntity.IsPlaceHolder)
                {
                    continue;
                }
                // Example: non-processing devices at -3 and -7 become -1 and -2, so their relative
                // order is kept.
                dev.DeviceEntity.Sequence = sequence--;
            }

            // set sequence for "positive" (regular) devices
            sequence = 0;
            foreach (DeviceVm dev in Devices.Where(d => !d.DeviceEntity.IsNonProcessingDevice).OrderBy(d => d.DeviceEntity.Sequence).ToList())
            {
                if (dev.IsDeleted || dev.DeviceEntity.IsPlaceHolder)
                {
                    continue;
                }
                dev.DeviceEntity.Sequence = sequence++;
            }
        }

        public ICommand ExportSingleChannelCommand
        {
            get
            {
                return m_ExportSingleChannelCommand ??
                       (m_ExportSingleChannelCommand =
                        new RelayCommand(p => ExportChannel(), p => Server.ConnectionManager.ConnectionState == ConnectionState.Connected));
            }
        }

        private void ExportChannel()
        {
            var dialog = new ExportChannelsDialog(new List<ChannelVm> { this });
            dialog.Owner = Application.Current.MainWindow;

            dialog.ShowDialog();
        }

        #region Snapshot and Revert functionality

        public bool HasSnapshot
        {
            // True while at least one revert point exists. IsSelected uses this to avoid taking a
            // second first snapshot.
            get { return m_Snapshots.Any(); }
        }

        public void BeginEdit()
        {
            // The UI edits are pushed into the entities first, so the snapshot captures what the
            // user currently sees.
            StoreDeviceConfigurations(); //Ensure the Entity has the current settings
            try
            {
                // Only device fields are captured: key, configuration text, plugin, deleted flag,
                // retention, name and sequence. Deleted devices are included, while channel-level
                // fields such as the channel name are not.
                var cs = new Channel();
                foreach (var deviceVm in Devices)
                {
                    cs.Devices.Add(new Device()
                    {
                        DeviceKey = deviceVm.DeviceKey,
                        Configuration = deviceVm.DeviceEntity.Configuration,
                        Plugin = deviceVm.DeviceEntity.Plugin,
                        IsDeleted = deviceVm.DeviceEntity.IsDeleted,
                        MessageRetentionInDays = deviceVm.DeviceEntity.MessageRetentionInDays,
                        Name = deviceVm.DeviceEntity.Name,
                        Sequence = deviceVm.DeviceEntity.Sequence
                    });
                }
                // The current IsDirty is recorded, so restoring this snapshot also restores
                // whether the channel counted as changed.
                m_Snapshots.Add(new ChannelSnapshot()
                {
                    IsDirty = this.IsDirty,
                    Channel = cs,
                    Stamp = DateTime.UtcNow
                });
            }
            catch (Exception ex)
            {
                // A failure is logged and no snapshot is added, so HasSnapshot may stay false.
                Logger.WarnFormat(5443, "Channel Snapshot failed with the following error: {0}", ex.GetExceptionChain(false));
            }
        }

        public void CancelEdit()
        {
            // The parameterless form removes the restored snapshot. RevertChannel passes false to
            // keep it.
            CancelEditInternal(true);
        }
        public void CancelEdit(bool removeSnapshot)
        {
            CancelEditInternal(removeSnapshot);
        }

        private void CancelEditInternal(bool removeSnapshot)
        {
            // Restores the newest snapshot. It updates matching wrappers, re-adds snapshot devices
            // that have no wrapper, reloads the system devices for the system channel, removes
            // devices added after the snapshot, restores dirty state and the lock, and then takes
            // a fresh snapshot.
            ChannelSnapshot snapshot = m_Snapshots.LastOrDefault();
            if (snapshot == null)
            {
                return;
            }

            //Restore devices
            foreach (var device in snapshot.Channel.Devices)
            {
                // Only the entity is added for a snapshot device with no wrapper. No DeviceVm is
                // created here.
                DeviceVm devVM = this.Devices.FirstOrDefault(d => d.DeviceKey == device.DeviceKey);
                if (devVM == null)
                {
                    //Add the deleted device
                    ChannelEntity.Devices.Add(device);
                }
                else
                {
                    //Update the existing device
                    devVM.DeviceEntity.Configuration = device.Configuration;
                    devVM.DeviceEntity.Plugin = device.Plugin;
                    devVM.DeviceEntity.IsDeleted = device.IsDeleted;
                    devVM.DeviceEntity.MessageRetentionInDays = device.MessageRetentionInDays;
                    devVM.DeviceEntity.Name = device.Name;
                    devVM.DeviceEntity.Sequence = device.Sequence;
                    // Only UIs that are already built are reloaded with force, so they show the
                    // restored configuration.
                    if (devVM.DeviceEntity.DeviceUi != null)
                    {
                        devVM.LoadDeviceUiDispatched(true);
                    }
                }
            }

            // Restore channel configuration for system device (devices are lost when a channel is saved)
            if (ChannelEntity.IsSystemEntity)
            {
                // Clearing DeviceUi makes the load below build a new documentation UI instead of
                // reusing the old one.
                DocumentationDevice.DeviceEntity.DeviceUi = null;
                DocumentationDevice.LoadDeviceUiDispatched();
                SystemSettingsDevice.LoadDeviceConfiguration(true);
                ChangeHistoryDevice.LoadDeviceConfiguration(true);
            }

            //Remove new devices
            foreach (var device in Devices.ToList())
            {
                // A wrapper whose key is missing from the snapshot was added after it was taken,
                // so it is removed from both the wrappers and the entity.
                if (snapshot.Channel.Devices.FirstOrDefault(d => d.DeviceKey == device.DeviceEntity.DeviceKey) == null)
                {
                    Devices.Remove(device);
                    ChannelEntity.Devices.Remove(device.DeviceEntity);
                }
            }
            InspectForValidationErrors();

            //Restore channel's dirty state
            IsDirty = snapshot.IsDirty;
            // Restoring a clean snapshot also releases the lock. That request is not awaited.
            if (!IsDirty)
            {
                ClearLockAsync(); //Don't leave it locked forever...
            }
            if (removeSnapshot)
            {
                m_Snapshots.Remove(snapshot);
            }
            // Sequences may have changed, so the Prev and Next links are rebuilt before the new
            // snapshot is taken.
            WireDevices();
            // Add a new snapshot for the next edit. This effectively revert the device.
            BeginEdit();
        }

        public void EndEdit()
        {
            // Replaces the newest snapshot with one of the current state, so a later cancel
            // returns to this point. With no snapshot it does nothing.
            ChannelSnapshot snapshot = m_Snapshots.LastOrDefault();
            if (snapshot == null)
            {
                return;
            }
            m_Snapshots.Remove(snapshot);
            BeginEdit();
        }

        public void ResetRevertData()
        {
            // After this, HasSnapshot is false, so the next selection or BeginEdit starts a new
            // revert history.
            m_Snapshots.Clear();
        }

        #endregion

        public ICommand ClearChannelErrorCommand
        {
            get
            {
                return m_ClearChannelErrorCommand ??
                       (m_ClearChannelErrorCommand =
                           new RelayCommand(p => ClearLastError(), p => true));
            }
        }

        private async void ClearLastError()
        {
            // An async void handler: empty errors are skipped, and the stamp is set before the
            // server call. The local LastError is cleared only after the server call completes.
            // Failures of that call are not caught here.
            if (String.IsNullOrWhiteSpace(ChannelStatistic.ChannelStatistic.LastError))
            {
                return;
            }
            this.LastErrorClearedStamp = DateTime.Now;
            await Tab.Group.Server.Proxy.ClearLastErrorAsync(ChannelEntity.ChannelKey);
            ChannelStatistic.ChannelStatistic.LastError = String.Empty;
        }

        /// <summary>
        /// Stamped with local time by ClearLastError.
        /// </summary>
        public DateTime LastErrorClearedStamp { get; set; }

        public ICommand ToggleChannelFlagCommand
        {
            get
            {
                return m_ToggleChannelFlagCommand ??
                       (m_ToggleChannelFlagCommand =
                           new RelayCommand(ToggleChannelFlag, p => true));
            }
        }

        private void ToggleChannelFlag(object p)
        {
            try
            {
                // The command parameter must unbox to ChannelFlags. A bad parameter is caught and
                // logged as an error.
                var flag = (ChannelFlags) p;
                var channelFlags = (ChannelFlags) ChannelStatistic.ChannelStatistic.Flags;

                // A flag that is set is cleared, and otherwise it is set. Example: Production plus
                // Exclude, toggling Exclude, leaves only Production. The new value is written to
                // both the statistic and the entity.
                if (channelFlags.HasFlag(flag))
                {
                    channelFlags &= ~flag;
                    ChannelStatistic.ChannelStatistic.Flags = ChannelEntity.Flags = (int) channelFlags;
                }
                else
                {
                    ChannelStatistic.ChannelStatistic.Flags = ChannelEntity.Flags = (int) (channelFlags | flag);
                }
                RaisePropertyChanged(ReflectionUtil.GetPropertyName((ChannelVm v) => v.ChannelName));
                RaisePropertyChanged(ReflectionUtil.GetPropertyName((ChannelVm v) => v.FlagsString));
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat(5444, "Failed to set channel flags: {0}", ex.GetExceptionChain(false));
            }
        }
                
        public void SetChannelType(bool asProduction)
        {
            // Tests are based off of the channel statistic session's flag value. However, the user can use a form to save the flag to the database.
            // In this case the flag is saved in both locations.
            // Note that for the time being when stopping production flag, the production charts will be removed because of an equal comparison to charts based on when the
            // session was started.
            try
            {
                // Idempotent. Nothing is written when the Production flag already matches
                // asProduction, though both display properties are raised either way.
                var channelFlags = (ChannelFlags)ChannelStatistic.ChannelStatistic.Flags;

                var hasProductionFlag = channelFlags.HasFlag(ChannelFlags.Production_Channel);
                
                if (asProduction)
                {
                    if (!hasProductionFlag)
                    {
                        ChannelStatistic.ChannelStatistic.Flags = ChannelEntity.Flags = (int)channelFlags | (int)ChannelFlags.Production_Channel;
                    }
                }
                else
                {  
                    if (hasProductionFlag)
                    {
                        channelFlags &= ~ChannelFlags.Production_Channel;
                        ChannelStatistic.ChannelStatistic.Flags = ChannelEntity.Flags = (int)channelFlags;                        
                    }
                }
                RaisePropertyChanged(ReflectionUtil.GetPropertyName((ChannelVm v) => v.FlagsString));
                RaisePropertyChanged(ReflectionUtil.GetPropertyName((ChannelVm v) => v.ChannelName));
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat(5445, "Failed to set channel flags: {0}", ex.GetExceptionChain(false));
            }
        }

        public string FlagsString
        {
            get
            {
                // Each known flag appends its label followed by ", ", and the last two characters
                // are trimmed. Example: Production plus Exclude gives "Production channel,
                // Excluded from alerting". Flags with no label here are not listed.
                var flagString = new StringBuilder();
                ChannelFlags flags = (ChannelFlags) ChannelStatistic.ChannelStatistic.Flags;

                if (flags.HasFlag(ChannelFlags.Production_Channel))
                {
                    flagString.Append("Production channel, ");
                }
                if (flags.HasFlag(ChannelFlags.Exclude_From_Email_Alerts))
                {
                    flagString.Append("Excluded from alerting, ");
                }
                if (flags.HasFlag(ChannelFlags.Include_Historical_Charts_In_Status_Email))
                {
                    flagString.Append("Historical charts included in status emails, ");
                }

                if (flagString.Length > 0)
                {
                    flagString.Remove(flagString.Length - 2, 2);                    
                    return flagString.ToString();
                }
                else
                {
                    return "No Flags Set";
                }
            }
        }


        /// <summary>
        /// Gets the device containing the Documentation plugin. This is a relative lookup that is dependent on the client message.
        /// </summary>
        public DeviceVm DocumentationDevice
        {
            get
            {
                // Looked up in the server's system channel by plugin class name and cached here
                // even when this is not the system channel. It throws when the server has no
                // system channel. A failed lookup is not cached, so it is retried on the next
                // read.
                if (m_DocumentationDevice == null)
                {
                    ChannelVm systemChannelVm = Tab.Group.Server.SystemChannel;
                    if (systemChannelVm == null)
                    {
                        throw new Exception("System channel not found when trying to access the documentation device");
                    }
                    var doumentationPlugin = typeof(DocumentationDevice).FullName;
                    m_DocumentationDevice = systemChannelVm.Devices.FirstOrDefault(d => d.DeviceEntity.Plugin.PluginClassName == doumentationPlugin);
                    // The documentation UI is built on first lookup, so the cached device already
                    // has a UI when it is returned.
                    if (m_DocumentationDevice != null)
                        m_DocumentationDevice.LoadDeviceUiDispatched();
                }
                return m_DocumentationDevice;
            }
        }

        public DeviceVm SystemSettingsDevice
        {
            get
            {
                // Same lookup and caching as DocumentationDevice, but only the configuration is
                // loaded, without forcing, instead of a UI.
                if (m_SystemSettingsDevice == null)
                {
                    ChannelVm systemChannelVm = Tab.Group.Server.SystemChannel;
                    if (systemChannelVm == null)
                    {
                        throw new Exception("System channel not found when trying to access the documentation device");
                    }
                    var systemPlugin = typeof(SystemDevice.SystemSettings.SystemDevice).FullName;
                    m_SystemSettingsDevice = systemChannelVm.Devices.FirstOrDefault(d => d.DeviceEntity.Plugin.PluginClassName == systemPlugin);
                    if (m_SystemSettingsDevice != null)
                        m_SystemSettingsDevice.LoadDeviceConfiguration(false); // Do not force reload. Work off of data in entity.
                }
                return m_SystemSettingsDevice;
            }
        }

        public DeviceVm ChangeHistoryDevice
        {
            get
            {
                // Same pattern for the change history device. Its configuration is loaded without
                // forcing on first lookup.
                if (m_ChangeHistoryDevice == null)
                {
                    ChannelVm systemChannelVm = Tab.Group.Server.SystemChannel;
                    if (systemChannelVm == null)
                    {
                        throw new Exception("System channel not found when trying to access the change history device");
                    }
                    var changeTackingPlugin = typeof(ChangeHistoryDevice).FullName;
                    m_ChangeHistoryDevice = systemChannelVm.Devices.FirstOrDefault(d => d.DeviceEntity.Plugin.PluginClassName == changeTackingPlugin);
                    if (m_ChangeHistoryDevice != null)
                        m_ChangeHistoryDevice.LoadDeviceConfiguration(false);
                }
                return m_ChangeHistoryDevice;
            }
        }

        public ICommand CopyChannelCommand
        {
            get
            {
                return m_CopyChannelCommand ??
                       (m_CopyChannelCommand =
                        new RelayCommand(p => CopyChannel(), p => true));
            }
        }


        private async void CopyChannel()
        {
            // An async void handler. It exports to a temp file and puts that path on the clipboard
            // as a file drop list. An empty path means the export failed and was already reported.
            string tmp = await CopyChannelInternal();
            if (String.IsNullOrEmpty(tmp)) return;
            Clipboard.SetFileDropList(new StringCollection(){tmp});
        }

        /// <summary>
        /// Exports this channel to a file in the local temp directory.
        /// </summary>
        /// <param name="excludeCustomDeviceAssemblies">If true, excludes custom device assemblies and the items in their string functions.</param>
        public async Task<string> ExportToFile(bool excludeCustomDeviceAssemblies = false)
        {
            // Returns the temp file path, or an empty string when the export failed.
            return await CopyChannelInternal(excludeCustomDeviceAssemblies);
        }

        /// <summary>
        /// Creates an export file in the local temp directory.
        /// </summary>
        /// <returns>The created file.</returns>
        private async Task<string> CopyChannelInternal(bool excludeCustomDeviceAssemblies = false)
        {
            // The progress bar is added for the length of the export and removed in finally, on
            // the dispatcher in the background.
            FrameworkElement pb = Tab.Group.Server.MainWindowVm.ProgressBars.AddWithReturn(MainWindowVm.CreateIndeterminateProgressBar());
            try
            {
                // The channel name is cleaned so it can be used as a file name.
                var fileName = this.ChannelName.CleanFileName();
                // The file is <cleaned name>_v14-<yyyy-MM-dd>.eldetor in the temp folder, so repeated
                // exports on the same day use the same path.
                string tmp = Path.Combine(Path.GetTempPath(), string.Format("{0}_v14-{1}.eldetor", fileName, DateTime.Now.Date.ToString("yyyy-MM-dd")));
                using (var zf = new ZipFile())
                {
                    // The tab and group names are stamped onto the entity so the exported file
                    // carries them.
                    ChannelEntity.TabName = this.Tab.TabEntity.Name;
                    ChannelEntity.GroupName = this.Tab.Group.GroupEntity.Name;
                    await ImportExport.ExportChannelToFile(Tab.Group.Server.ServerEntity.Name, ChannelEntity, zf, Tab.Group.Server.Proxy, 0, false, excludeCustomDeviceAssemblies);
                    // The zip is saved only after the export has filled it inside the using block,
                    // which then disposes the ZipFile.
                    zf.Save(tmp);
                }
                return tmp;
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
            finally
            {
                DispatchBackground(() => Tab.Group.Server.MainWindowVm.ProgressBars.Remove(pb));
            }
            // Reached only after the catch block has shown the error.
            return String.Empty;
        }

        #region Channel Diff

        public void RefreshImportBindings()
        {
            // CollidesWithExistingChannel is derived, so callers raise it by hand after changing
            // the import inputs it reads.
            RaisePropertyChanged(Util.GetPropertyName<ChannelVm>(c => c.CollidesWithExistingChannel));
        }
        /// <summary>
        /// Genrerates a diff between this channel and the argument channel, which should be a corresponding channel from the server.
        /// </summary>
        /// <param name="channelVm"></param>
        public void Diff(ChannelVm channelVm)
        {
            // A null argument does nothing and leaves HasDiffs unchanged. Otherwise it marks new
            // devices with an INSERT diff, text-diffs matched configurations with the server's as
            // the old text, detects removed devices, attaches property-level changes, and then
            // sets HasDiffs.
            if (channelVm == null)
            {
                return;
            }
            bool hasDiffs = false;

            // Set device diffs. (compares devices in this channel to the corresponding configuration in the argument channel.
            foreach (DeviceVm device in Devices.Where(d => d.Diffs == null || !d.Diffs.Any()).OrderBy(d => d.DeviceEntity.Sequence).ToList())
            {// Ignore devices that already have diffs (avoids working twice in foreach)
                // DeviceMatcher pairs this channel's device with one in the other channel. A null
                // result means the device exists only here.
                Device matchingDevice = DeviceMatcher.MatchDevice(device.DeviceEntity, ChannelEntity, channelVm.ChannelEntity);
                if (matchingDevice == null)
                {// This is a new device.
                    device.Diffs = new List<Diff>()
                    {
                        new Diff(Operation.INSERT, String.Empty)
                    };
                    continue;
                }
                device.Diffs = DeviceVm.Diff(matchingDevice.Configuration, device.DeviceEntity.Configuration);
                // Only non-EQUAL operations count, so a configuration with identical text gives a
                // diff list but no difference.
                hasDiffs = device.Diffs != null && device.Diffs.Any(d => d.Operation != Operation.EQUAL);
            }

            // Check to see if the target channel has additional devices.
            foreach (DeviceVm device in channelVm.Devices)
            {
                // A server-side device with no match here has been removed in this channel, which
                // counts as a difference.
                if (DeviceMatcher.MatchDevice(device.DeviceEntity, channelVm.ChannelEntity, ChannelEntity) == null)
                {
                    hasDiffs = true;
                    break;
                }
            }

            try
            {
                List<ChangeTrackingDetail> changes = ChannelDiffer.CompareChannels(ChannelEntity, channelVm.ChannelEntity, Server.Plugins.ToList());
                if (changes == null)
                {
                    return;
                }
                // Entries with an empty PropertyName are channel-wide and are dropped, leaving
                // only per-property changes.
                var channelMatchingChanges = changes.Where(p => !String.IsNullOrWhiteSpace(p.PropertyName)).ToList(); //Remove global property changes.
                foreach (DeviceVm device in channelVm.Devices.OrderBy(d => d.DeviceEntity.Sequence).ToList())
                {
                    Device snapshotDeviceEntity = DeviceMatcher.MatchDevice(device.DeviceEntity, channelVm.ChannelEntity, ChannelEntity);
                    // Wrappers are matched by entity reference, and a device whose PropChanges is
                    // already set is left alone, so repeated calls do not overwrite earlier
                    // results.
                    DeviceVm matchingDevice = this.Devices.FirstOrDefault(d => d.DeviceEntity == snapshotDeviceEntity);
                    if (matchingDevice == null || matchingDevice.PropChanges != null)
                    {
                        // Skip devices without a match or whose property changes were already set.
                        continue;
                    }
                    var devicePropChanges = channelMatchingChanges.Where(d => d.DeviceKey == device.DeviceKey).ToList();
                    matchingDevice.PropChangesException = String.Empty;
                    matchingDevice.PropChanges = devicePropChanges;
                }
            }
            catch (Exception ex)
            {
                string exceptionMessage = ex.GetExceptionChain(false);
                // When the comparison fails, every device here gets the error text instead of
                // property changes.
                Devices.ForEach(d => d.PropChangesException = exceptionMessage);
            }                

            if (!hasDiffs)
            { // recheck whether or not any device has diffs
                // When the loops above left hasDiffs false, the devices' own HasDiffs flags make
                // the final decision.
                hasDiffs = Devices.Any(d => d.HasDiffs);
            }

            HasDiffs = hasDiffs;
        }

        /// <summary>
        /// Indicates whether or not there are diffs between this channel and a server version.
        /// </summary>
        public bool HasDiffs
        {
            get { return m_HasDiffs; }
            set
            {
                if (m_HasDiffs != value)
                {
                    m_HasDiffs = value; 
                    RaisePropertyChanged(Util.GetPropertyName<ChannelVm>(c=>c.HasDiffs));
                }
            }
        }

        /// <summary>
        /// Gets or sets the matching channel (exists on this server). This is used by the UI.
        /// </summary>
        public ChannelVm MatchingChannel
        {
            get { return m_MatchingChannel; }
            set 
            {
                if (m_MatchingChannel != value)
                {
                    m_MatchingChannel = value;
                    RaisePropertyChanged(Util.GetPropertyName<ChannelVm>(c => c.MatchingChannel));
                }
            }
        }

        public bool ReplaceExistingChannel
        {
            get { return m_ReplaceExistingChannel; }
            set
            {
                if (m_ReplaceExistingChannel != value)
                {
                    m_ReplaceExistingChannel = value;
                    RaisePropertyChanged(Util.GetPropertyName<ChannelVm>(c=>c.ReplaceExistingChannel));
                }
            }
        }

        public Guid TargetChannelGroupKey
        {
            get { return m_TargetChannelGroupKey; }
            set
            {
                if (m_TargetChannelGroupKey != value)
                {
                    m_TargetChannelGroupKey = value;
                    RaisePropertyChanged(Util.GetPropertyName<ChannelVm>(c => c.TargetChannelGroupKey));
                    // CollidesWithExistingChannel depends on this key, so it is raised as well.
                    RaisePropertyChanged(Util.GetPropertyName<ChannelVm>(c => c.CollidesWithExistingChannel));
                }
            }
        }

        /// <summary>
        /// Used by the UI to see if this import channel collides with an exsting channel.
        /// </summary>
        public bool CollidesWithExistingChannel
        {
            get
            {
                // No collision without a matching channel. With one, a collision means the match
                // sits in the tab the import is aimed at.
                if (MatchingChannel == null)
                {
                    return false;
                }
                return MatchingChannel.ChannelGroupKey == TargetChannelGroupKey;
            }
        }

        public ICommand ShowChannelDiffCommand
        {
            get
            {
                return m_ShowChannelDiffCommand ??
                       (m_ShowChannelDiffCommand =
                        new RelayCommand(p => ShowChannelDiff(), p => true));
            }
        }

        private void ShowChannelDiff()
        {
            try
            {
                var dialog = new ChannelDiffDialog(this) { Owner = Application.Current.MainWindow };
                dialog.ShowDialog();
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
        }

        #endregion

        public ICommand ToggleMessageTotalsCommand
        {
            get
            {
                return m_ToggleMessageTotalsCommand ??
                       (m_ToggleMessageTotalsCommand =
                           new RelayCommand(p => Server.MainWindowVm.ShowMessageTotals = !Server.MainWindowVm.ShowMessageTotals, p => true));
            }
        }

        /// <summary>
        /// Merges this channel with the argument channel (matches devices on plugin and device name).
        /// </summary>
        /// <param name="mergeChannel">The channel to merge with (copy devices from).</param>
        /// <param name="replacementKeys">A dictionary of GUIDs to be replaced by another GUID (for instance this is used when importing channels).</param>
        /// <param name="removeMissingDevices">If true, this will delete any devices that exist in this channel that do not exist in the argument channel.</param>
        /// <returns>True if this channel was updated, otherwise false.</returns>
        public bool MergeWith(ChannelVm mergeChannel, Dictionary<Guid, Guid> replacementKeys = null, bool removeMissingDevices = true)
        {
            // For each incoming device: with no match, a new device is created; with a match but
            // ImportDevice off, only its Sequence is copied; otherwise the wrapper is restored or
            // the entity updated with its keys preserved. Devices with no counterpart in
            // mergeChannel are then removed, except queue devices. It returns true when devices
            // were added, restored, updated or removed.
            bool updated = false;
            foreach (DeviceVm device in mergeChannel.Devices)
            {
                Device matchingDeviceEntity = DeviceMatcher.MatchDevice(device.DeviceEntity, mergeChannel.ChannelEntity, this.ChannelEntity);
                if (matchingDeviceEntity == null)
                {// create a new device with the configuration of the sent device, matches the construction done by Channel.xaml & a modified configuration
                    Alrora.Share.DeviceStateInfo deviceState;
                    // The stats cache knows every device key on the server. A known key under a
                    // different channel would collide, so the incoming device gets a new Guid
                    // before it is copied.
                    if (Server.StatsCache.DeviceStates.TryGetValue(device.DeviceKey, out deviceState))
                    {
                        if (deviceState.ChannelKey != this.ChannelKey)
                        {// If the device already exists in the system.
                            // This changes the key on the incoming device itself, so the source
                            // channel also sees the new key.
                            device.DeviceEntity.DeviceKey = Guid.NewGuid();
                        }
                    }
                    var newDeviceEntity = new Device();
                    newDeviceEntity.UpdateFrom(device.DeviceEntity);
                    this.ChannelEntity.Devices.Add(newDeviceEntity);
                    this.Devices.Add(new DeviceVm(newDeviceEntity, this));

                    // Keys are replaced after the entity is in the channel, so both its factory
                    // and its configuration text are rewritten.
                    ReplaceDeviceKeys(newDeviceEntity, replacementKeys);
                    updated = true;
                }
                else if (!device.ImportDevice)
                {
                    // If a device doesn't import, simply update the sequence anyway.
                    matchingDeviceEntity.Sequence = device.DeviceEntity.Sequence;
                }
                else
                {
                    DeviceVm matchingDevice = this.Devices.FirstOrDefault(d => d.DeviceEntity == matchingDeviceEntity);
                    if (matchingDevice == null)
                    {
                        // A matched entity with no wrapper is wrapped again and undeleted, and
                        // then ResetDevice reloads its UI from the imported state.
                        DeviceVm addedDevice = Devices.AddWithReturn(new DeviceVm(matchingDeviceEntity, this));
                        matchingDeviceEntity.IsDeleted = false;
                        updated = true;
                        // This causes the device ui to be brought back in a loaded state. Since we're working off of the imported device, this is fine.
                        addedDevice.ResetDevice();
                    }
                    else
                    {
                        // UpdateFrom copies the incoming key and channel key too, so the existing
                        // ones are saved here and put back when the update reports a change.
                        Guid keepKey = matchingDeviceEntity.DeviceKey;
                        Guid keepChannelKey = matchingDeviceEntity.ChannelKey;
                        if (matchingDeviceEntity.UpdateFrom(device.DeviceEntity))
                        {
                            matchingDeviceEntity.DeviceKey = keepKey;
                            matchingDeviceEntity.ChannelKey = keepChannelKey;
                            ReplaceDeviceKeys(matchingDeviceEntity, replacementKeys);
                            matchingDevice.ResetDevice();
                        }
                    }
                }
            }
            if (!removeMissingDevices)
            {
                return updated;
            }
            // The removal pass runs only when removeMissingDevices is true. Queue devices are kept
            // with a warning dialog and do not set updated.
            foreach (DeviceVm device in Devices.ToList())
            {
                if (DeviceMatcher.MatchDevice(device.DeviceEntity, this.ChannelEntity, mergeChannel.ChannelEntity) == null)
                {
                    // If this is a queue device exclude that and give a warning.. This is not perfect, but a good start.
                    if (device.IsQueueDevice)
                    {
                        MessageDialog.Show(string.Format("Queue device with key '{0}' in channel '{1}' will not be removed. Queues must be manually removed.", device.DeviceKey, ChannelName), "Queue Removal Skipped", false, MessageDialogStyle.Ok, true);
                        continue;
                    }
                    this.Devices.Remove(device);
                    this.ChannelEntity.Devices.Remove(device.DeviceEntity);
                    updated = true;
                }
            }
            return updated;
        }

        private void ReplaceDeviceKeys(Device device, Dictionary<Guid, Guid> replacementKeys)
        {
            // A null or empty map does nothing. Otherwise the configuration factory is created
            // when missing, it gets its OnAfterImport hook, and the Configuration text then has
            // each old key replaced by its new key.
            if (replacementKeys == null || replacementKeys.Count == 0)
            {
                return;
            }
            if (device.DeviceConfigurationFactory == null)
            {
                device.DeviceConfigurationFactory = device.CreateConfigurationFactory(null);
            }
            // We have to call getdevice configuration to get the configuration string generated (so that we can replace the keys).
            if (device.DeviceConfigurationFactory != null)
            {
                device.DeviceConfigurationFactory.OnAfterImport(replacementKeys);
            }
            if (!String.IsNullOrEmpty(device.Configuration))
            {
                foreach (var key in replacementKeys)
                {
                    // Guid.ToString gives the hyphenated 36-character form, so only that form is
                    // replaced, ignoring case. Keys written in other forms, such as with braces,
                    // are left unchanged.
                    device.Configuration = device.Configuration.Replace(key.Key.ToString(), key.Value.ToString(), StringComparison.OrdinalIgnoreCase);
                }
            }
        }
        #endregion ICxManagementClient Members

        #region Overrides of Object

        /// <summary>
        ///     Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        ///     A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            // Returns the display name, including the [DEV] and {DELETED} suffixes.
            return ChannelName;
        }

        public Guid RepositoryKey
        {
            get
            {
                // Returns the group's RepositoryKey when the server lists that repository, and
                // Guid.Empty otherwise.
                var repo = Tab.Group.Server.Repositories.FirstOrDefault(qDb => qDb.RepositoryKey == Tab.Group.GroupEntity.RepositoryKey);
                return repo != null ? repo.RepositoryKey : Guid.Empty;
            }
        }

        #endregion
    }
}
