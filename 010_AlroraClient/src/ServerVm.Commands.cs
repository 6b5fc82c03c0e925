/*
 * Exposes the commands and bindable state for one server connection in the client UI, covering
 * topology, group loading, database maintenance, restarts, test data and the dashboard. Each
 * command is a RelayCommand created on first access and cached in a backing field. Its can-execute
 * predicate usually reads a busy flag (IsAppServerRefreshRunning, IsLoadingAllGroups,
 * IsCleaningDatabase), which the matching method sets before its work and clears in finally.
 * Application-server state is refreshed by a one-shot timer that RefreshAppServerStateAsync
 * re-arms after each run while m_AutoRefreshTopologyTab is true. Server work goes through Proxy;
 * failures are shown by DisplayErrorDialog, except the background refresh, which only logs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alrora.Share;
using Alrora.Share.Entity;
using Alrora.Share.Statistics;
using Alrora.Core;

namespace Alrora.Client
{
    public partial class ServerVm : ViewModelBase
    {
        /// <summary>
        /// Returns the cached field; when it is null, GetServerConfigurationAsync is awaited first
        /// and whatever the field holds afterwards is returned, which can still be null.
        /// </summary>
        public async Task<DatabaseConnectionParameters> GetConfigDatabaseElevatedConnectionParametersAsync()
        {
            if (m_ConfigDatabaseElevatedConnectionParameters == null)
            {
                await GetServerConfigurationAsync();
            }
            return m_ConfigDatabaseElevatedConnectionParameters;
        }
        /// <summary>
        /// Overwrites the cached value, so later calls to the getter return it without awaiting
        /// GetServerConfigurationAsync, as long as it is not null.
        /// </summary>
        public void SetConfigDatabaseElevatedConnectionParameters(DatabaseConnectionParameters cnParameters)
        {
            m_ConfigDatabaseElevatedConnectionParameters = cnParameters;
        }

        public ICommand AddApplicationServerCommand
        {
            get
            {
                // The execute lambda starts AddApplicationServerAsync without awaiting the task;
                // errors are caught inside that method. The command is only enabled in admin mode.
                return m_AddApplicationServerCommand ?? (m_AddApplicationServerCommand = new RelayCommand((p) => { AddApplicationServerAsync(); },
                            (p) => { return MainWindowVm.IsInAdminMode; }));
            }
        }
        private async Task AddApplicationServerAsync()
        {
            try
            {
                // The new server gets fresh keys, placeholder machine and user names and port
                // 8081, and starts disabled. It shares this view model's Repositories and
                // ApplicationServers collections.
                ApplicationServer appServer = new ApplicationServer
                {
                    ApplicationServerKey = Guid.NewGuid(),
                    ClusterKey = Guid.NewGuid(),
                    MachineName = "Unknown",
                    ServicePort = 8081,
                    Description = string.Format("Manually added on {0}", DateTime.Now),
                    IsDisabled = true,
                    Repositories = Repositories,
                    ApplicationServers = ApplicationServers,
                    ServiceUser = "Unknown"
                };

                // The server is added to the local list only after the proxy call returns, so a
                // failed call leaves ApplicationServers unchanged.
                await Proxy.AddApplicationServerAsync(appServer);
                ApplicationServers.Add(appServer);
                // The clusters view does not pick up the new entry by itself, so it is refreshed
                // here.
                ClustersView.Refresh();
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
        }
        public ICommand SetElevatedCredentialsCommand
        {
            get
            {
                // Enabled only while connected and when no repository is a LocalDb configuration
                // database.
                return m_SetElevatedCredentialsCommand ?? (m_SetElevatedCredentialsCommand = new RelayCommand(p => SetElevatedCredentials(),
                            (p) => { return !Repositories.Any(r => r.IsConfigurationDatabase && r.IsLocalDb) && ConnectionManager.IsConnected; }));
            }
        }
        private void SetElevatedCredentials()
        {
            try
            {
                // The dialog receives this view model and is shown modally, owned by the main
                // window.
                Window dialog = new SetElevatedCredentialDialog(this);
                dialog.Owner = MainWindowVm.MainWindow;
                dialog.ShowDialog();
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
        }

        public ICommand CreateBugReportCommand
        {
            get
            {
                return m_CreateBugReportCommand ?? (m_CreateBugReportCommand = new RelayCommand(p => CreateBugReport(), p => ConnectionManager.IsConnected));
            }
        }
        private void CreateBugReport()
        {
            // Falls back to the default group when nothing is selected. If there is no default
            // group, null is passed to the dialog.
            if (SelectedGroup == null)
            {
                SelectedGroup = Groups.FirstOrDefault(g => g.IsDefaultGroup);
            }
            Window dialog = new BugReportDialog(SelectedGroup);
            dialog.Owner = MainWindowVm.MainWindow;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dialog.ShowDialog();
        }


        public ICommand RefreshAppServersCommand
        {
            get
            {
                // The command passes null as state. It stays disabled while a refresh is in
                // progress.
                return m_RefreshAppServersCommand ?? (m_RefreshAppServersCommand = new RelayCommand(p => RefreshAppServerStateAsync(null),
                    (p) => { return !IsAppServerRefreshRunning; }));
            }
        }


        public bool IsAppServerRefreshRunning
        {
            get
            {
                return m_IsAppServerRefreshRunning;
            }
            set
            {
                if (m_IsAppServerRefreshRunning != value)
                {
                    m_IsAppServerRefreshRunning = value;
                    RaisePropertyChanged("IsAppServerRefreshRunning");
                }
            }
        }

        /// <summary>
        /// The signature (async void, object state) lets this serve both as the command action and
        /// as the Timer callback. The state argument is never read.
        /// </summary>
        public async void RefreshAppServerStateAsync(object state)
        {
            // This early return is outside the try, so it does not re-arm the timer. A tick that
            // arrives during a running refresh is dropped, and the running refresh re-arms the
            // timer when it finishes.
            if (IsAppServerRefreshRunning || MainWindowVm.IsAppClosing)
            {
                return;
            }

            // Set before the first await so the command is disabled and further calls return at
            // the guard until finally clears it.
            IsAppServerRefreshRunning = true;
            try
            {
                var opStatus = await Proxy.GetEnterpriseOperationalStatusAsync();
                // A null or empty server list leaves the existing entries untouched. The return
                // still passes through finally, so the flag is cleared and the timer is re-armed.
                if (opStatus.ApplicationServers == null || !opStatus.ApplicationServers.Any())
                {
                    return;
                }

                // The update of the bound collection is handed to Dispatch instead of running on
                // the continuation's thread.
                Dispatch(() =>
                {

                    // Servers are matched by ApplicationServerKey and updated in place, so
                    // existing bindings and selection stay intact; a server being edited keeps
                    // the user's edits.
                    ApplicationServers.UpdateItems<ApplicationServer, ApplicationServer>(opStatus.ApplicationServers,
                            (u, t) => u.ApplicationServerKey == t.ApplicationServerKey,
                            (u, i) => u.UpdateFrom(i, u.IsDirty)
                        );
                });
            }
            catch (Exception ex)
            {
                // Only logged, because this usually runs from the timer and an error dialog every
                // five seconds would block the user.
                Logger.WarnFormat(5455, "Failed to refresh the Application Servers: {0}", ex);
            }
            finally
            {
                // Cleared on every path through the try, including failures and the empty-list
                // return.
                IsAppServerRefreshRunning = false;
                if (m_AutoRefreshTopologyTab)
                {
                    // Change(5000, Infinite) fires once after five seconds with no period. Each
                    // refresh therefore schedules the next only after it completes, so runs cannot
                    // overlap through the timer.
                    m_TopologyRefreshTimer.Change(5000, Timeout.Infinite);
                }
            }
        }

        /// <summary>
        /// Sets the auto-refresh flag, creates the timer once, and starts the first repository sync
        /// and refresh.
        /// </summary>
        public void StartTopologyTabAutoRefresh()
        {
            m_AutoRefreshTopologyTab = true;
            if (m_TopologyRefreshTimer == null)
            {
                // Timer(TimerCallback) creates the timer with an infinite due time, so it never
                // fires until a finished refresh calls Change. Repeated calls reuse this instance.
                m_TopologyRefreshTimer = new Timer(RefreshAppServerStateAsync);
            }

            // Neither call is awaited; both start work and return at their first await.
            SyncRepositoriesAsync(null);
            RefreshAppServerStateAsync(null);
        }
        /// <summary>
        /// Only clears the flag. A tick already scheduled still runs once, but its finally no
        /// longer re-arms the timer, which ends the cycle.
        /// </summary>
        public void StopTopologyTabAutoRefresh()
        {
            m_AutoRefreshTopologyTab = false;
        }



        public ICommand LoadAllGroupsCommand
        {
            get
            {
                // LoadAllGroups receives the command parameter directly, so a Repository parameter
                // limits the load to that repository's groups.
                return m_LoadAllGroupsCommand ?? (m_LoadAllGroupsCommand = new RelayCommand(LoadAllGroups, (p) => { return !IsLoadingAllGroups; }));
            }
        }

        public bool IsLoadingAllGroups
        {
            get
            {
                return m_IsLoadingAllGroups;
            }
            set
            {
                if (m_IsLoadingAllGroups != value)
                {
                    m_IsLoadingAllGroups = value;
                    RaisePropertyChanged("IsLoadingAllGroups");
                }
            }
        }

        public async void LoadAllGroups(object p)
        {
            // The progress bar is added to the main window's collection with cancel enabled, and
            // finally always removes it.
            SimpleProgressBar pb = (SimpleProgressBar)MainWindowVm.ProgressBars.AddWithReturn(new SimpleProgressBar() { CanCancel = true });
            try
            {
                IsLoadingAllGroups = true;

                Repository repository = p as Repository;
                // Skips the all-groups entry, system groups and groups whose channels are already
                // loaded. A parameter that is not a Repository selects these groups across all
                // repositories.
                List<GroupVm> groups = 
                    (repository == null) ? 
                    Groups.Where(g => !g.GroupEntity.IsAllGroup && !g.IsSystemGroup && !g.AreChannelsLoaded).ToList() :
                    Groups.Where(g => !g.GroupEntity.IsAllGroup && !g.IsSystemGroup && !g.AreChannelsLoaded
                                                && g.GroupEntity.RepositoryKey == repository.RepositoryKey).ToList();

                //load them one by one, giving the user a progress update.
                int counter = 0;
                // Groups load one at a time. Cancellation and app closing are checked before each
                // group, and the return there skips the completion message while finally still
                // cleans up.
                foreach (GroupVm group in groups)
                {
                    if (MainWindowVm.IsAppClosing || pb.CancellationTokenSource.IsCancellationRequested)
                    {
                        return;
                    }
                    await LoadGroupChannelsAsync(group);
                    // The counter is copied into c so each queued progress update sees its own
                    // value. For example, with 4 groups the second update sets Progress to 2/4 =
                    // 0.5.
                    int c = Interlocked.Increment(ref counter);
                    DispatchAsync(() => pb.Progress = (double)c / (double)groups.Count);
                }
                // Also shown when no group needed loading, because the empty loop simply falls
                // through.
                MessageDialog.Show("Load Complete.", "Groups Loaded", false, MessageDialogStyle.Ok);
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
            finally
            {
                IsLoadingAllGroups = false;
                MainWindowVm.ProgressBars.Remove(pb);
            }
        }


        public ICommand ReclaimDatabaseSpaceCommand
        {
            get
            {
                return m_ReclaimDatabaseSpaceCommand ?? (m_ReclaimDatabaseSpaceCommand = new RelayCommand(ReclaimDatabaseSpace, CanReclaimDatabaseSpace));
            }
        }
        /// <summary>
        /// The parameter is ignored. Reclaim and cleanup share the IsCleaningDatabase flag, so
        /// either operation disables both.
        /// </summary>
        public bool CanReclaimDatabaseSpace(object p)
        {
            //we might get a repository or appserver
            return !IsCleaningDatabase;
        }
        public async void ReclaimDatabaseSpace(object p)
        {
            YesDialog dialog = new YesDialog();
            dialog.MessageText = string.Format("WARNING: Data will be permanently deleted!\n\nThis operation is designed for emergencies where a LocalDb/Express database has hit the maximum size cap (10 Gigabytes) or the physical hard drive has run out of free space. In these cases Alrora will stop functioning and either space must be allocated in the database or the physical hard drive. This operation performs the following operations:\n\n1. Remove historical statistical data\n2. Remove the oldest 10% of messages, regardless of their queue state.\n\nContinue with space reclamation?");
            dialog.Title = "Emergency Database Freespace?";
            // Only an explicit true continues. Closing the dialog yields false or null and cancels
            // before any state is changed.
            bool? dr = dialog.ShowDialog();
            if (dr != true)
            {
                return;
            }

            // The progress bar is added only after confirmation, so the cancel path leaves nothing
            // to remove.
            FrameworkElement pb = MainWindowVm.ProgressBars.AddWithReturn(WPFHelpers.CreateIndeterminateProgressBar());
            try
            {
                IsCleaningDatabase = true;

                // A Repository is used directly, and an ApplicationServer resolves to its
                // configuration-database repository. Any other parameter returns silently; finally
                // still clears the flag and removes the bar.
                Repository repository = p as Repository;
                if (repository == null)
                {
                    ApplicationServer appServer = p as ApplicationServer;
                    if (appServer == null)
                    {
                        return;
                    }
                    repository = appServer.Repositories.FirstOrDefault(r => r.IsConfigurationDatabase); //appserver may have more than one repo
                    if (repository == null)
                    {
                        return;
                    }
                }

                // The two database commands differ only in which of the five boolean arguments is
                // true: the fifth here, and the second in CleanupDatabase.
                await Proxy.RunDatabaseOperationAsync(new DatabaseOperationRequest(repository, false, false, false, false, true));
                MessageDialog.Show("Space reclamation complete.", "Operation Complete", false, MessageDialogStyle.Ok);
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
            finally
            {
                IsCleaningDatabase = false;
                MainWindowVm.ProgressBars.Remove(pb);
            }
        }

        public ICommand CleanupDatabaseCommand
        {
            get
            {
                // Uses the same busy flag as ReclaimDatabaseSpace.
                return m_CleanupDatabaseCommand ?? (m_CleanupDatabaseCommand = new RelayCommand(CleanupDatabase, (p) => { return !IsCleaningDatabase; }));
            }
        }

        public bool IsCleaningDatabase
        {
            get
            {
                return m_IsCleaningDatabase;
            }
            set
            {
                if (m_IsCleaningDatabase != value)
                {
                    m_IsCleaningDatabase = value;
                    RaisePropertyChanged("IsCleaningDatabase");
                }
            }
        }

        /// <summary>
        /// Unlike ReclaimDatabaseSpace, this runs without a confirmation dialog. It resolves the
        /// target repository the same way.
        /// </summary>
        public async void CleanupDatabase(object p)
        {
            FrameworkElement pb = MainWindowVm.ProgressBars.AddWithReturn(WPFHelpers.CreateIndeterminateProgressBar());
            try
            {
                IsCleaningDatabase = true;

                Repository repository = p as Repository;
                if (repository == null)
                {
                    ApplicationServer appServer = p as ApplicationServer;
                    if (appServer == null)
                    {
                        return;
                    }
                    repository = appServer.Repositories.FirstOrDefault(r => r.IsConfigurationDatabase); //appserver may have more than one repo
                    if (repository == null)
                    {
                        return;
                    }
                }

                await Proxy.RunDatabaseOperationAsync(new DatabaseOperationRequest(repository, false, true, false, false, false));
                MessageDialog.Show("Cleanup Complete.", "Operation Complete", false, MessageDialogStyle.Ok);
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
            finally
            {
                IsCleaningDatabase = false;
                MainWindowVm.ProgressBars.Remove(pb);
            }
        }

        public ICommand RestartAppServerAndPurgePluginsCommand
        {
            get
            {
                // Always executable. The parameter is ignored, because the target server is the
                // owning application server.
                return m_RestartAppServerAndPurgePluginsCommand ?? (m_RestartAppServerAndPurgePluginsCommand = new RelayCommand(async p => await RestartAndFlushPlugins(), (p) => { return true; }));
            }
        }
        private async Task RestartAndFlushPlugins()
        {
            try
            {
                // Read before the restart request and used afterwards to choose how the client
                // exits.
                var isRunningOnServer = SystemChannel.DocumentationDevice.IsRunningOnServer;

                var d = new YesDialog();
                d.MessageText = "Restart Alrora channel-host process(es) and flush plugin assembly files? The client application will be automatically shut down.";
                var dr = d.ShowDialog();
                if (dr != true)
                {
                    return;
                }

                // First throws when no server has IsOwner set. The catch below turns that into an
                // error dialog, and no restart is sent.
                ApplicationServer appServerToUse = ApplicationServers.First(a => a.IsOwner);
                await Proxy.RestartApplicationServerAsync(new RestartAppServerRequest(appServerToUse.ApplicationServerKey, resetRepository: false, withPluginPurge: true));

                //Give user time to read
                MainWindow.RestartWithPluginFlush = !isRunningOnServer;
                // Exactly one of RestartWithPluginFlush and RestartWithDelay is true, chosen by
                // isRunningOnServer. ShouldRestartClientOnExit is set before the close so the exit
                // path sees it.
                MainWindow.RestartWithDelay = isRunningOnServer;
                MainWindow.ShouldRestartClientOnExit = true;
                Application.Current.MainWindow.Close();
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        public ICommand RestartAppServerCommand
        {
            get
            {
                return m_RestartAppServerCommand ?? (m_RestartAppServerCommand = new RelayCommand(async p => await RestartAppServer(p, withPluginPurge: false), (p) => { return true; }));
            }
        }
        /// <summary>
        /// Does nothing when the parameter is not an ApplicationServer. RestartAppServerCommand
        /// always passes withPluginPurge false.
        /// </summary>
        private async Task RestartAppServer(object appServer, bool withPluginPurge)
        {
            try
            {
                ApplicationServer aps = appServer as ApplicationServer;
                if (aps == null)
                {
                    return;
                }

                // Shows a busy cursor for the duration of the request. finally resets it on both
                // success and failure.
                Mouse.OverrideCursor = Cursors.AppStarting;
                await Proxy.RestartApplicationServerAsync(new RestartAppServerRequest(aps.ApplicationServerKey, resetRepository: false, 
                                                                withPluginPurge: withPluginPurge));
                MessageDialog.Show("Restart Command Sent.", "Complete", false, MessageDialogStyle.Ok);
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        public ICommand AddTestGroupsCommand
        {
            get
            {
                return m_AddTestGroupsCommand ?? (m_AddTestGroupsCommand = new RelayCommand(AddTestGroups, (p) => { return true; }));
            }
        }

        private async void AddTestGroups(object p)
        {
            try
            {
                Repository repository = p as Repository;
                // Prefers a real, enabled, non-stalled server. Otherwise it takes the first entry,
                // and First throws on an empty list, which the catch reports.
                ApplicationServer appServer =
                    ApplicationServers.FirstOrDefault(a => !a.IsAllApplicationServer && !a.IsDisabled && !a.IsStalled) ??
                        ApplicationServers.First();
                var dialog = new AddDummyGroupsDialog(false, this, repository, appServer)
                {
                    Owner = Application.Current.MainWindow
                };

                var dr = dialog.ShowDialog();
                if (dr == true && dialog.NumGroups > 0)
                {
                    // The group count is capped, so a request for 5000 becomes 4000. The
                    // repository comes from the dialog's selection, not from the command
                    // parameter.
                    await AddDummyGroupsAsync(dialog.ChannelFile, dialog.SelectedRepository, appServer, Math.Min(dialog.NumGroups, 4000));
                }
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
        }

        public ICommand ShowProcessInfoCommand
        {
            get
            {
                return m_ShowProcessInfoCommand ?? (m_ShowProcessInfoCommand = new RelayCommand(ShowProcessInfo, (p) => { return true; }));
            }
        }

        public void ShowProcessInfo(object p)
        {
            try
            {
                // The as-cast yields null when the parameter is not a Guid, and the dialog
                // receives that null.
                Window dialog = new ProcessDialog(this,  p as Guid?);
                dialog.Owner = Application.Current.MainWindow;
                dialog.ShowDialog();
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
        }


        public List<DeviceImportSetting> DeviceImportSettings
        {
            get
            {
                // Loaded from client settings on first access and then cached. Changes to the list
                // are persisted only when SaveDeviceImportSettings writes it back.
                return m_DeviceImportSettings ?? (m_DeviceImportSettings = ClientSettings.GetDeviceImportFolders());
            }
        }

        public void SaveDeviceImportSettings()
        {
            ClientSettings.SetDeviceImportFolders(DeviceImportSettings);
        }

        public bool IsSelectedInConnectionUi
        {
            get
            {
                return m_IsSelectedInConnectionUi;
            }
            set
            {
                if (m_IsSelectedInConnectionUi != value)
                {
                    m_IsSelectedInConnectionUi = value;
                    RaisePropertyChanged("IsSelectedInConnectionUi");
                }
            }
        }

        public ICommand ConnectCommand
        {
            get
            {
                // After channels load, focus moves to the left bar, each server's repositories
                // view is refreshed, and topology auto-refresh starts. The command is enabled only
                // while the server is neither loaded nor loading.
                return m_ConnectCommand ?? (m_ConnectCommand = new RelayCommand(async p =>
                    {
                        await LoadChannelsAsync();
                        MainWindowVm.PrimarySelection = PrimarySelection.LeftBar;
                        ApplicationServers.ForEach(a => a.RepositoriesView.Refresh());
                        StartTopologyTabAutoRefresh();
                    }, (p) => { return !IsLoaded && !IsLoading; }));
            }
        }

        public  ICommand ConnectAndSelectCommand
        {
            get
            {
                return m_ConnectAndSelectCommand ?? (m_ConnectAndSelectCommand = new RelayCommand(p => 
                    { 
                        // Performs no loading itself; it only makes this view model the main
                        // window's selected server.
                        MainWindowVm.SelectedServer = this;
                    }, (p) => { return !IsLoaded && !IsLoading; }));
            }
        }

        public Dashboard Dashboard
        {
            get
            {
                if (m_Dashboard == null)
                {
                    // The dashboard view is created once and bound to this view model. The Loaded
                    // handler picks the all-groups entry when several groups exist, otherwise the
                    // default group. Because of the null check, a later Loaded event keeps the
                    // user's choice.
                    m_Dashboard = new Dashboard() { DataContext = this };
                    m_Dashboard.Loaded += (o, e) =>
                    {
                        if (DashboardSelectedGroup == null)
                        {
                            DashboardSelectedGroup = MultipleGroupsExist ? AllGroup : DefaultGroupVm;
                        }
                    };
                }
                return m_Dashboard;
            }
        }

        public ChannelStatisticVm SelectedDashboardChannel
        {
            get
            {
                return m_SelectedDashboardChannel;
            }
            set
            {
                // Notifies only on a real change, so rebinding the same item raises no event.
                if (m_SelectedDashboardChannel != value)
                {
                    m_SelectedDashboardChannel = value;
                    RaisePropertyChanged("SelectedDashboardChannel");
                }
            }
        }

        public bool FilterOnTopGroup
        {
            get
            {
                return m_FilterOnTopGroup;
            }
            set
            {
                if (m_FilterOnTopGroup != value)
                {
                    m_FilterOnTopGroup = value;
                    RaisePropertyChanged("FilterOnTopGroup");
                    // The dashboard is rebuilt only when the filter value actually changes.
                    RefreshDashboard();
                }
            }
        }
    }
}
