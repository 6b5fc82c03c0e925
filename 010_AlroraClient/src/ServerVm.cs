/*
 * Presents one server to the UI: it connects to it, loads its channels, exposes filtered views of
 * them, and holds the server's license state and the client's log counters. The constructor hooks
 * assembly resolution to this server and creates two timers that stay idle until LoadChannelsAsync
 * arms them. LoadChannelsAsync goes through ConnectionManager and stops early if there is no
 * connection or credentials are still pending; only after channels load does it refresh repository
 * views and arm the timers. The Channels container is built lazily with the "All" channel as its
 * first item, and three collection views filter it in different ways. License properties derive
 * from LicenseInfo, and setting it raises change notifications for all of them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Data.SqlTypes;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.PeerResolvers;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.MicroCharts;
using Alrora.Core;
using Alrora.License;
using Alrora.MessageViewers;
using Microsoft.Win32;
using Alrora.Share;
using Alrora.Share.Entity;
using Alrora.Share.Monitoring;
using Alrora.Share.Provisioning;
using WindowState = System.Windows.WindowState;

namespace Alrora.Client
{
    public partial class ServerVm : ViewModelBase
    {
        #region Data Members

        /// <summary>
        /// Queue of pending statistics updates; ConcurrentQueue lets different threads enqueue and
        /// dequeue without an outer lock.
        /// </summary>
        private readonly ConcurrentQueue<UpdateStatisticsRequest> m_StatsQueue = new ConcurrentQueue<UpdateStatisticsRequest>();
        /// <summary>
        /// Built in the constructor with only a callback, so it has an infinite due time and period
        /// and does not fire until LoadChannelsAsync calls Change on it.
        /// </summary>
        private readonly Timer m_WcfRegistrationTimer;
        /// <summary>
        /// Idle like the registration timer until LoadChannelsAsync arms it for a single run of
        /// NoStatsReceivedCheck.
        /// </summary>
        private readonly Timer m_NoStatsReceivedTimer;
        /// <summary>
        /// A new random value for each instance, so two view models for the same Windows user still
        /// get different UserKey values.
        /// </summary>
        private readonly Guid m_InstanceKey = Guid.NewGuid();
        private readonly object m_StatisticsLock = new object();
        private readonly object m_CategoryScannerLock = new object();
        private readonly object m_DummyLock = new object();
        private bool m_FileImportedAtStartup;
        /// <summary>
        /// Volatile, so a write on one thread is seen by reads on other threads without taking a
        /// lock.
        /// </summary>
        private volatile bool m_IsProcessingStats;
        /// <summary>
        /// Set while LoadChannelsAsync runs, so overlapping calls to it return at once.
        /// </summary>
        private bool m_IsChannelLoadInProgress;
        /// <summary>
        /// The scale starts at messages per hour.
        /// </summary>
        private MessageProcessingScale m_MsgProcScale = MessageProcessingScale.msg_hour;

        #endregion

        #region Construction

        /// <summary>
        /// Creates a new ServerVm that is the ViewModel for the specified entity.
        /// </summary>
        /// <param name="mainWindowVm">The MainWindowVm that is the view model for the application.</param>
        /// <param name="entity">The ServerEntity this object represents.</param>
        public ServerVm(MainWindowVm mainWindowVm, ServerEntity entity)
        {
            // Whenever the resolver cannot find an assembly locally, it asks this server for it;
            // the handler returns null unless the connection is up.
            AssemblyResolver.OnAssemblyLocationNotFound += ResolveAssemblyFromServer;

            // The Timer(callback) constructor leaves both timers dormant; they fire only after a
            // Change call with a finite due time.
            m_WcfRegistrationTimer = new Timer(CreateOrUpdateServerConnection);
            m_NoStatsReceivedTimer = new Timer(NoStatsReceivedCheck);
            ClientLogger.Register(this);

            MainWindowVm = mainWindowVm;
            m_ServerEntity = entity;
            GroupsView.CommitEdit();
        }

        /// <summary>
        /// Connects to the server, subscribes to events and loads channel data.  This method waits
        /// on a connection to the server.  If the user is prompted for credentials, the client
        /// will be notified when credentials have been accepted.
        /// </summary>
        public async Task LoadChannelsAsync()
        {
            try
            {
                // A second call made while a load is running returns here, and the first call
                // keeps going.
                if (m_IsChannelLoadInProgress) return;
                IsLoading = true;
                m_IsChannelLoadInProgress = true;
                LoadingText = $"Connecting to {ServerEntity.Name}...";

                // The connection attempt is awaited before anything reads
                // ConnectionManager.Connection below.
                await ConnectionManager.EstablishConnectionAsync(null, 100);

                // With no connection, or while credentials are awaited, the method ends without
                // loading channels and without arming either timer.
                if (ConnectionManager.Connection == null || WaitOnSecurityCredentials)
                {
                    return;
                }

                // Channels must finish loading before the repository views refresh and the timers
                // start, because both depend on loaded server data.
                await LoadChannelsInternalAsync();

                ApplicationServers.ForEach(a=>a.RepositoriesView.Refresh());
                // Due time 2500 ms and period Timeout.Infinite: each timer fires once, 2.5 seconds
                // from now.
                m_WcfRegistrationTimer.Change(2500, Timeout.Infinite);
                m_NoStatsReceivedTimer.Change(2500, Timeout.Infinite);
            }
            catch (Exception ex)
            {
                // Any failure, including one from the connection attempt, goes to an error dialog,
                // so callers awaiting this task never see an exception.
                DisplayErrorDialog(ex);
            }
            finally
            {
                // Runs on every exit, including the early returns, so the guard flag is cleared
                // after each call.
                m_IsChannelLoadInProgress = false;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the logger for channel messages.
        /// </summary>
        public ILogger Logger
        {
            get { return _Logger; }
        }

        /// <summary>
        /// Gets the MainWindowVm that is the view model for the application.
        /// </summary>
        public MainWindowVm MainWindowVm { get; private set; }

        /// <summary>
        /// Gets the service user.
        /// </summary>
        public string ServiceUser { get; private set; }

        private ObservableContainer<ChannelVm> m_Channels;

        /// <summary>
        /// Gets the container of ChannelVms displayed on the dashboard.
        /// </summary>
        public ObservableContainer<ChannelVm> Channels
        {
            get
            {
                // Created on first access through Dispatch. The lambda also assigns m_Channels
                // itself, so the field holds the same container that is returned. The "All"
                // channel is put in at creation, so it is always the first item.
                return m_Channels ??
                       (m_Channels =
                        Dispatch(
                            () =>
                                {
                                    var c = new ObservableContainer<ChannelVm> { AllChannel };
                                    m_Channels = c;
                                    return c;
                                }));
            }
        }

        /// <summary>
        /// Gets a snaphot of the channels.
        /// </summary>
        public List<Channel> ChannelsSnapshot
        {
            // Builds a new list on each access; it includes the "All" channel's entity because
            // that item is in Channels.
            get { return Channels.Select(c => c.ChannelEntity).ToList(); }
        }

        private ChannelVm m_AllChannel;

        /// <summary>
        /// Gets the channel that represent all channels.
        /// </summary>
        public ChannelVm AllChannel
        {
            get
            {
                // Built lazily with Channel.AllChannelKey and no flags; ChannelsView filters it
                // out by IsAllChannel, while ChannelsViewWithAll keeps it.
                return m_AllChannel ??
                       (m_AllChannel =
                        new ChannelVm(new Channel { Name = "All", ChannelKey = Channel.AllChannelKey, Flags = (int)ChannelFlags.None }, null));
            }
        }

        private ICollectionView m_ChannelsView;

        /// <summary>
        /// Gets the ChannelsVm as an ICollectionView.
        /// </summary>
        public ICollectionView ChannelsView
        {
            get
            {
                if (m_ChannelsView == null)
                {
                    // GetDefaultView returns the shared default view for Channels;
                    // ChannelsViewNoDeleted uses its own view, so the Filter and sort set here
                    // do not affect it.
                    m_ChannelsView = CollectionViewSource.GetDefaultView(Channels);
                    // Since the default view is shared, any binding that uses Channels directly
                    // also gets this sort and the filter below.
                    m_ChannelsView.SortDescriptions.Add(new SortDescription("ChannelName", ListSortDirection.Ascending));
                    // Hides system, summary and "All" channels, leaving only ordinary user
                    // channels.
                    m_ChannelsView.Filter =
                        c =>
                            {
                                var channel = (ChannelVm) c;
                                return !channel.ChannelEntity.IsSystemEntity
                                       && !channel.ChannelEntity.IsSummaryChannel
                                       && !channel.ChannelEntity.IsAllChannel;
                            };
                }
                return m_ChannelsView;
            }
        }

        private ICollectionView m_ChannelsViewNoDeleted;

        /// <summary>
        /// Gets the ChannelsViewNoDeleted.
        /// </summary>
        public ICollectionView ChannelsViewNoDeleted
        {
            get
            {
                if (m_ChannelsViewNoDeleted == null)
                {
                    // A separate ListCollectionView, so its filter is independent of the default
                    // view and of ChannelsViewWithAll.
                    m_ChannelsViewNoDeleted = new ListCollectionView(Channels);
                    m_ChannelsViewNoDeleted.Filter =
                        c =>
                            {
                                var channel = (ChannelVm)c;
                                // Keeps only channels whose tab belongs to DefaultGroupVm and that
                                // are not deleted, system, summary or "All". The filter runs again
                                // only when the collection changes or Refresh is called, so a
                                // later change to a channel's Tab or IsDeleted does not re-filter
                                // by itself.
                                return channel.Tab != null && channel.Tab.Group != null
                                       && channel.Tab.Group == DefaultGroupVm
                                       && !channel.ChannelEntity.IsDeleted
                                       && !channel.ChannelEntity.IsSystemEntity
                                       && !channel.ChannelEntity.IsSummaryChannel
                                       && !channel.ChannelEntity.IsAllChannel;
                            };
                }
                return m_ChannelsViewNoDeleted;
            }
        }

        private ICollectionView m_ChannelsViewWithAll;

        /// <summary>
        /// Gets the ChannelsVm as an ICollectionView.
        /// </summary>
        public ICollectionView ChannelsViewWithAll
        {
            get
            {
                if (m_ChannelsViewWithAll == null)
                {
                    m_ChannelsViewWithAll = new ListCollectionView(Channels);
                    // Sorting descending on a bool puts true first, so the "All" channel heads the
                    // list and the rest follow in name order, e.g. All, Billing, Orders.
                    m_ChannelsViewWithAll.SortDescriptions.Add(new SortDescription("ChannelEntity.IsAllChannel", ListSortDirection.Descending));
                    m_ChannelsViewWithAll.SortDescriptions.Add(new SortDescription("ChannelName", ListSortDirection.Ascending));
                    m_ChannelsViewWithAll.Filter =
                        c =>
                            {
                                var channel = (ChannelVm)c;
                                // System and summary channels are always hidden here, whatever the
                                // text filter says.
                                if (channel.ChannelEntity.IsSystemEntity || channel.ChannelEntity.IsSummaryChannel)
                                {
                                    return false;
                                }
                                // Case-insensitive substring match on the channel name: a filter
                                // of "ord" keeps "Orders" and "RECORDS" but hides "All". Empty or
                                // whitespace text keeps every remaining channel.
                                return
                                    String.IsNullOrWhiteSpace(ChannelsFilter)
                                    || channel.ChannelName.IndexOf(ChannelsFilter, StringComparison.InvariantCultureIgnoreCase)
                                       >= 0;
                            };
                }
                return m_ChannelsViewWithAll;
            }
        }

        private string m_ChannelsFilter;

        /// <summary>
        /// Gets or sets the ChannelsFilter.
        /// </summary>
        public string ChannelsFilter
        {
            get { return m_ChannelsFilter; }
            set
            {
                if (m_ChannelsFilter != value)
                {
                    m_ChannelsFilter = value;
                    RaisePropertyChanged("ChannelsFilter");
                    // Setting null still raises the change but skips Refresh, so the view keeps
                    // its last filtered result until something refreshes it.
                    if(m_ChannelsFilter == null) return;
                    ChannelsViewWithAll.Refresh();
                }
            }
        }

        private ConnectionManager m_ConnectionManager;

        /// <summary>
        /// Gets the connection manager for this server.
        /// </summary>
        public ConnectionManager ConnectionManager
        {
            // Created lazily and given this view model; all proxy and connection state flows
            // through this single instance.
            get { return m_ConnectionManager ?? (m_ConnectionManager = new ConnectionManager(this)); }
        }

        private readonly ServerEntity m_ServerEntity;

        /// <summary>
        /// Gets the underlying ServerEntity.
        /// </summary>
        public ServerEntity ServerEntity
        {
            get { return m_ServerEntity; }
        }

        /// <summary>
        /// Gets a helper object to communicate with the remote server.
        /// </summary>
        public IChannelServiceClient Proxy
        {
            // Read from ConnectionManager on each access instead of being cached, so callers
            // always get the current connection's methods.
            get { return ConnectionManager.ServiceMethods; }
        }

        /// <summary>
        /// Handler for the resolver's not-found event. It returns null when the server is not
        /// connected or the download yields nothing, which leaves resolution failed. Otherwise it
        /// asks the server for the one requested name and returns what
        /// AssemblyResolver.Instance.CacheAssembly returns for the first file.
        /// </summary>
        private string ResolveAssemblyFromServer(ResolveEventArgs args)
        {
            if (ConnectionManager.ConnectionState != ConnectionState.Connected)
            {
                return null;
            }

            AssemblyFile file = null;
            try
            {
                file =
                    Proxy.GetAssemblyFiles(new List<string> { args.Name }, true)
                         .FirstOrDefault();
            }
            catch (Exception ex)
            {
                // A ThreadAbortException is raised again automatically when the catch block ends,
                // so it is not logged; every other failure is logged and the method falls through
                // to return null.
                if (!(ex is System.Threading.ThreadAbortException))
                {
                    Logger.ErrorFormat(5277, "Failed to download assembly {0}: {1}", args.Name, ex.GetExceptionChain());
                }
            }

            if (file == null)
                return null;

            return AssemblyResolver.Instance.CacheAssembly(file);
        }

        private LicenseInfo m_LicenseInfo;

        /// <summary>
        /// Gets the license info for the server.
        /// </summary>
        public LicenseInfo LicenseInfo
        {
            get { return m_LicenseInfo; }

            private set
            {
                // Compared by reference: assigning the same object again raises no notifications.
                if (m_LicenseInfo != value)
                {
                    m_LicenseInfo = value;
                    RefreshLicenseUI();
                }
            }
        }

        /// <summary>
        /// Raises change notifications for LicenseInfo and every property derived from it, so bound
        /// views read them again together.
        /// </summary>
        private void RefreshLicenseUI()
        {
            RaisePropertyChanged("LicenseInfo");
            RaisePropertyChanged("IsTrial");
            RaisePropertyChanged("TrialDaysRemaining");
            RaisePropertyChanged("IsExpiringSoon");
            RaisePropertyChanged("LicenseFeatures");
        }


        public string LicenseFeatures
        {
            get
            {
                // Empty text when no license has been received yet.
                if (m_LicenseInfo == null) return String.Empty;
                return m_LicenseInfo.Features.ToString();
            }
        }

        /// <summary>
        /// Gets whether the trial days remaining is less than a certain number.
        /// </summary>
        public bool IsExpiringSoon
        {
            // With no license, TrialDaysRemaining returns 99, so this is false. An expired license
            // gives zero or a negative number, so this is true.
            get { return TrialDaysRemaining <= 30; }
        }

        /// <summary>
        /// Gets the days remaining on the server trial license.
        /// </summary>
        public int TrialDaysRemaining
        {
            get
            {
                if (LicenseInfo == null) return 99;
                // The cast truncates toward zero: 30.9 days left gives 30 (expiring soon), and
                // half a day past expiry gives 0.
                return (int)LicenseInfo.ExpiryDate.Subtract(DateTime.UtcNow).TotalDays;
            }
        }

        private RelayCommand m_ShowTrialInfoCommand;

        /// <summary>
        /// Shows a message box describing the current trial status.
        /// </summary>
        public ICommand ShowTrialInfoCommand
        {
            get
            {
                // Always executable; the command just calls ShowLicenseInfo.
                return m_ShowTrialInfoCommand ?? (m_ShowTrialInfoCommand = new RelayCommand(p =>
                    {
                        ShowLicenseInfo();
                    }, p => true));
            }
        }

        public void ShowLicenseInfo()
        {
            // Expects LicenseInfo to be set; the dialog shows its Summary text with a single OK
            // button.
            MessageDialog.Show(LicenseInfo.Summary, "License Info", false, MessageDialogStyle.Ok);
        }

        private RelayCommand m_UpgradeTrialInfoCommand;

        /// <summary>
        /// Will direct the user to the product webpage.
        /// </summary>
        public ICommand UpgradeTrialInfoCommand
        {
            get
            {
                return m_UpgradeTrialInfoCommand ?? (m_UpgradeTrialInfoCommand = new RelayCommand(p =>
                {
                    // Process.Start on a web address opens it with the system's default handler.
                    Process.Start("http://www.vendor.example/alrora/");
                }, p => true));
            }
        }

        /// <summary>
        /// Refreshes the license UI.
        /// </summary>
        public void RefreshLicenseInfo()
        {
            // Nothing changes here except that bindings read TrialDaysRemaining again, so it is
            // recalculated against the current UTC clock.
            RaisePropertyChanged("IsTrialBarVisible");
            RaisePropertyChanged("TrialDaysRemaining");
        }

        /// <summary>
        /// Gets the client alrora version.
        /// </summary>
        public string ClientVersion
        {
            // The version of the assembly that contains this view model, read on each access.
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        /// <summary>
        /// Returns whether the server has been modified and needs to be saved.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                // True if the system channel or any channel in any tab of any group is dirty; Any
                // stops at the first dirty channel it finds.
                var isDirty =
                    (SystemChannel != null && SystemChannel.IsDirty)
                        || Groups.Any(g => g.Tabs.Any(t => t.Channels.Any(c => c.IsDirty)));
                return isDirty;
            }
        }

        /// <summary>
        /// Gets a key that represents the current user environment and the ViewModel instance.
        /// </summary>
        public string UserKey
        {
            get { return String.Format(@"{0}\{1}\{2}", System.Environment.UserDomainName, System.Environment.UserName, m_InstanceKey); }
        }

        private ChannelVm m_SystemChannel;

        public ChannelVm SystemChannel
        {
            get { return m_SystemChannel; }
            set
            {
                if (m_SystemChannel != value)
                {
                    m_SystemChannel = value;
                    RaisePropertyChanged("SystemChannel");
                    // BeginEdit is called only when the new channel has no snapshot yet, so a
                    // channel already being edited keeps its existing snapshot.
                    if (m_SystemChannel != null && !m_SystemChannel.HasSnapshot)
                    {
                        m_SystemChannel.BeginEdit();
                    }
                }
            }
        }


        private bool m_WaitOnSecurityCredentials;

        /// <summary>
        /// Gets or sets whether the server is waiting on credentials.
        /// </summary>
        public bool WaitOnSecurityCredentials
        {
            get { return m_WaitOnSecurityCredentials; }
            set
            {
                if (m_WaitOnSecurityCredentials != value)
                {
                    // LoadChannelsAsync reads this after connecting and returns early while it is
                    // true.
                    m_WaitOnSecurityCredentials = value;
                    RaisePropertyChanged("WaitOnSecurityCredentials");
                }
            }
        }

        private int m_InfoCount;

        public int ClientInfoCount
        {
            get { return m_InfoCount; }
            set
            {
                if (m_InfoCount != value)
                {
                    m_InfoCount = value;
                    RaisePropertyChanged("ClientInfoCount");
                }
            }
        }

        private int m_WarnCount;

        public int ClientWarnCount
        {
            get { return m_WarnCount; }
            set
            {
                if (m_WarnCount != value)
                {
                    m_WarnCount = value;
                    RaisePropertyChanged("ClientWarnCount");
                }
            }
        }

        private int m_ErrorCount;

        public int ClientErrorCount
        {
            get { return m_ErrorCount; }
            set
            {
                if (m_ErrorCount != value)
                {
                    m_ErrorCount = value;
                    RaisePropertyChanged("ClientErrorCount");
                    // Keeps the combined count in step: 3 errors and 1 fatal give
                    // ClientErrorFatalCount 4.
                    ClientErrorFatalCount = ClientErrorCount + ClientFatalCount;
                }
            }
        }

        private int m_FatalCount;

        public int ClientFatalCount
        {
            get { return m_FatalCount; }
            set
            {
                if (m_FatalCount != value)
                {
                    m_FatalCount = value;
                    RaisePropertyChanged("ClientFatalCount");
                    // Same recalculation as in ClientErrorCount, so changing either source count
                    // updates the total.
                    ClientErrorFatalCount = ClientErrorCount + ClientFatalCount;
                }
            }
        }

        private int m_ErrorFatalCount;

        public int ClientErrorFatalCount
        {
            get { return m_ErrorFatalCount; }
            set
            {
                // Can be set directly, but the next change to ClientErrorCount or ClientFatalCount
                // overwrites it with their sum.
                if (m_ErrorFatalCount != value)
                {
                    m_ErrorFatalCount = value;
                    RaisePropertyChanged("ClientErrorFatalCount");
                }
            }
        }

        private bool m_EmailSettingsmMissing;

        public bool EmailSettingsMissing
        {
            get { return m_EmailSettingsmMissing; }
            set
            {
                if (m_EmailSettingsmMissing != value)
                {
                    m_EmailSettingsmMissing = value;
                    RaisePropertyChanged("EmailSettingsMissing");
                }
            }
        }

        private bool m_DatabaseBackupNotConfigured;

        public bool DatabaseBackupNotConfigured
        {
            get { return m_DatabaseBackupNotConfigured; }
            set
            {
                if (m_DatabaseBackupNotConfigured != value)
                {
                    m_DatabaseBackupNotConfigured = value;
                    RaisePropertyChanged("DatabaseBackupNotConfigured");
                }
            }
        }

        private string m_LoadingText;

        public string LoadingText
        {
            get { return m_LoadingText; }
            set
            {
                if (m_LoadingText != value)
                {
                    m_LoadingText = value;
                    RaisePropertyChanged("LoadingText");
                }
            }
        }

        private bool m_IsLoading;

        /// <summary>
        /// Gets whether the server is loading.
        /// </summary>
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

        private bool m_IsLoaded;

        /// <summary>
        /// Gets whether the server is loaded.
        /// </summary>
        public bool IsLoaded
        {
            get { return m_IsLoaded; }
            set
            {
                if (m_IsLoaded != value)
                {
                    m_IsLoaded = value;
                    RaisePropertyChanged("IsLoaded");
                }
            }
        }


        private InstallConfiguration m_InstallConfiguration;

        /// <summary>
        /// Gets or sets the InstallConfiguration.
        /// </summary>
        public InstallConfiguration InstallConfiguration
        {
            get { return m_InstallConfiguration; }
            set
            {
                // Raises no change notification, so bindings do not see a new value when it is
                // assigned.
                m_InstallConfiguration = value;
            }
        }

        private RelayCommand m_ImportCustomDeviceCommand;

        public ICommand ImportCustomDeviceCommand
        {
            get
            {
                // Runs ImportCustomDeviceAsync without awaiting it, and that method reports its
                // own failures. Only executable while the connection state is Connected.
                return m_ImportCustomDeviceCommand ??
                       (m_ImportCustomDeviceCommand =
                        new RelayCommand(
                            p => ImportCustomDeviceAsync(),
                            p => ConnectionManager.ConnectionState == ConnectionState.Connected));
            }
        }

        public async Task ImportCustomDeviceAsync()
        {
            try
            {
                // Several files can be chosen at once, because a plugin may need more than one
                // assembly.
                var diag = new Microsoft.Win32.OpenFileDialog
                {
                    Filter = "Custom Devices (*.dll, *.nupkg)| *.dll; *.nupkg",
                    Multiselect = true,
                    Title = "Select All Required Assemblies or a Nuget Package"
                };

                // ShowDialog returns a nullable bool; cancel or null ends the import.
                if (diag.ShowDialog() != true)
                {
                    return;
                }

                // If any selected file ends in .nupkg, the first such file goes to the package
                // manager and all other selected files are ignored. EndsWith here is
                // case-sensitive, so a name ending ".NUPKG" falls through to the assembly import.
                var nugetPackage = diag.FileNames.FirstOrDefault(f => f.EndsWith(".nupkg"));
                if (nugetPackage != null)
                {
                    var mgr = new PackageManagerDialogVm(this);
                    mgr.InstallLocalPackageFromFile(nugetPackage, true);
                    return;
                }

                // Without a package, every selected file is passed as a plugin assembly.
                await ImportPluginsAsync(diag.FileNames.ToList());
            }
            catch (Exception ex)
            {
                // Shows the full exception text, stack trace included, because the string is built
                // from ex itself.
                MessageDialog.Show(string.Format("Custom device import failed: {0}", ex), "Import Error", false, MessageDialogStyle.Ok);
            }
        }

        /// <summary>
        /// Re-syncs plugins so the new definition is in Plugins. When replaceExistingPlugins is
        /// false it stops there. Otherwise every device using pluginClassName is pointed at the new
        /// definition, and the changed channels are saved.
        /// </summary>
        public async Task OnAfterPluginImported(bool replaceExistingPlugins, string pluginClassName)
        {
            await SyncPluginsAsync();

            if (!replaceExistingPlugins)
            {
                return;
            }


            var newDef = Plugins.FirstOrDefault(d => d.PluginClassName == pluginClassName);
            if (newDef == null)
            {
                // Throws when the server has no definition with the class name just imported; no
                // channel has been changed by then.
                throw new Exception("New definition not found on the server.");
            }

            // ToList takes a copy, so saving channels inside the loop cannot change the sequence
            // being enumerated. System and summary channels are left out.
            foreach (var c in Channels.Where(c => !c.ChannelEntity.IsSystemEntity && !c.ChannelEntity.IsSummaryChannel).ToList())
            {
                // The dirty state is recorded before the devices change, so this loop can tell
                // which channels it made dirty.
                var dirty = c.IsDirty;
                foreach (var device in c.Devices.Where(d => d.DeviceEntity.Plugin.PluginClassName == pluginClassName))
                {
                    device.DeviceEntity.Plugin = newDef;
                }
                // Only channels that became dirty through this swap are saved. A channel that was
                // already dirty keeps its pending edits unsaved, with the new plugin definition
                // added to them.
                if (c.IsDirty && !dirty)
                {
                    // Saves run one at a time; if one throws, later channels are neither updated
                    // nor saved, and the exception reaches the caller.
                    await c.SaveChannelAsync(true);
                }
            }
        }

        private RelayCommand m_SubmitCredentialsCommand;

        #endregion

        #region Methods

        private bool m_WasDisconnected;

        private StatsCache m_StatsCache;

        private int m_ConnectionAttempts;
        
        /// <summary>
        /// Maps a group's Guid key to its view model; a Dictionary holds at most one entry for each
        /// key.
        /// </summary>
        private Dictionary<Guid, GroupVm> m_GroupsByKey;

        /// <summary>
        /// Maps a tab's Guid key to its view model, one entry per key.
        /// </summary>
        private Dictionary<Guid, TabVm> m_TabsByKey;

        #region Server Diagnostics

        private RelayCommand m_ShowServerDiagnosticsCommand;

        #endregion

        #region Authentication

        private IEncryption m_EncryptionProvider;

        #endregion

        #region ConfigServerCommands

        private RelayCommand m_ShowDeviceManagerCommand;

        private RelayCommand m_ShowPackageManagerCommand;

        private RelayCommand m_FocusSystemEmailSettingsCommand;

        private RelayCommand m_OpenLogFolderCommand;

        #endregion

        private SafeTracker<Plugin> m_Plugins;

        private SafeObservable<Cluster> m_Clusters;

        private ICollectionView m_ClustersView;

        private SafeTracker<ApplicationServer> m_ApplicationServers;

        private bool m_MultipleApplicationServersExist;
        
        #region Groups
        private bool m_MultipleGroupsExist;

        #endregion

        private ApplicationServer m_AllApplicationServer;

        private CompositeCollection m_ApplicationServersWithAll;

        private ICollectionView m_ApplicationServersView;

        private Repository m_AllRepository;

        private SafeObservable<Repository> m_Repositories;

        private Repository m_ConfigRepository;

        private SafeObservable<Repository> m_RepositoriesWithAll;

        private ICollectionView m_RepositoriesView;

        private ICollectionView m_RepositoriesWithAllView;

        private bool m_Over25Groups;

        private GroupVm m_AllGroup;

        private SafeTracker<GroupVm> m_Groups;

        private IEditableCollectionView m_GroupsView;

        private ListCollectionView m_GroupsForChangeTrackingView;

        private IEditableCollectionView m_GroupsWithoutDefaultView;

        private IEditableCollectionView m_GroupsWithChannelsView;

        private GroupVm m_DefaultGroupVm;

        private string m_EditGroupFilterString;

        private GroupVm m_SelectedGroup;

        #region Device Stuff

        /// <summary>
        /// The process responsible for scanning devices.
        /// </summary>
        private Share.PluginScanner m_CategoryScanner;

        /// <summary>
        /// The app domain created by a server to download and scan device assemblies.
        /// </summary>
        private AppDomain m_CategoryScannerAppDomain;

        /// <summary>
        /// The time the scanning app domain was created; DateTime defaults to DateTime.MinValue
        /// until it is assigned.
        /// </summary>
        private DateTime m_CatAppDomainCreated;

        private SafeObservable<DeviceDefinitionCategory> m_DefinitionCategories;

        private ICollectionView m_DefinitionCategoriesView;
        #endregion

        private SafeTracker<NugetRepository> m_NugetRepos;
        private NugetRepository m_SelectedNugetRepository;
        private IEditableCollectionView m_NugetReposView;

        private RelayCommand m_AddNugetRepoCommand;

        private RelayCommand m_RemoveNugetRepoCommand;

        #region Channel Operations

        private RelayCommand m_ShowChannelOperationsCommand;

        #endregion

        #region Repositories

        private RelayCommand m_AddRepositoryCommand;

        private RelayCommand m_AddExternalDatabaseCommand;

        #endregion



        private Alrora.DataLayer.Configuration<EnterpriseSettings> m_ServerConfiguration;

        private DatabaseConnectionParameters m_ConfigDatabaseConnectionParameters;

        private DatabaseConnectionParameters m_ConfigDatabaseElevatedConnectionParameters;

        private RelayCommand m_AddApplicationServerCommand;

        private RelayCommand m_SetElevatedCredentialsCommand;

        #region Bug Report

        private RelayCommand m_CreateBugReportCommand;

        #endregion


        private RelayCommand m_RefreshAppServersCommand;

        private bool m_IsAppServerRefreshRunning;

        private bool m_AutoRefreshTopologyTab;

        /// <summary>
        /// A System.Threading.Timer runs its callback on a thread-pool thread, not the UI thread.
        /// </summary>
        private Timer m_TopologyRefreshTimer;

        private RelayCommand m_LoadAllGroupsCommand;

        private bool m_IsLoadingAllGroups;

        private RelayCommand m_ReclaimDatabaseSpaceCommand;

        private RelayCommand m_CleanupDatabaseCommand;

        private bool m_IsCleaningDatabase;

        #region App Server Restart Commands

        private RelayCommand m_RestartAppServerCommand;

        private RelayCommand m_RestartAppServerAndPurgePluginsCommand;

        #endregion

        private RelayCommand m_AddTestGroupsCommand;

        private bool m_IsGroupCreationRunning;

        private RelayCommand m_ShowProcessInfoCommand;

        private List<DeviceImportSetting> m_DeviceImportSettings;

        private bool m_IsSelectedInConnectionUi;

        private RelayCommand m_ConnectCommand;

        private RelayCommand m_ConnectAndSelectCommand;

        #endregion

        #region Dashboard Properties

        private Dashboard m_Dashboard;

        private ChannelStatisticVm m_SelectedDashboardChannel;

        private bool m_FilterOnTopGroup;

        private IEditableCollectionView m_DashboardChannelsView;

        /// <summary>
        /// Like the other System.Threading.Timer fields, its callbacks run on thread-pool threads.
        /// </summary>
        private Timer m_DashboardRefreshTimer;

        private ICollectionView m_DashboardGroupsWithAllView;

        private string m_DashboardGroupFilter;

        private string m_DashboardFilterChannel;

        private List<string> m_DashboardStates;

        private TabVm m_DashboardSelectedTab;

        private GroupVm m_DashboardSelectedGroup;

        private ApplicationServer m_DashboardSelectedApplicationServer;

        /// <summary>
        /// Starts as "All", while the other dashboard filter strings start null.
        /// </summary>
        private string m_DashboardStateFilter = "All";

        private ChannelsDashboardView m_SelectedDashboardView;

        private string m_DashboardFilterErrorsLast30Min;

        private string m_DashboardFilterLastError;

        private string m_DashboardFilterQueued;

        /// <summary>
        /// Starts false, so test channels are shown on the dashboard until this is set.
        /// </summary>
        private bool m_DashboardHideTestChannels;

        #region Dashboard Visibility Filtering commands

        private RelayCommand m_ToggleTestChannelsCommand;

        #endregion

        private string m_DashboardFilterProcessed;

        private string m_DashboardFilterErrored;

        private string m_DashboardFilterFiltered;

        private string m_DashboardFilterTotalMessages;

        private RelayCommand m_ToggleChartVisibilityCommand;

        


        #region Chart Visibility Filtering commands

        private RelayCommand m_ShowHistoricalChartCommand;

        #endregion

        #region Dashboard UI Actions

        private RelayCommand m_ToggleDashboardGroupFilteringCommand;

        private RelayCommand m_ExportDashboardCommand;
        
        #endregion

        #endregion
    }
}
