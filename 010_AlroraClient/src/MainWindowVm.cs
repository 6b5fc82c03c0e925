/*
 * Runs the client's main window. At startup it resets the working directory and handles the
 * /flushplugins and /startupDelay switches. It then registers the service providers, upgrades the
 * user settings and builds the server list, selecting a default or command-line server. Each
 * server's channel collection is merged into one Channels container, which the search, device
 * lookup and shutdown code all walk. The current selection runs from SelectedServer through its
 * group, tab and channel to a device, while the PrimarySelection/SystemSelection pair picks the
 * active pane and records navigation history. Keyboard shortcuts, a text search over the selected
 * server's statistics cache and OnClose, which saves or unlocks channels and can relaunch the
 * client, all work from that state.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xaml;
using Alrora.Core;
using Alrora.Device;
using Alrora.License;
using Alrora.MessageViewers;
using Alrora.Share;
using Alrora.Share.Entity;
using Alrora.Share.Logger;
using HL7Spy.Profile;
using Microsoft.Win32;
namespace Alrora.Client {
/// <summary>
/// The View Model for the Main Window.  This is the entry point for the ClientApp.
/// </summary>
public class MainWindowVm : ViewModelBase, ILicenseInfoProvider
{
    /// <summary>
    /// Shared by every instance and passed to the base class as its dispatch logger. The numeric
    /// first argument to each log call is passed through unchanged.
    /// </summary>
    private static readonly ILogger Logger = LogManager.GetLogger("MainWindowVm");

    #region Constructors

    /// <summary>
    /// Used alone, this constructor leaves MainWindow and StartArgs null, so NavigationCollection,
    /// RunNewClientApp and command-line server parsing must not run on such an instance. The
    /// startup constructor chains here first so DispatchLogger is set before anything else.
    /// </summary>
    public MainWindowVm()
    {
        // Set the dispatch logger (would be nice if WPFDispatchObject had this settable in the base constructor and defaulted to <App Lifetime>.Logger)
        DispatchLogger = Logger;
    }

    /// <summary>
    /// Primary entry into the WPF application.  Responsible for setting up the logger,
    /// shutdown events, and arguments.
    /// </summary>
    /// <param name="mainWindow">MainWindow</param>
    /// <param name="e">StartupEventArgs</param>
    public MainWindowVm(MainWindow mainWindow, StartupEventArgs e)
        : this()
    {
        // MainWindow supplies the restart flags read in OnClose and CreateVSTemplate, and the
        // dispatcher used by NavigationCollection.
        m_MainWindow = mainWindow;

        // Set the current working directory back to the installation directory.  If we have is set to
        // something else (like a network share) then assemblies will fail to load
        var installDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        // GetDirectoryName returns null for a root or empty path, and in that case the current
        // directory is left as it was.
        if (installDir != null) { Environment.CurrentDirectory = installDir; }

        // Kept so LoadServers can hand the raw arguments to ServerEntity.FromCommandLine. Both
        // switch checks below also read them and are case-insensitive, so "/FLUSHPLUGINS" counts
        // the same as "/flushplugins".
        m_StartArgs = e;

        // Start purging any assemblies marked old
        Task.Run(() => AssemblyResolver.PurgeAssembliesMarkedOld());

        // Check for command-line option to completely flush the pluginCache directory.
        if (e.Args.Any(a => String.Compare("/flushplugins", a, StringComparison.OrdinalIgnoreCase) == 0))
        {
            // These three cleanups run on the startup thread, before message viewers are scanned
            // and before any server is created, so later loading starts from an emptied plugin
            // cache.
            AssemblyResolver.Instance.PurgePluginFolder();
            AssemblyResolver.Instance.CleanupTempDirectories();
            AssemblyResolver.Instance.PurgeReflectionData();
        }

        // Check for command-line "/startupDelay" argument
        if (e.Args.Any(a => String.Compare("/startupDelay", a, StringComparison.OrdinalIgnoreCase) == 0))
        {
            // Blocks the constructing thread for five seconds before providers, title, settings
            // and servers are set up. RunNewClientApp passes this switch when
            // MainWindow.RestartWithDelay is set.
            Thread.Sleep(5000);
        }

        // Background start scanning for message viewers during initializtion
        Task.Run(() => ScanMessageViewers());

        // The order matters. Providers are registered before any ServerVm exists, and
        // UpgradeUserSettings runs before LoadServers, so the saved server list is read only after
        // the settings upgrade has been applied. SetTitle runs while IsInAdminMode is still false.
        RegisterServiceProviders();
        SetTitle();
        UpgradeUserSettings();
        LoadServers();
    }

    /// <summary>
    /// If we've just upgraded to a new client version, go ahead and upgrade all user settings.  This should preserve
    /// any previously saved settings made by older versions.
    /// </summary>
    private void UpgradeUserSettings()
    {
        // The running assembly's full four-part version string is passed in, so the upgrade is
        // keyed on the exact build and not just on major.minor.
        ClientSettings.Upgrade(Assembly.GetExecutingAssembly().GetName().Version.ToString());
    }

    /// <summary>
    /// Set partway through OnClose, after the save/discard dialog has been passed but before server
    /// connections are closed. If the user cancels, it stays false.
    /// </summary>
    public bool IsAppClosing { get; private set; }
    /// <summary>
    /// Called while the window is closing. Setting e.Cancel keeps the application open. Dirty
    /// channels go through a Yes/No/Cancel prompt, channels that are only locked are unlocked,
    /// connections are closed, the selected device and a zero shutdown value are saved, and a new
    /// client can be started.
    /// </summary>
    public void OnClose(CancelEventArgs e)
    {
        // Any exception in here is logged as a warning and never cancels the close, so a failing
        // save or unlock does not keep the window open.
        try
        {
            // Find any channels in the Dirty state and still checked out by my client
            var dirtyNotSaving = Channels.Where(c => c.IsDirty && !c.IsSaving).ToList();
            // Find any other channel tabs that still have channels checked out to this client
            var notDirtyNotSaving = Channels.Where(c => c.IsLockedByMe && !c.IsSaving).Except(dirtyNotSaving);
            // The second query is built with Where/Except and only runs when enumerated below.
            // That happens after this dialog's saves or unlocks, and it never includes a channel
            // from the dirty list.
            if (dirtyNotSaving.Any())
            {
                // The prompt appears only if at least one dirty channel is not already saving.
                // Channels saving at that moment are left out of both lists.
                var result = MessageBox.Show("Save channel changes?\n\nYes: Save & Close\nNo: Discard & Close\nCancel: Return to Application",
                    "Unsaved Changes Detected", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

                switch (result)
                {
                    case MessageBoxResult.Yes:
                        // Yes saves each dirty channel synchronously, one after another, before
                        // the window goes on closing.
                        foreach (var chnl in dirtyNotSaving) { chnl.SaveChannelSync(false); }
                        break;
                    case MessageBoxResult.No:
                        // No discards the edits and releases each lock with a blocking proxy call
                        // that uses the owning server's user key. The remaining locked channels
                        // below are released with the async call instead.
                        foreach (var chnl in dirtyNotSaving) { chnl.Server.Proxy.UpdateChannelLock(new ChannelLockRequest(LockState.Unlock, chnl.ChannelKey, chnl.Tab.Group.Server.UserKey)); }
                        break;
                    case MessageBoxResult.Cancel:
                        // Cancel returns before anything else happens: no locks are released, no
                        // connections are closed, no settings are written and no restart is
                        // started.
                        e.Cancel = true;
                        ShowRestartOverlay = false;
                        return;
                }
            }

            // Release all remaining locked channels
            notDirtyNotSaving.ForEach(chnl => chnl.Server.Proxy.UpdateChannelLockAsync(new ChannelLockRequest(LockState.Unlock, chnl.ChannelKey, chnl.Tab.Group.Server.UserKey)));

            // From here on the application is treated as closing.
            IsAppClosing = true;
            // Each server is closed inside its own try, so one failing connection does not stop
            // the rest from closing.
            foreach (var server in Servers)
            {
                try
                {
                    server.ConnectionManager.CloseConnection();
                }
                catch { /* ignored */ }
            }

            // If a device is selected, store its device key in the overall settings.
            if (SelectedServer != null && SelectedServer.SelectedGroup != null && SelectedServer.SelectedGroup.SelectedTab != null
                && SelectedServer.SelectedGroup.SelectedTab.SelectedChannel != null && SelectedServer.SelectedGroup.SelectedTab.SelectedChannel.SelectedDevice != null)
            {
                ClientSettings.SetStartupDevice(SelectedServer.SelectedGroup.SelectedTab.SelectedChannel.SelectedDevice.DeviceKey);
            }
            // Clear the shutdown value to zero in case our process fails into a hard crash or forced kill.  This can potentially be checked
            // by a service wrapper to restart the application
            ClientSettings.SetShutdownValue(0);
            // The new process is started at the end of OnClose, after locks, connections and
            // settings have been handled.
            if (MainWindow.ShouldRestartClientOnExit)
            {
                RunNewClientApp();
            }
        }
        catch (Exception ex)
        {
            // The exception is logged, and the window still closes because e.Cancel was not set on
            // this path.
            Logger.WarnFormat(5204, "Client encountered errors during shutdown: {0}", ex);
        }
    }

    /// <summary>
    /// Builds the relaunch command from MainWindow's restart flags. For example,
    /// SelectDeviceOnRestart set plus RestartWithDelay and RestartWithPluginFlush gives
    /// "/device={guid} /startupdelay /flushplugins". With only the delay flag it gives "
    /// /startupdelay", because += on a null string starts from an empty one.
    /// </summary>
    private void RunNewClientApp()
    {
        var processInfo = new ProcessStartInfo(Assembly.GetExecutingAssembly().Location);
        if (MainWindow.SelectDeviceOnRestart != Guid.Empty)
            processInfo.Arguments = String.Format("/device={0}", MainWindow.SelectDeviceOnRestart);
        // The "runas" verb asks Windows to start the new process elevated. It is used when the
        // current process already runs as local admin, or when an elevated restart was requested,
        // as CreateVSTemplate does.
        if (WPFHelpers.IsRunningAsLocalAdmin() || MainWindow.RestartWithAdminPriviliges)
            processInfo.Verb = "runas";
        if (MainWindow.RestartWithDelay)
            processInfo.Arguments += " /startupdelay";
        if (MainWindow.RestartWithPluginFlush)
            processInfo.Arguments += " /flushplugins";

        Process.Start(processInfo);
    }

    /// <summary>
    /// Registers one instance per interface. The instance registered as ILicenseInfoProvider is
    /// this view model, so license lookups always follow whichever server is currently selected
    /// (see LicenseInfo).
    /// </summary>
    private void RegisterServiceProviders()
    {
        Initializer.RegisterSingle<IProxyHost> (ServerMethodsProvider);
        Initializer.RegisterSingle<IExpressionEvaluatorControlProvider>(new ExpressionControlProvider());
        Initializer.RegisterSingle<IEmailService>(new Alrora.Client.ServiceProviders.EmailProvider());
        Initializer.RegisterSingle<IZipService>(new ZipProvider());
        Initializer.RegisterSingle<ILicenseInfoProvider>(this);
        Initializer.RegisterSingle<Alrora.Core.IDeviceStatusProvider>(new DummyDeviceStatusProvider());
    }

    #endregion

    #region Fields

    /// <summary>
    /// Readonly and only set by the startup constructor. It stays null on the parameterless path.
    /// </summary>
    private readonly StartupEventArgs m_StartArgs = null;
    private readonly MainWindow m_MainWindow = null;
    private string m_Title = "Alrora";
    /// <summary>
    /// A public delegate field, not an event. SelectedServer's setter calls it after raising its
    /// change notifications, whenever the selection actually changes, including to null.
    /// </summary>
    public EventHandler<EventArgs> OnSelectedServerChanged;
    private ServerMethodsProvider m_ServerMethodsProvider;
    private SafeTracker<ServerVm> m_Servers;
    private IEditableCollectionView m_ServersView;
    private ServerVm m_SelectedServer;
    private string m_ServerFilter;
    private bool? m_ShowMessageTotals;
    /// <summary>
    /// Holds every server's Channels collection, kept in step by the Servers CollectionChanged
    /// handler.
    /// </summary>
    private ObservableContainer<ChannelVm> m_Channels;
    private bool m_ShowRestartOverlay;
    /// <summary>
    /// This is used to store whether or not the Device Area should
    /// render as a flyout.
    /// </summary>
    private bool m_IsDeviceAreaFloating;
    private bool m_IsInAdminMode;

    private RelayCommand m_EditServerConnectionsCommand;
    private RelayCommand m_LaunchNewDeviceTemplate;
    private RelayCommand m_LaunchHl7Spy;
    private RelayCommand m_LaunchHl7SchemaViewer;
    private List<string> m_Hl7Schemas;
    private List<HL7SchemaConfiguration> m_BuiltInSchemas;
    private string m_GroupFilter;
    /// <summary>
    /// The field initializers set the starting pane without going through the setters, so at
    /// construction no Is*Selected flag is set, no auto-refresh is touched and nothing is recorded
    /// in navigation.
    /// </summary>
    private PrimarySelection m_PrimarySelection = PrimarySelection.RightBar;
    private SystemSelection m_SystemSelection = SystemSelection.Dashboards;
    private bool m_IsSearchSelected;
    private bool m_IsEventsSelected;
    private bool m_IsServersSelected;
    private bool m_IsDashboardsSelected;
    private bool m_IsGroupsSelected;
    private bool m_IsConfigSelected;
    private SafeTracker<ChannelVm> m_SearchResults;
    private string m_SearchText;
    private string m_SearchTextTopBar;
    private RelayCommand m_ClearSearchResultsCommand;
    private RelayCommand m_ToggleDevChannelsInSearchCommand;
    /// <summary>
    /// Dev channels are included by default. When false, SearchChannels keeps only channels flagged
    /// Production_Channel.
    /// </summary>
    private bool m_IncludeDevChannelsInSearch = true;
    private List<SearchResult> m_ChannelSearchResults;
    private EventViewerViewModel m_EventsVm = null;

    private GroupsUiVm m_GroupsUiVm;
    private ServersUiVm m_ServersUiVm;
    private ConfigUiVm m_ConfigUiVm;
    private SafeObservable<FrameworkElement> m_ProgressBars;
    private NavigationCollection m_NavigationCollection;


    #endregion

    #region Properties

    #region Server Selection and Creation
    public ServerMethodsProvider ServerMethodsProvider
    {
        // Created on first read, bound to this view model and its dispatcher.
        // RegisterServiceProviders reads it, so it exists before any server is loaded.
        get { return m_ServerMethodsProvider ?? (m_ServerMethodsProvider = new ServerMethodsProvider(this, Dispatcher)); }
    }

    /// <summary>
    /// Created lazily on this object's dispatcher. Any read, including those in LoadServers and
    /// OnClose, goes through this getter, so the change handler is always attached before the first
    /// server is added.
    /// </summary>
    public SafeTracker<ServerVm> Servers
    {
        get
        {
            if (m_Servers == null)
            {
                m_Servers = SafeTracker<ServerVm>.CreateSafeTracker(Dispatcher);
                m_Servers.CollectionChanged += (o, e) =>
                                                         {
                                                             // Adding a server adds its channel collection to the
                                                             // aggregate Channels container, and removing the
                                                             // server removes that collection. FindDeviceVm,
                                                             // OnClose and the search fallback then see channels
                                                             // from every loaded server at once.
                                                             if (e.Action == NotifyCollectionChangedAction.Add)
                                                             {
                                                                 foreach (ServerVm server in e.NewItems.Cast<ServerVm>())
                                                                 {
                                                                     Channels.AddCollection(server.Channels);
                                                                 }
                                                             }
                                                             else if (e.Action == NotifyCollectionChangedAction.Remove)
                                                             {
                                                                 foreach (ServerVm server in e.OldItems.Cast<ServerVm>())
                                                                 {
                                                                     Channels.RemoveCollection(server.Channels);
                                                                 }
                                                             }
                                                         };
            }
            return m_Servers;
        }
    }

    /// <summary>
    /// A sorted, filtered view over Servers for binding. It is built once, and ServerFilter's
    /// setter refreshes it whenever the filter text changes.
    /// </summary>
    public IEditableCollectionView ServersView
    {
        get
        {
            if (m_ServersView == null)
            {
                ListCollectionView view = new ListCollectionView(Servers);
                view.SortDescriptions.Add(new SortDescription("ServerEntity.Name", ListSortDirection.Ascending));
                // A blank or whitespace filter shows every server. Otherwise the filter is a
                // case-insensitive substring match on NameAndHost, so "prod" matches a server
                // whose name or host contains "Prod".
                view.Filter = s =>
                                  {
                                      ServerVm server = (ServerVm)s;
                                      if (string.IsNullOrWhiteSpace(ServerFilter)) { return true; }
                                      // Match Friendly Names
                                      return server.ServerEntity.NameAndHost.IndexOf(ServerFilter, 0, StringComparison.InvariantCultureIgnoreCase) >= 0;
                                  };
                m_ServersView = view;
            }
            return m_ServersView;
        }
    }

    #endregion SelectedServer
    /// <summary>
    /// Changing the selection raises change notices for both SelectedServer and CurrentDevice, then
    /// calls OnSelectedServerChanged. Assigning the same server again does nothing.
    /// </summary>
    public ServerVm SelectedServer
    {
        get { return m_SelectedServer; }
        set
        {
            if (m_SelectedServer != value)
            {
                m_SelectedServer = value;
                RaisePropertyChanged("SelectedServer");
                RaisePropertyChanged("CurrentDevice");
                if (OnSelectedServerChanged != null)
                {
                    OnSelectedServerChanged(this, new EventArgs());
                }
                if (SelectedServer == null)
                    return;
                // A server that is not loaded starts loading its channels asynchronously, and its
                // group is chosen elsewhere. A server that is already loaded gets its default
                // group only when no group is selected yet.
                if (!SelectedServer.IsLoaded)
                {
                    SelectedServer.LoadChannelsAsync();
                }
                else
                {
                    if (SelectedServer.SelectedGroup == null)
                        SelectedServer.SelectedGroup = SelectedServer.DefaultGroupVm;
                }
            }
        }
    }

    public string ServerFilter
    {
        get { return m_ServerFilter; }
        set
        {
            if (m_ServerFilter != value)
            {
                m_ServerFilter = value;
                RaisePropertyChanged("ServerFilter");
                ((ListCollectionView)ServersView).Refresh();
            }
        }
    }

    /// <summary>
    /// Builds the server list from saved settings. It adds a localhost entry when none are saved,
    /// rewrites ports for entries pointing at this machine when an install configuration is found,
    /// and appends any server given on the command line, which then becomes the selection.
    /// </summary>
    private void LoadServers()
    {
        var serverEntities = new List<ServerEntity>();
        try
        {
            // A failure reading the saved servers is ignored, and the method goes on as if none
            // were saved, so the localhost default below is created.
            var entities = ClientSettings.GetServerEntities();
            if (entities != null)
                serverEntities = entities;
        }
        catch {/* intentionally quashed */ }

        InstallConfiguration installConfig = null;

        // Check to see if we're running on the same host as the Server and try to pull up that instance's installConfiguration
        try { installConfig = InstallConfigurationFactory.GetConfiguration(); }
        catch { /* intentionally quashed */ }

        // Create a default "localhost" server entry if nothing already exists
        if (!serverEntities.Any())
        {
            serverEntities.Add(new ServerEntity
                {
                    Host = "localhost",
                    Port = installConfig == null ? 8081.ToString(CultureInfo.InvariantCulture) : installConfig.AlroraServicePrimaryPort.ToString(CultureInfo.InvariantCulture),
                    Name = "AlroraV14",
                    DefaultUser = String.Format("{0}\\{1}", Environment.UserDomainName, Environment.UserName),
                    IsDefault = true
                });
        }
        else if (installConfig != null)
        {
            // Runs only when saved entries exist and this machine has a local install. Those
            // entries may point at this machine by IP, name or loopback, so their ports are
            // replaced by the installed service port.
            var hostEntry = Dns.GetHostEntry(Environment.MachineName);
            var ipV4Addresses = hostEntry.AddressList.Where(a => a.AddressFamily == AddressFamily.InterNetwork);
            var servers = serverEntities.Where(s => s.Host != null && ipV4Addresses.Any(e => e != null && e.ToString() == s.Host || String.Compare(s.Host, Environment.MachineName, StringComparison.OrdinalIgnoreCase) == 0 || s.Host.ToLowerInvariant() == "localhost" || s.Host == "127.0.0.1"));
            foreach (var server in servers) { server.Port = installConfig.AlroraServicePrimaryPort.ToString(CultureInfo.InvariantCulture); }
        }

        foreach (var entity in serverEntities)
        {
            // Each add fires the Servers change handler, which merges the new server's channel
            // collection into Channels.
            Servers.Add(new ServerVm(this, entity));
        }

        // Default to the first server specified or the one marked IsDefault
        var selectedServer = Servers.FirstOrDefault(s => s.ServerEntity.IsDefault) ?? Servers.FirstOrDefault();

        // Check to see if the server was specified from the command-line
        try
        {
            // The command-line server is added alongside the saved ones, even if an entry for
            // the same host exists. It becomes the selected server. A port that is not a number
            // throws, the catch drops the command-line server, and the default selection stays.
            var newServer = ServerEntity.FromCommandLine(m_StartArgs.Args);
            if (newServer != null)
            {
                // This only extends the local list. Nothing in this method writes the list back to
                // ClientSettings.
                serverEntities.Add(newServer);
                var vm = new ServerVm(this, newServer);
                Servers.Add(vm);

                selectedServer = vm;
            }
        }
        catch (Exception ex)
        {
            Logger.ErrorFormat(5448, "Failed to launch with command-line args: {0}", ex.GetExceptionChain());
        }
        // Assigning through the property is what starts the first channel load, or default group
        // selection, for the chosen server. A null value leaves nothing selected.
        SelectedServer = selectedServer;
    }

    /// <summary>
    /// Only major, minor and build are shown. For version 14.2.310 with neither flag, the title is
    /// " Alrora  - v14.2.310". With admin mode on and an elevated process, it is "&lt;Admin
    /// Mode&gt; Alrora (Administrator) - v14.2.310".
    /// </summary>
    private void SetTitle()
    {
        var version = Assembly.GetExecutingAssembly().GetName().Version;
        Title = String.Format("{0} Alrora {1} - v{2}.{3}.{4}",
            IsInAdminMode ? "<Admin Mode>" : "",
            WPFHelpers.IsRunningAsLocalAdmin() ? "(Administrator)" : "",
            version.Major, version.Minor, version.Build);
    }

    /// <summary>
    /// Raises a change notice only when the text actually differs.
    /// </summary>
    public string Title { get { return m_Title; } set { if (m_Title != value) { m_Title = value; RaisePropertyChanged("Title"); } } }

    /// <summary>
    /// Runs on a thread-pool task started by the constructor. It clears "*.old" files, loads every
    /// DLL in the MessageViewers folder, and for each type implementing IMessageViewer creates an
    /// instance on the dispatcher and adds it to MessageViewerFactory.ExternalViewers.
    /// </summary>
    private void ScanMessageViewers()
    {
        try
        {
            // create the viewers directory if it doesn't exist
            var viewerPath = Path.Combine(AssemblyResolver.RootDirectory, "MessageViewers");
            if (!Directory.Exists(viewerPath))
            {
                Directory.CreateDirectory(viewerPath);
            }

            // Purge any old assemblies that are marked old before
            var oldAssemblies = Directory.GetFiles(viewerPath, "*.old");
            // A file that cannot be deleted is skipped and left for a later scan.
            foreach (var old in oldAssemblies) { try { File.Delete(old); } catch { /* We'll try again later */ } }

            if (!Directory.Exists(viewerPath))
                return;

            // There can never be a move operation going on since this IO is always executed under a lock so
            // this directory really should be safe without any need to copy the files.
            var files = Directory.GetFiles(viewerPath, "*.dll");

            foreach (var file in files)
            {
                try
                {
                    // Each file has its own try, so one bad DLL is logged and the scan goes on
                    // with the next file.
                    var assembly = Assembly.LoadFrom(file);
                    if (assembly == null) { continue; }

                    foreach (var type in assembly.GetTypes())
                    {
                        try
                        {
                            // Verify that the type implements IMessageViewer
                            // and create it.
                            if (type.GetInterfaces().Any(i => string.Compare(i.FullName, "Alrora.Core.IMessageViewer", StringComparison.InvariantCultureIgnoreCase) == 0))
                            {
                                // Only the instance creation and the list add are posted to the
                                // dispatcher. GetTypes and the interface checks stay on the
                                // background thread. A null instance is not added.
                                DispatchBackground(() =>
                                {
                                    try
                                    {
                                        var viewer = assembly.CreateInstance(type.FullName);
                                        if (viewer != null) { MessageViewerFactory.ExternalViewers.Add(viewer as IMessageViewer); }
                                    }
                                    catch { /* intentionally quashed */ }
                                });
                            }
                        }
                        catch { /* Intentionally quashed */ }
                    }
                }
                catch (Exception ex)
                {
                    Logger.ErrorFormat(5275, "Failed during message viewer scan on file {0}: {1}", file, ex.GetExceptionChain());
                }
            }
        }
        catch (Exception ex)
        {
            Logger.ErrorFormat(5276, "Failed during message viewer scan: {0}", ex.GetExceptionChain());
        }
    }

    public bool IsCreateEditChannelWindowOpen { get; set; }
    public string BugReportDirectory { get; set; }

    public bool? ShowMessageTotals
    {
        get
        {
            // Reads the in-memory value first, then the saved setting. When neither exists, the
            // property assigns false to itself, which stores it, raises a change notice and saves
            // false, so later reads stop at the field.
            return m_ShowMessageTotals ?? ClientSettings.GetShowMessageTotals() ?? (ShowMessageTotals = false);
        }
        set
        {
            if (m_ShowMessageTotals != value)
            {
                m_ShowMessageTotals = value;
                RaisePropertyChanged("ShowMessageTotals");
                // Every real change is saved at once, so the setting lasts across sessions.
                ClientSettings.SetShowMessageTotals(value.Value);
            }
        }
    }
    /// <summary>
    /// Created on first read. It is the one container that the Servers handler fills with every
    /// server's channels.
    /// </summary>
    public ObservableContainer<ChannelVm> Channels { get { return m_Channels ?? (m_Channels = new ObservableContainer<ChannelVm>()); } }
    #endregion

    /// <summary>
    /// A reference to the MainWindow object this View Model is bound to.
    /// </summary>
    public MainWindow MainWindow
    {
        get { return m_MainWindow; }
    }

    public bool ShowRestartOverlay
    {
        get { return m_ShowRestartOverlay; }
        set
        {
            if (m_ShowRestartOverlay != value)
            {
                m_ShowRestartOverlay = value;
                RaisePropertyChanged("ShowRestartOverlay");
            }
        }
    }

    public bool IsDeviceAreaFloating
    {
        get { return m_IsDeviceAreaFloating; }
        set
        {
            if (m_IsDeviceAreaFloating != value)
            {
                m_IsDeviceAreaFloating = value;
                RaisePropertyChanged("IsDeviceAreaFloating");
            }
        }
    }

    public StartupEventArgs StartArgs { get { return m_StartArgs; } }

    /// <summary>
    /// Null when no server is selected. Otherwise it follows the selected server, and since this
    /// object is registered as ILicenseInfoProvider, other code sees the license of whichever
    /// server is currently selected.
    /// </summary>
    public Alrora.License.LicenseInfo LicenseInfo
    {
        get { return SelectedServer == null ? null : SelectedServer.LicenseInfo; }
    }

    /// <summary>
    /// Toggling it rebuilds the window title, which adds or removes the "&lt;Admin Mode&gt;"
    /// prefix.
    /// </summary>
    public bool IsInAdminMode
    {
        get { return m_IsInAdminMode; }
        set
        {
            if (m_IsInAdminMode != value)
            {
                m_IsInAdminMode = value;
                RaisePropertyChanged("IsInAdminMode");
                SetTitle();
            }
        }
    }

    /// <summary>
    /// Handles window key presses. Ctrl+Alt+Shift+A, using the left modifier keys, toggles admin
    /// mode. Ctrl shortcuts act on the selected server, group, tab or channel. Any key left
    /// unhandled, including after an exception, is passed on to the current device.
    /// </summary>
    public void KeyPressed(KeyEventArgs e)
    {
        try
        {
            // These checks read the global Keyboard state, so all four keys must be held at the
            // moment this event is raised.
            if (Keyboard.IsKeyDown(Key.A) && Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftAlt) && Keyboard.IsKeyDown(Key.LeftShift))
            {
                IsInAdminMode = !IsInAdminMode;
                e.Handled = true;
            }
            else if (SelectedServer != null && SelectedServer.SelectedGroup != null && (e.KeyboardDevice.IsKeyDown(Key.LeftCtrl) || e.KeyboardDevice.IsKeyDown(Key.RightCtrl)))
            {
                var selectedGroup = SelectedServer.SelectedGroup;
                var selectedTab = SelectedServer.SelectedGroup.SelectedTab;
                // The tab and channel may be null here. Each case below checks what it needs
                // before using them.
                var selectedChannel = SelectedServer.SelectedGroup.SelectedTab == null ? null : SelectedServer.SelectedGroup.SelectedTab.SelectedChannel;
                switch (e.Key)
                {
                    case Key.S:
                        // With no selected channel, Ctrl+S is not marked handled, so the finally
                        // block forwards it to the current device.
                        if (selectedChannel == null) { break; }
                        // Hold Shift to Save all channels in the tab
                        if (e.KeyboardDevice.IsKeyDown(Key.LeftShift) || e.KeyboardDevice.IsKeyDown(Key.RightShift))
                        {
                            // Ctrl+Shift+S saves every dirty channel in the selected channel's
                            // tab. It copies that list first, then saves the channels in parallel
                            // on a background task, without waiting for them to finish.
                            Task.Run(() =>
                                {
                                    List<ChannelVm> copy = selectedChannel.Tab.Channels.Where(c => c.IsDirty).ToList();
                                    return Parallel.ForEach(copy, chnl => chnl.SaveChannel(true, false));
                                });
                        }
                        else if (!selectedChannel.IsDirty) { /* quietly pass on Ctrl+S for clean channels */ }
                        else
                        {
                            selectedChannel.SaveChannel(true, false);
                        }
                        // Commands that are disabled are skipped silently, but the key is still
                        // consumed.
                        e.Handled = true;
                        break;
                    case Key.T:
                        if (selectedGroup != null && selectedGroup.AddTabCommand.CanExecute(null))
                        {
                            selectedGroup.AddTabCommand.Execute(null);
                        }
                        e.Handled = true;
                        break;
                    case Key.I:
                        if (selectedTab != null && selectedTab.ImportChannelCommand.CanExecute(null))
                        {
                            selectedTab.ImportChannelCommand.Execute(null);
                        }
                        e.Handled = true;
                        break;
                    case Key.N:
                        if (selectedTab != null && selectedTab.CreateChannelCommand.CanExecute(null))
                        {
                            selectedTab.CreateChannelCommand.Execute(null);
                        }
                        e.Handled = true;
                        break;
                    case Key.M:
                        if (SelectedServer.ShowChannelOperationsCommand.CanExecute(null))
                        {
                            SelectedServer.ShowChannelOperationsCommand.Execute(null);
                        }
                        e.Handled = true;
                        break;
                    case Key.R:
                        if (selectedGroup != null && selectedGroup.RenameTabCommand.CanExecute(null))
                        {
                            selectedGroup.RenameTabCommand.Execute(null);
                        }
                        e.Handled = true;
                        break;
                    case Key.O:
                        // O, P and Q break without setting Handled, so these Ctrl combinations
                        // reach the current device through the finally block.
                        break;
                    case Key.P:
                        break;
                    case Key.Q:
                        break;
                }
            }
        }
        finally
        {
            // Runs even if a command above throws, so the device still gets the key unless a
            // shortcut consumed it.
            if (!e.Handled)
            {
                try
                {
                    CurrentDevice?.FireKeyDownEvent(e);
                }
                catch { /* We tried */ }
            }
        }
    }

    /// <summary>
    /// Null when any level from server down to channel has no selection, or when the channel has no
    /// selected device. SelectedServer's setter raises a change notice for this property too.
    /// </summary>
    public DeviceVm CurrentDevice
    {
        get { return SelectedServer == null || SelectedServer.SelectedGroup == null || SelectedServer.SelectedGroup.SelectedTab == null || SelectedServer.SelectedGroup.SelectedTab.SelectedChannel == null ? null : SelectedServer.SelectedGroup.SelectedTab.SelectedChannel.SelectedDevice; }
    }

    /// <summary>
    /// Searches the channels of every loaded server through the aggregate Channels container and
    /// returns the first device with the given key, or null if none has it.
    /// </summary>
    public DeviceVm FindDeviceVm(System.Guid deviceKey)
    {
        return Channels.SelectMany(channel => channel.Devices.Where(device => device.DeviceKey == deviceKey)).FirstOrDefault();
    }
    public DeviceVm FindDeviceVm(IDeviceUIParams deviceUiParams)
    {
        return FindDeviceVm(deviceUiParams.DeviceKey);
    }

    #region Commands

    public ICommand EditServerConnectionsCommand
    {
        get
        {
            return m_EditServerConnectionsCommand ?? (m_EditServerConnectionsCommand = new RelayCommand(
                p =>
                {
                    ShowServersUi();
                },
                p => true));
        }
    }

    /// <summary>
    /// PrimarySelection is set before SystemSelection because the PrimarySelection setter clears
    /// every Is*Selected flag. In the other order the Servers pane's flag would be cleared straight
    /// away.
    /// </summary>
    private void ShowServersUi()
    {
        ServersUiVm.SelectedServer = SelectedServer;
        PrimarySelection = PrimarySelection.LeftBar;
        SystemSelection = SystemSelection.Servers;
    }

    public ICommand LaunchNewDeviceTemplate
    {
        get
        {
            return m_LaunchNewDeviceTemplate ?? (m_LaunchNewDeviceTemplate = new RelayCommand(
                p =>
                {
                    CreateVSTemplate();
                },
                p => true));
        }
    }

    /// <summary>
    /// An elevated process opens the template dialog modally. Otherwise, after the user confirms,
    /// the restart flags are set and the application shuts down. OnClose reads those flags and
    /// relaunches the client with "runas", asking it to select the same device.
    /// </summary>
    public void CreateVSTemplate(WPFCustomCodeControlConfiguration customCodeControlConfiguration = null)
    {
        if (WPFHelpers.IsRunningAsLocalAdmin())
        {
           CreateCustomDevice createCustomDeviceWindow = new CreateCustomDevice(customCodeControlConfiguration);
           createCustomDeviceWindow.ShowDialog();
        }
        else
        {
            var restart = MessageDialog.Show("Administrator priviledges are required to create a Visual Studio template. Restart Alrora with administrator priviliges?", "Elevation Required", true, MessageDialogStyle.OkCancel);
            // A null result, from a dialog closed without a choice, counts the same as Cancel.
            if (!restart.GetValueOrDefault()) { return; }
            MainWindow.ShouldRestartClientOnExit = true;
            MainWindow.RestartWithAdminPriviliges = true;
            try
            {
                // Any missing level in the selection chain throws and is ignored, and the restart
                // then goes ahead without a device to reselect.
                MainWindow.SelectDeviceOnRestart = SelectedServer.SelectedGroup.SelectedTab.SelectedChannel.SelectedDevice.DeviceKey;
            }
            catch { /* can't do anything if the device tab is in a wonky state */ }
            Application.Current.Shutdown(0);
        }
    }

    public ICommand LaunchHl7SpyCommand
    {
        get
        {
            // The command is enabled only when HL7SpyHelper reports the tool as installed.
            return m_LaunchHl7Spy ?? (m_LaunchHl7Spy = new RelayCommand(
                p => HL7SpyHelper.LaunchHl7Spy(),
                p => HL7SpyHelper.IsHL7SpyInstalled));
        }
    }

    public ICommand LaunchHl7SchemaViewerCommand
    {
        get
        {
            return m_LaunchHl7SchemaViewer ?? (m_LaunchHl7SchemaViewer = new RelayCommand(
                ShowHl7SchemaDialog,
                p => true));
        }
    }

    /// <summary>
    /// Cached copy of the standard names, built on first read.
    /// </summary>
    public List<string> Hl7Schemas { get { return m_Hl7Schemas ?? (m_Hl7Schemas = new List<string>(ProfileFactory.HL7Stardards)); } }

    /// <summary>
    /// The built-in schema list is built once and reused, with one entry per standard, each marked
    /// "&lt;Built In&gt;". The parameter must equal a standard's name exactly, or nothing happens.
    /// A standard named ABC loads ABC.sdf from the default profile directory into a modeless,
    /// read-only viewer, or the user sees an error if that file is missing.
    /// </summary>
    private void ShowHl7SchemaDialog(object param)
    {
        if (m_BuiltInSchemas == null)
        {
            m_BuiltInSchemas = new List<HL7SchemaConfiguration>();
            foreach (var standard in ProfileFactory.HL7Stardards)
            {
                var schemaConfig = new HL7SchemaConfiguration() { SchemaName = standard };
                schemaConfig.SchemaChanges.Add("<Built In>");
                m_BuiltInSchemas.Add(schemaConfig);
            }
        }

        var config = m_BuiltInSchemas.FirstOrDefault(s => s.SchemaName == param.ToString());
        if (config == null) { return; }
        var filePath = Path.Combine(ProfileFactory.DefaultProfileDirectory, config.SchemaName + ".sdf");
        if (!File.Exists(filePath))
        {
            MessageDialog.ShowFormat("Operation Failed", true, MessageDialogStyle.Ok, "Could not find the schema definition file: {0}", filePath);
            return;
        }

        // The same cached configuration object is loaded from the file each time its viewer is
        // opened.
        config.HL7DatabaseAttachment.SetFromFile(filePath);
        var hl7Dialog = new HL7SchemaUI(config);
        (hl7Dialog.DataContext as HL7SchemaViewModel).IsReadOnly = true;
        hl7Dialog.Title += " (Read Only)";
        hl7Dialog.Show();
    }

    /// <summary>
    /// Changing the filter asks the selected server to refresh its group view. A server must be
    /// selected when this changes.
    /// </summary>
    public string GroupFilter
    {
        get { return m_GroupFilter; }
        set
        {
            if (m_GroupFilter != value)
            {
                m_GroupFilter = value;
                RaisePropertyChanged("GroupFilter");
                SelectedServer.RefreshGroupsView();
            }
        }
    }

    /// <summary>
    /// The top margin is -4 everywhere except Server 2008 and 2008 R2, where it is -3. For example,
    /// on Server 2008 R2 the result is (20, -3, 0, 4).
    /// </summary>
    public Thickness TabsMargin
    {
        get
        {
            var topMargin = -4;
            switch (OSVersionInfo.Name)
            {
                case OS.Server2008R2:
                case OS.Server2008:
                    topMargin = -3;
                    break;
            }

            return new Thickness(20, topMargin, 0, 4);
        }
    }

    /// <summary>
    /// A real change clears every Is*Selected flag. Returning to the right bar also stops topology
    /// auto-refresh on all servers and queues a navigation entry for the current tab, channel or
    /// device.
    /// </summary>
    public PrimarySelection PrimarySelection
    {
        get { return m_PrimarySelection; }
        set
        {
            if (m_PrimarySelection != value)
            {
                m_PrimarySelection = value;
                RaisePropertyChanged("PrimarySelection");

                IsEventsSelected = IsSearchSelected = IsConfigSelected = IsGroupsSelected = IsDashboardsSelected = IsServersSelected = false;

                if (m_PrimarySelection == PrimarySelection.RightBar)
                {
                    Servers.ForEach(s =>
                        {
                            s.StopTopologyTabAutoRefresh();
                        });
                }

                // If the primary selection is set to the right bar, record that for the navigation selection
                if (PrimarySelection == PrimarySelection.RightBar)
                {
                    // Queued on the dispatcher rather than called directly, so the entry reflects
                    // the selection once current updates have finished.
                    DispatchBackground(RecordRightBarSelection);
                }
            }
        }
    }
    /// <summary>
    /// Unlike most setters, the work below runs even when the value does not change. Assigning the
    /// same pane again clears and resets the flags, restarts auto-refresh and adds the navigation
    /// entry again.
    /// </summary>
    public SystemSelection SystemSelection
    {
        get { return m_SystemSelection; }
        set
        {
            if (m_SystemSelection != value)
            {
                m_SystemSelection = value;
                RaisePropertyChanged("SystemSelection");
            }

            IsEventsSelected = IsSearchSelected = IsConfigSelected = IsGroupsSelected = IsDashboardsSelected = IsServersSelected = false;
            // Auto-refresh is stopped on every server first. Only the Servers pane turns it back
            // on, and only for servers whose connection reports IsConnected as true.
            Servers.ForEach(s => s.StopTopologyTabAutoRefresh());
            switch (SystemSelection)
            {
                case SystemSelection.Servers:
                    IsServersSelected = true;
                    Servers.Where(s => s.ConnectionManager.IsConnected == true).ForEach(s =>s.StartTopologyTabAutoRefresh());
                    // Each navigation entry stores a callback that restores both selections, with
                    // the left bar set first for the same flag-clearing reason as in
                    // ShowServersUi.
                    NavigationCollection.AddView("Servers Configuration", Nav_ServersViewKey, () =>
                        {
                            PrimarySelection = PrimarySelection.LeftBar;
                            SystemSelection = SystemSelection.Servers;
                        });
                    break;
                case SystemSelection.Dashboards:
                    IsDashboardsSelected = true;
                    NavigationCollection.AddView("Dashboards", Nav_DashboardsViewKey, () =>
                    {
                        PrimarySelection = PrimarySelection.LeftBar;
                        SystemSelection = SystemSelection.Dashboards;
                    });
                    break;
                case SystemSelection.Groups:
                    IsGroupsSelected = true;
                    NavigationCollection.AddView("Groups Management", Nav_GroupsViewKey, () =>
                        {
                            PrimarySelection = PrimarySelection.LeftBar;
                            SystemSelection = SystemSelection.Groups;
                        });
                    break;
                case SystemSelection.Configuration:
                    // Configuration sets only its flag and adds no navigation entry.
                    IsConfigSelected = true;
                    break;
                case SystemSelection.Events:
                    IsEventsSelected = true;
                    // Events are only fetched when the list is empty, so coming back to the pane
                    // keeps the results already loaded.
                    if (!EventsVm.Events.Any())
                    {
                        EventsVm.QueryForEvents(true, false);
                    }
                    NavigationCollection.AddView("Events Viewer", Nav_EventsViewKey, () =>
                        {
                            PrimarySelection = PrimarySelection.LeftBar;
                            SystemSelection = SystemSelection.Events;
                        });
                    break;
                case SystemSelection.Search:
                    IsSearchSelected = true;
                    NavigationCollection.AddView("Advanced Search", Nav_SearchViewKey, () =>
                        {
                            PrimarySelection = PrimarySelection.LeftBar;
                            SystemSelection = SystemSelection.Search;
                        });
                    if (SelectedServer != null && SelectedServer.SelectedGroup != null)
                    {
                        // Opening search also switches the selected group to its search tab, when
                        // a server and group are selected.
                        SelectedServer.SelectedGroup.SelectedTab = SelectedServer.SelectedGroup.SearchTab;
                    }
                    break;
            }
        }
    }
    #endregion

    public bool IsSearchSelected
    {
        get { return m_IsSearchSelected; }
        set
        {
            if (m_IsSearchSelected != value)
            {
                m_IsSearchSelected = value;
                RaisePropertyChanged("IsSearchSelected");
            }
        }
    }
    public bool IsEventsSelected
    {
        get { return m_IsEventsSelected; }
        set
        {
            if (m_IsEventsSelected != value)
            {
                m_IsEventsSelected = value;
                RaisePropertyChanged("IsEventsSelected");
            }
        }
    }
    public bool IsServersSelected
    {
        get { return m_IsServersSelected; }
        set
        {
            if (m_IsServersSelected != value)
            {
                m_IsServersSelected = value;
                RaisePropertyChanged("IsServersSelected");
            }
        }
    }
    public bool IsDashboardsSelected
    {
        get { return m_IsDashboardsSelected; }
        set
        {
            if (m_IsDashboardsSelected != value)
            {
                m_IsDashboardsSelected = value;
                RaisePropertyChanged("IsDashboardsSelected");
            }
        }
    }
    public bool IsGroupsSelected
    {
        get { return m_IsGroupsSelected; }
        set
        {
            if (m_IsGroupsSelected != value)
            {
                m_IsGroupsSelected = value;
                RaisePropertyChanged("IsGroupsSelected");
            }
        }
    }
    public bool IsConfigSelected
    {
        get { return m_IsConfigSelected; }
        set
        {
            if (m_IsConfigSelected != value)
            {
                m_IsConfigSelected = value;
                RaisePropertyChanged("IsConfigSelected");
            }
        }
    }
    /// <summary>
    /// A separate tracked collection from ChannelSearchResults. ClearSearchResultsCommand empties
    /// only this one.
    /// </summary>
    public SafeTracker<ChannelVm> SearchResults
    {
        get { return m_SearchResults ?? (m_SearchResults = SafeTracker<ChannelVm>.CreateSafeTracker(Dispatcher)); }
    }


    public string SearchText
    {
        get { return m_SearchText; }
        set
        {
            if (m_SearchText != value)
            {
                m_SearchText = value;
                RaisePropertyChanged("SearchText");
                // Every real edit re-runs the whole search synchronously on the calling thread.
                SearchChannels(m_SearchText);
            }
        }
    }
    public string SearchTextTopBar
    {
        get { return m_SearchTextTopBar; }
        set
        {
            if (m_SearchTextTopBar != value)
            {
                m_SearchTextTopBar = value;
                RaisePropertyChanged("SearchTextTopBar");
                // The top-bar box runs the same search and overwrites the same
                // ChannelSearchResults, so whichever box changed last decides the result list.
                SearchChannels(m_SearchTextTopBar);
            }
        }
    }
    /// <summary>
    /// Only a whole word equal to "and" or "or", ignoring case, counts as a keyword.
    /// </summary>
    private bool IsSearchKeyword(string word)
    {
        return string.Compare(word, "and", StringComparison.InvariantCultureIgnoreCase) == 0 ||
               string.Compare(word, "or", StringComparison.InvariantCultureIgnoreCase) == 0;
    }

    /// <summary>
    /// Holds one search term lowercased. Comparisons such as the "[running]" and "[stopped]" checks
    /// rely on this, so "[Running]" typed by the user still matches.
    /// </summary>
    public class WordMatch
    {
        public WordMatch(string word)
        {
            Word = word.ToLower();
        }
        public string Word { get; private set; }
        public string MatchText { get; set; }
    }

    /// <summary>
    /// Holds a term in its original case together with whether an adjacent "and" makes it required.
    /// </summary>
    public class WordBoolean
    {

        public WordBoolean(string word)
        {
            Word = word;
        }

        public string Word { get; private set; }
        public bool Required { get; set; }
    }

    /// <summary>
    /// Searches the selected server's cached channel statistics for the typed terms. For each
    /// channel it builds a comma-separated text of what matched: tab, group, plugin, keyword,
    /// status, name, state or key. Required terms are then checked against that text, and
    /// ChannelSearchResults is replaced with the channels that pass.
    /// </summary>
    private void SearchChannels(string searchText)
    {
        var results = new List<SearchResult>();
        try
        {
            // Blank input, or input shorter than two characters after trimming, clears the results
            // at once. For example, " a " empties the list.
            if (String.IsNullOrWhiteSpace(searchText) || searchText.Trim().Length < 2)
            {
                ChannelSearchResults = new List<SearchResult>();
                return;
            }

            // Because the pattern has a capture group, the separators stay in the output. "abc and
            // def or ghi" splits into "abc", " and ", "def", " or ", "ghi", and after the length
            // filter and trim becomes abc, and, def, or, ghi. Pieces shorter than two characters
            // are dropped before trimming.
            var rawWords = Regex.Split(searchText, "( and | or )", RegexOptions.IgnoreCase).Where(w => w.Length >= 2).Select(w => w.Trim()).ToList();
            // Remove starting and trailing and/or search keywords
            if (rawWords.Count > 0 && IsSearchKeyword(rawWords[0])) { rawWords.RemoveAt(0); }
            if (rawWords.Count > 0 && IsSearchKeyword(rawWords[rawWords.Count - 1])) { rawWords.RemoveAt(rawWords.Count - 1); }
            // When only keywords remain, the method returns here without assigning
            // ChannelSearchResults, so the previous list stays visible.
            if (rawWords.Count == 0) { return; }

            var wordBooleans = new List<WordBoolean>();
            // A single term builds no WordBoolean entries, so the required-word check below is
            // skipped and every match counts.
            if (rawWords.Count > 1)
            {
                for (var i = 0; i < rawWords.Count; i++)
                {
                    if (i == 0) // The first word
                    {
                        var newWord = wordBooleans.AddWithReturn(new WordBoolean(rawWords[i]));
                        // For abc, and, def, or, ghi, the word abc is required because the next
                        // entry is "and".
                        if (i < rawWords.Count && string.Compare(rawWords[i + 1], "and", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            newWord.Required = true;
                        }
                    }
                    else if (!IsSearchKeyword(rawWords[i])) // Otherwise, you should only be looking at non-keywords since we've pre-sanitized the beginning and end
                    {
                        var newWord = wordBooleans.AddWithReturn(new WordBoolean(rawWords[i]));
                        // A term is required if "and" sits on either side of it. In the example,
                        // def is required because "and" comes before it, and ghi is not, since
                        // "or" comes before it and nothing follows.
                        if (string.Compare(rawWords[i - 1], "and", StringComparison.InvariantCultureIgnoreCase) == 0 || ((rawWords.Count - 1 > i) && string.Compare(rawWords[i + 1], "and", StringComparison.InvariantCultureIgnoreCase) == 0))
                        {
                            newWord.Required = true;
                        }
                    }
                }
            }

            // put the required values at the beginning of the list
            // so that we have the best chance of ending the look early
            wordBooleans.Sort(w => w.Required);
            var requiredWords = wordBooleans.Where(h => h.Required).ToList();

            // do the actual matching later on to make the child windows work
            var words = rawWords.Where(w => string.Compare(w, "and", StringComparison.InvariantCultureIgnoreCase) != 0 &&
                string.Compare(w, "or", StringComparison.InvariantCultureIgnoreCase) != 0).Select(w => new WordMatch(w)).ToList();
            // Captured once, so the whole search runs against one server even if the selection
            // changes during it. A null selection throws at the StatsCache check and is shown by
            // the inner catch.
            var myServer = SelectedServer;

            // We should really consider making this asynchronous so that we can put up a busy alert and return a pending response.  The problem is that the user can
            // switch servers and the search still chugs because it's executing from the statcache of whatever server was selected when the query was started.  If the
            // searching was done in the background then we could make a copy of the references as a starting point, but we'd still have the issue of the user jumping to
            // a channel that wasn't loaded locally (although this would be true of selecting one from the current server stats as well).

            // Also the "null" check on StatsCache should be the only mechanism for "IsLoaded" that we really need... we should probably remove the
            // other versions of this check for uniformity.
            try
            {
                // Without a statistics cache the server is not loaded, and the search stops
                // without changing the result list.
                if (myServer.StatsCache == null) { return; }
                var plugins = new List<Plugin>();
                foreach (var plugin in myServer.Plugins)
                {
                    // A plugin is picked when any term appears, ignoring case, in its display
                    // name, or failing that in its class name. Channels with a device of that
                    // plugin then list its display name.
                    if (words.Any(word => !string.IsNullOrWhiteSpace(plugin.DisplayName) && plugin.DisplayName.IndexOf(word.Word, StringComparison.InvariantCultureIgnoreCase) >= 0))
                    {
                        plugins.Add(plugin);
                    }
                    else if (words.Any(word => !string.IsNullOrWhiteSpace(plugin.PluginClassName) && plugin.PluginClassName.IndexOf(word.Word, StringComparison.InvariantCultureIgnoreCase) >= 0))
                    {
                        plugins.Add(plugin);
                    }
                }
                var matchedGroups = new Dictionary<Guid, GroupVm>();
                var matchedTabs = new Dictionary<Guid, TabVm>();
                // Locate all of the matching groups
                foreach (var group in myServer.Groups)
                {
                    // System tabs are never matched by name. Each tab is added once, at the first
                    // term its name contains.
                    foreach (var tab in group.Tabs.Where(t => !t.IsSystemTab))
                    {
                        foreach (WordMatch word in words)
                        {
                            if (!string.IsNullOrWhiteSpace(tab.TabEntity.Name) && tab.TabEntity.Name.IndexOf(word.Word, StringComparison.InvariantCultureIgnoreCase) >= 0)
                            {
                                if (matchedTabs.ContainsKey(tab.TabEntity.ChannelGroupKey)) { break; }
                                matchedTabs.Add(tab.TabEntity.ChannelGroupKey, tab);
                                break;
                            }
                        }
                    }
                    foreach (WordMatch word in words)
                    {
                        if (!string.IsNullOrWhiteSpace(group.GroupEntity.Name) && group.GroupEntity.Name.IndexOf(word.Word, StringComparison.InvariantCultureIgnoreCase) >= 0 && !matchedGroups.ContainsKey(group.GroupEntity.ChannelGroupKey))
                        {
                            matchedGroups.Add(group.GroupEntity.ChannelGroupKey, group);
                        }
                    }
                }
                // Channel state codes are compared as enum names, so "[running]" matches only a
                // code equal to ChannelState.Running's name.
                var stateRunning = ChannelState.Running.ToString();
                var stateStopped = ChannelState.Stopped.ToString();

                // Find all channel that match groups, tags, and keywords
                foreach (var value in myServer.StatsCache.ChannelStatistics.ToList())
                {
                    var channelStat = value.Value;
                    // Statistics with an empty channel key or flagged as deleted are skipped.
                    if (channelStat.ChannelKey == Guid.Empty || channelStat.IsDeleted) { continue; }
                    var devices = new StringBuilder();

                    // get matching plugins
                    if (matchedTabs.Count > 0)
                    {
                        TabVm matchingTab;
                        // Tabs are keyed by ChannelGroupKey, so a channel inherits its tab's name
                        // as a match when that tab matched a term.
                        if (matchedTabs.TryGetValue(channelStat.ChannelGroupKey, out matchingTab))
                        {
                            devices.AppendFormat("{0}, ", matchingTab.TabEntity.Name);
                        }
                    }

                    if (matchedGroups.Count > 0)
                    {
                        TabVm tab;
                        GroupVm group;
                        // The group is found through the channel's tab, so a channel whose tab is
                        // not in TabsByKey cannot match by group name.
                        if (myServer.TabsByKey.TryGetValue(channelStat.ChannelGroupKey, out tab) && matchedGroups.TryGetValue(tab.Group.GroupEntity.ChannelGroupKey, out group))
                        {
                            devices.AppendFormat("{0}, ", group.GroupEntity.Name);
                        }
                    }
                    // Collect the device matches
                    foreach (var deviceStatistic in channelStat.DeviceStates.Values)
                    {
                        if (plugins.Count > 0)
                        {
                            var plugin = plugins.FirstOrDefault(d => d.PluginKey == deviceStatistic.PluginKey);
                            if (plugin != null)
                            {
                                devices.AppendFormat("{0}, ", plugin.DisplayName);
                            }
                        }

                        if (!String.IsNullOrWhiteSpace(deviceStatistic.Keywords))
                        {
                            foreach (var word in words)
                            {
                                var matchPosition = deviceStatistic.Keywords.IndexOf(word.Word, StringComparison.InvariantCultureIgnoreCase);
                                if (matchPosition >= 0)
                                {
                                    // The match text runs from where the term starts to the next
                                    // comma or the end. With Keywords "alphabet,x" and term "pha",
                                    // the text is "phabet", shown as "PluginName 'phabet'", or
                                    // "Unknown 'phabet'" when the plugin is not found.
                                    var matchEnd = deviceStatistic.Keywords.IndexOf(',', matchPosition);
                                    if (matchEnd < 0) { matchEnd = deviceStatistic.Keywords.Length; }
                                    var matchText = deviceStatistic.Keywords.Substring(matchPosition, matchEnd - matchPosition);
                                    var matchedDevice = myServer.Plugins.FirstOrDefault(d => d.PluginKey == deviceStatistic.PluginKey);
                                    devices.AppendFormat("{0} '{1}', ", matchedDevice == null ? "Unknown" : matchedDevice.DisplayName, matchText);
                                }
                            }
                        }
                        if (!string.IsNullOrWhiteSpace(deviceStatistic.Status))
                        {
                            foreach (var word in words)
                            {
                                var matchPosition = deviceStatistic.Status.IndexOf(word.Word, StringComparison.InvariantCultureIgnoreCase);
                                if (matchPosition >= 0)
                                {
                                    // Status is cut the same way as Keywords: from the term's
                                    // position up to the next comma or the end of the string.
                                    var matchEnd = deviceStatistic.Status.IndexOf(',', matchPosition);
                                    if (matchEnd < 0)
                                    {
                                        matchEnd = deviceStatistic.Status.Length;
                                    }
                                    var matchText = deviceStatistic.Status.Substring(matchPosition, matchEnd - matchPosition);

                                    var matchedDevice = myServer.Plugins.FirstOrDefault(d => d.PluginKey == deviceStatistic.PluginKey);
                                    devices.AppendFormat("{0} '{1}', ", matchedDevice == null ? "Unknown" : matchedDevice.DisplayName, matchText);
                                }
                            }
                        }

                        var deviceKey = deviceStatistic.DeviceKey;

                        foreach (var word in words)
                        {
                            Guid deviceKeyFromString;
                            // A term that parses as a GUID matches a device with exactly that key.
                            if (Guid.TryParse(word.Word, out deviceKeyFromString) &&
                                        deviceKey == deviceKeyFromString)
                            {
                                devices.AppendFormat("Device Key '{0}', ", word.Word);
                            }
                        }
                    }

                    foreach (var word in words)
                    {
                        if (!string.IsNullOrWhiteSpace(channelStat.ChannelName) &&
                            channelStat.ChannelName.IndexOf(word.Word, StringComparison.InvariantCultureIgnoreCase) >= 0)
                        {
                            devices.AppendFormat("{0}, ", channelStat.ChannelName);
                        }
                        // Match Running state
                        if (word.Word == "[running]" && channelStat.ActualStateTypeCode == stateRunning)
                        {
                            devices.Append("[Running], ");
                        }
                        // Match Stopped state
                        else if (word.Word == "[stopped]" && channelStat.ActualStateTypeCode == stateStopped)
                        {
                            devices.Append("[Stopped], ");
                        }
                        Guid channelKeyFromString;
                        // A GUID term also matches the channel key itself.
                        if (Guid.TryParse(word.Word, out channelKeyFromString) && channelStat.ChannelKey == channelKeyFromString)
                        {
                            devices.AppendFormat("Channel Key '{0}', ", word.Word);
                        }
                    }
                    if (devices.Length > 0)
                    {
                        // Each part ends in ", ", so the last two characters are trimmed. For
                        // example, "Lab ADT, Feed 'adt', " becomes "Lab ADT, Feed 'adt'".
                        devices.Remove(devices.Length - 2, 2);
                        // Find the matching UI objects
                        TabVm tabVm;
                        // When the channel's tab is not indexed, the tab is taken from the
                        // channel's view model in the aggregate container. If that cannot be found
                        // either, the channel is dropped from the results.
                        if (!myServer.TabsByKey.TryGetValue(channelStat.ChannelGroupKey, out tabVm))
                        {
                            // Tab hasn't been loaded yet and we have slim mode so let's just use a channel instead
                            var vmCheck = Channels.FirstOrDefault(c => c.ChannelEntity.ChannelKey == channelStat.ChannelKey);
                            if (vmCheck == null)
                            {
                                continue; // This shouldn't happen, but not going to analyze this now :)
                            }
                            tabVm = vmCheck.Tab;
                        }

                        // Check against the required booleans.
                        bool doesMatch = true;
                        if (requiredWords.Count > 0)
                        {
                            // Terms are checked in list order against the match text. The first
                            // optional term found accepts the channel at once, and the first
                            // required term missing rejects it. If no term breaks the loop, the
                            // channel is kept.
                            foreach (var word in wordBooleans)
                            {
                                var matchIndex = devices.IndexOf(word.Word, 0, true);
                                if (matchIndex >= 0 && !word.Required)
                                {
                                    break;
                                }
                                if (matchIndex < 0 && word.Required)
                                {
                                    doesMatch = false;
                                    break;
                                }
                            }
                        }
                        if (doesMatch)
                        {
                            // Dev channels are kept only when IncludeDevChannelsInSearch is set,
                            // and their displayed name gets a " [DEV]" suffix.
                            if (IncludeDevChannelsInSearch || ((ChannelFlags)channelStat.Flags).HasFlag(ChannelFlags.Production_Channel))
                            {

                                results.Add(new SearchResult()
                                {
                                    ChannelKey = channelStat.ChannelKey,
                                    ChannelName = channelStat.ChannelName + (((ChannelFlags)channelStat.Flags).HasFlag(ChannelFlags.Production_Channel) ? "" : " [DEV]"),
                                    MatchText = devices.ToString(),
                                    Server = myServer,
                                    Tab = tabVm,
                                    ChannelStat = channelStat
                                });
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // After an error, the channels gathered so far are still published by the
                // assignment below.
                DisplayErrorDialog(ex);
            }
            // A new list instance is always assigned, so the setter's reference check raises a
            // change notice after each completed search.
            ChannelSearchResults = results;
        }
        catch (Exception ex)
        {
            DisplayErrorDialog(ex);
        }
    }

    public ICommand ClearSearchResultsCommand
    {
        get { return m_ClearSearchResultsCommand ?? (m_ClearSearchResultsCommand = new RelayCommand(p => SearchResults.Clear(), p => SearchResults.Count > 0)); }
    }

    public ICommand ToggleDevChannelsInSearchCommand
    {
        // Toggling goes through the property, which re-runs the search.
        get { return m_ToggleDevChannelsInSearchCommand ?? (m_ToggleDevChannelsInSearchCommand = new RelayCommand(p => { IncludeDevChannelsInSearch = !IncludeDevChannelsInSearch; }, p => true)); }
    }
    public bool IncludeDevChannelsInSearch
    {
        get { return m_IncludeDevChannelsInSearch; }
        set
        {
            if (m_IncludeDevChannelsInSearch != value)
            {
                m_IncludeDevChannelsInSearch = value;
                RaisePropertyChanged("IncludeDevChannelsInSearch");
                // re-invoke the search
                if (!string.IsNullOrWhiteSpace(SearchText))
                {
                    // The re-run uses SearchText, not SearchTextTopBar, so results from the
                    // top-bar box are not refreshed by this toggle.
                    SearchChannels(SearchText);
                }
            }
        }
    }
    public List<SearchResult> ChannelSearchResults
    {
        // Read before any search, it returns an empty list that is created once and kept.
        get { return m_ChannelSearchResults ?? (m_ChannelSearchResults = new List<SearchResult>()); }
        set
        {
            if (m_ChannelSearchResults != value)
            {
                m_ChannelSearchResults = value;
                RaisePropertyChanged("ChannelSearchResults");
            }
        }
    }

    /// <summary>
    /// These pane view models are each created on first read and given this object as their owner.
    /// </summary>
    public EventViewerViewModel EventsVm { get { return m_EventsVm ?? (m_EventsVm = new EventViewerViewModel(this)); } }

    public GroupsUiVm GroupsUiVm { get { return m_GroupsUiVm ?? (m_GroupsUiVm = new GroupsUiVm(this)); } }

    public ServersUiVm ServersUiVm { get { return m_ServersUiVm ?? (m_ServersUiVm = new ServersUiVm(this)); } }

    public ConfigUiVm ConfigUiVm { get { return m_ConfigUiVm ?? (m_ConfigUiVm = new ConfigUiVm(this)); } }

    /// <summary>
    /// Bound to this object's dispatcher, like the other tracked collections.
    /// </summary>
    public SafeObservable<FrameworkElement> ProgressBars { get { return m_ProgressBars ?? (m_ProgressBars = SafeObservable<FrameworkElement>.CreateSafeObservable(Dispatcher)); } }

    public static ProgressBar CreateIndeterminateProgressBar()
    {
        return WPFHelpers.CreateIndeterminateProgressBar();
    }

    public NavigationCollection NavigationCollection
    {
        // Uses the window's dispatcher, so it needs the startup constructor's MainWindow. On an
        // instance built by the parameterless constructor this read would dereference null.
        get { return m_NavigationCollection ?? (m_NavigationCollection = new NavigationCollection(MainWindow.Dispatcher)); }
    }

    /// <summary>
    /// These fixed keys identify the left-bar panes in NavigationCollection, so each pane's entry
    /// is added under the same key every time.
    /// </summary>
    public static Guid Nav_SearchViewKey = new Guid("1642bdbc-5779-43be-9a6b-b308dc77dd2a");
    public static Guid Nav_ServersViewKey = new Guid("fdc00f85-bc58-4761-80c9-da2aacb8b93e");
    public static Guid Nav_DashboardsViewKey = new Guid("c2f5b411-f268-499f-a281-e66b918318e9");
    public static Guid Nav_GroupsViewKey = new Guid("20c40f22-b028-4bf5-9e23-1b1a5c986da3");
    public static Guid Nav_SettingsViewKey = new Guid("e6697202-7fb6-4b04-b551-19d2fa3fbce2");
    public static Guid Nav_EventsViewKey = new Guid("073339d6-a233-4cbb-9968-d797041796c6");

    /// <summary>
    /// Adds a navigation entry for the current right-bar position. With no channel selected the
    /// entry is keyed by the tab. With a channel or device selected it is keyed by the channel, so
    /// a channel and its device share one key, and the channel's JumpToThis restores it.
    /// </summary>
    public void RecordRightBarSelection()
    {
        // If we were on the right bar, the primary selection would be the server.
        if (SelectedServer == null || SelectedServer.SelectedGroup == null || SelectedServer.SelectedGroup.SelectedTab == null) { return; }
        // End goal is getting a name that will make sense to a user.
        var tab = SelectedServer.SelectedGroup.SelectedTab;

        // Just a tab only means that a channel hasn't been selected.  This is fairly cheap to do.
        if (tab.SelectedChannel == null)
        {
            // Tab Navigation
            NavigationCollection.AddView(String.Format("Tab: {0}", tab.TabEntity.Name), tab.TabEntity.ChannelGroupKey, () =>
            {
                // The callback uses the server, group and tab that were captured here, not the
                // current selection, and ends by switching back to the right bar, which records
                // the entry again.
                SelectedServer = tab.Group.Server;
                SelectedServer.SelectedGroup = tab.Group;
                SelectedServer.SelectedGroup.SelectedTab = tab;
                PrimarySelection = PrimarySelection.RightBar;
            });
        }
        else
        {
            var selectedChannel = tab.SelectedChannel;
            // Otherwise, add the channel selection
            if (selectedChannel.SelectedDevice == null)
            {
                NavigationCollection.AddView(String.Format("Channel: {0}", selectedChannel.ChannelName), selectedChannel.ChannelKey, selectedChannel.JumpToThis);
            }
            else
            {
                // The label uses "Channel.Device" form. For channel "Lab ADT" and device "Inbound"
                // it reads "Device: Lab ADT.Inbound".
                NavigationCollection.AddView(String.Format("Device: {0}.{1}", selectedChannel.ChannelName, selectedChannel.SelectedDevice.DeviceEntity.Name), selectedChannel.ChannelKey, selectedChannel.JumpToThis);
            }
        }
    }
}

}
