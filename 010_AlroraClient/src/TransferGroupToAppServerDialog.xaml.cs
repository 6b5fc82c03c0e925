/*
 * A dialog that moves checked channel groups of a server to another application server. The
 * constructors set the filters, check groups and choose a default target, and bind the dialog to
 * itself. Two lazily built collection views, one of application servers and one of groups, back
 * the pickers. Changing the target or any filter refreshes the groups view. The transfer command
 * asks for confirmation, hides the dialog and updates each group on a background task, reporting
 * progress and refreshing views through dispatched calls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Alrora.Core;
using Alrora.Share.Entity;

namespace Alrora.Client
{
	public partial class TransferGroupToAppServerDialog : WindowBase
	{
		private readonly ServerVm m_ServerVm;
		private ApplicationServer m_TargetApplicationServer;
        /// <summary>
        /// The views and commands start null and are created on first access by their properties,
        /// so each is built only once.
        /// </summary>
        private ICollectionView m_ApplicationServersView = null;
        private string m_GroupsFilter;
        private ApplicationServer m_ApplicationServerFilter = null;
        private Repository m_RepositoryFilter = null;
        private ICollectionView m_GroupsView = null;
        private RelayCommand m_TransferGroupsCommand = null;
        private RelayCommand m_SelectAllCommand = null;
        private RelayCommand m_DeselectAllCommand = null; 
        

		public TransferGroupToAppServerDialog()
		{
			InitializeComponent();
		}

		public TransferGroupToAppServerDialog(ServerVm serverVm):this()
		{
			m_ServerVm = serverVm;
            // The groups belong to the shared ServerVm, so check marks left from an earlier use
            // are cleared before anything is checked here.
            m_ServerVm.Groups.ForEach(g => g.IsChecked = false);
            // These setters refresh GroupsView, which builds the groups view on first use.
            ApplicationServerFilter = serverVm.AllApplicationServer;
            RepositoryFilter = serverVm.AllRepository;
		}

		public TransferGroupToAppServerDialog(ServerVm serverVm, IEnumerable<GroupVm> groups) : this(serverVm)
		{
            // Checked groups sort to the top of GroupsView, because its first sort key is
            // IsChecked, descending.
            groups.ForEach(g => g.IsChecked = true);
            SetTargetAppServer(null);
            DataContext = this;
		}

        public TransferGroupToAppServerDialog(ServerVm serverVm, Repository repository, ApplicationServer applicationServer) : this(serverVm)
        {
            RepositoryFilter = repository;
            // When nothing is checked, the given server is skipped as a target, so the dialog
            // opens on a different valid server.
            SetTargetAppServer(applicationServer);
            DataContext = this;
        }

        /// <summary>
        /// Picks a default target among visible servers that are not the "all" entry, disabled or
        /// stalled. For example, with valid servers A and B and the first checked group on A, the
        /// target is B. If A is the only valid server, it falls back to A, and that group is then
        /// hidden from the list.
        /// </summary>
        private void SetTargetAppServer(ApplicationServer applicationServer)
        {
            GroupVm firstChecked = m_ServerVm.Groups.FirstOrDefault(g => g.IsChecked);
            var validAppServers = ApplicationServersView.Cast<ApplicationServer>()
                                    .Where(a => !a.IsAllApplicationServer && !a.IsDisabled && !a.IsStalled).ToList();

            if (firstChecked == null)
                TargetApplicationServer = applicationServer == null
                                        ? validAppServers.FirstOrDefault()
                                        : validAppServers.FirstOrDefault(a => a.ApplicationServerKey != applicationServer.ApplicationServerKey);
            else
                TargetApplicationServer = validAppServers.FirstOrDefault(a => firstChecked.GroupEntity.ApplicationServerKey != a.ApplicationServerKey) ??
                                          validAppServers.FirstOrDefault();
        }

		public ServerVm ServerVm
		{
			get { return m_ServerVm; }
		}

		public ApplicationServer TargetApplicationServer
		{
            get { return m_TargetApplicationServer; }
            set
            {
                if (m_TargetApplicationServer != value)
                {
                    m_TargetApplicationServer = value;
                    RaisePropertyChanged("TargetApplicationServer");
                    // Groups already on the new target drop out of the filtered list.
                    GroupsView.Refresh();
                }
            }
		}
	    
        public ICollectionView ApplicationServersView
        {
            get
            {
                if (m_ApplicationServersView == null)
                {
                    m_ApplicationServersView = new ListCollectionView(m_ServerVm.ApplicationServers);
                    m_ApplicationServersView.Filter = i =>
                    {
                        var appServer = (ApplicationServer)i; 

                        //If a cluster exists, remove all from list, except owner of cluster.
                        if (m_ServerVm.ApplicationServers.Count(a => a.ClusterKey == appServer.ClusterKey) > 1 && !appServer.IsOwner)
                            return false;

                        return true;
                    };
                }
                return m_ApplicationServersView;
            }
        }

        public string GroupsFilter
        {
            get { return m_GroupsFilter; }
            set
            {
                if (m_GroupsFilter != value)
                {
                    m_GroupsFilter = value;
                    RaisePropertyChanged("GroupsFilter");
                    GroupsView.Refresh();
                }
            }
        }

        public ApplicationServer ApplicationServerFilter
        {
            get { return m_ApplicationServerFilter; }
            set
            {
                if (m_ApplicationServerFilter != value)
                {
                    m_ApplicationServerFilter = value;
                    RaisePropertyChanged("ApplicationServerFilter");
                    GroupsView.Refresh();
                }
            }
        }

        public Repository RepositoryFilter
        {
            get { return m_RepositoryFilter; }
            set
            {
                if (m_RepositoryFilter != value)
                {
                    m_RepositoryFilter = value;
                    RaisePropertyChanged("RepositoryFilter");
                    GroupsView.Refresh();
                }
            }
        }

        public ICollectionView GroupsView
        {
            get
            {
                if (m_GroupsView == null)
                {
                    var groupsView = new ListCollectionView(m_ServerVm.Groups);
                    // DeferRefresh applies both sort keys in one refresh instead of one refresh
                    // per key.
                    using (groupsView.DeferRefresh())
                    {
                        groupsView.SortDescriptions.Add(new System.ComponentModel.SortDescription("IsChecked", System.ComponentModel.ListSortDirection.Descending));
                        groupsView.SortDescriptions.Add(new System.ComponentModel.SortDescription("GroupEntity.Name", System.ComponentModel.ListSortDirection.Ascending));
                    }
                    groupsView.Filter = (f) =>
                    {
                        var g = (GroupVm)f;
                        // Hides groups already on the target. For example, with target key 7, a
                        // group whose ApplicationServerKey is 7 is filtered out.
                        if (TargetApplicationServer != null && g.GroupEntity.ApplicationServerKey == TargetApplicationServer.ApplicationServerKey)
                            return false;
                        // An "all" entry, like a null filter, lets every server or repository
                        // through.
                        if (ApplicationServerFilter != null && !ApplicationServerFilter.IsAllApplicationServer && ApplicationServerFilter.ApplicationServerKey != g.GroupEntity.ApplicationServerKey)
                            return false;
                        if (RepositoryFilter != null && !RepositoryFilter.IsAllRepository && RepositoryFilter.RepositoryKey != g.GroupEntity.RepositoryKey)
                            return false;
                        // Name matching is a case-insensitive substring test, and a blank filter
                        // matches every group.
                        return string.IsNullOrWhiteSpace(GroupsFilter) || g.GroupEntity.Name.IndexOf(GroupsFilter, StringComparison.InvariantCultureIgnoreCase) >= 0;
                    };
                    m_GroupsView = groupsView;
                }
                return m_GroupsView;
            }
        }

		private void Cancel_Click(object sender, RoutedEventArgs e)
		{
			// Unchecks every group in the shared collection so that a cancelled selection does not
			// carry into other views.
			m_ServerVm.Groups.ForEach(g => g.IsChecked = false);
			Close();
		}

        public ICommand TransferGroupsCommand
        {
            get
            {
                return m_TransferGroupsCommand ??
                    (m_TransferGroupsCommand = new RelayCommand(p => TransferGroupsAsync(), p => CanTransfer()));
            }
        }

        private bool CanTransfer()
        {
            // The command stays disabled until a target exists and at least one checked group
            // lives elsewhere. The "all" group is not excluded here, so toMove below can still be
            // empty.
            if (m_ServerVm == null || TargetApplicationServer == null)
                return false;
            return m_ServerVm.Groups.Where(g => g.IsChecked).Any(g => g.GroupEntity.ApplicationServerKey != TargetApplicationServer.ApplicationServerKey);
        }

        private void TransferGroupsAsync()
        {
            var mainWindow = ServerVm.MainWindowVm;
            // Every path that does not start the background task removes this progress bar again.
            var pb = (SimpleProgressBar)mainWindow.ProgressBars.AddWithReturn(new SimpleProgressBar { CanCancel = true });
            try
            {
                var toMove = this.ServerVm.Groups.Where(g => g.IsChecked && !g.GroupEntity.IsAllGroup).Where(g => g.GroupEntity.ApplicationServerKey != TargetApplicationServer.ApplicationServerKey)
                                 .OrderBy(g => g.GroupEntity.Name).ToList();
                if (!toMove.Any())
                {
                    mainWindow.ProgressBars.Remove(pb);
                    return;
                }

                var repo = toMove.First().GroupEntity.Repository;

                // The source servers are captured before the move so that their repository views
                // can be refreshed afterwards.
                var appServersToRefresh = toMove.Select(g => g.GroupEntity.ApplicationServer).Distinct().ToList();
                
                var message = string.Format("Move the following groups to {0}?\n\n{1}", TargetApplicationServer.MachineName, toMove.Stringify("\n"));
				// Anything other than a true result, including closing the dialog, aborts without
				// changes.
				if (new YesDialog {MessageText = message, Title = "Confirm Move"}.ShowDialog() != true)
                {
                    mainWindow.ProgressBars.Remove(pb);
                    return;
                }

                Hide();

                // The updates run off the UI thread, and all UI work inside is queued through the
                // dispatch helpers.
                Task.Run(() =>
                {
                    try
                    {
                        long i = 0;
                        int total = toMove.Count;
                        // Checked once before the loop: if the target showed no repositories, the
                        // first successful move triggers a one-time rebuild of its views.
                        bool resetRepositoriesView = ((ListCollectionView)TargetApplicationServer.RepositoriesView).Count == 0;
                        foreach (var g in toMove)
                        {
                            try
                            {
                                // Cancellation takes effect between groups, so any group already
                                // sent stays moved.
                                if (ServerVm.MainWindowVm.IsAppClosing || pb.CancellationTokenSource.IsCancellationRequested)
                                    break;
                                
                                // Need to set both the FK and the part of the Object Graph or we won't send the intended 
                                // entity/request to the App Server.
                                var oldApplicationServer = g.GroupEntity.ApplicationServer;
                                var oldApplicationServerKey = g.GroupEntity.ApplicationServerKey;
                                // The ApplicationServer reference is cleared while the key is set,
                                // so the proxy gets the new key. The reference is set to the
                                // target only after the update succeeds.
                                g.GroupEntity.ApplicationServer = null;
                                g.GroupEntity.ApplicationServerKey = TargetApplicationServer.ApplicationServerKey;
                                try
                                {
                                    this.ServerVm.Proxy.UpdateChannelGroup(g.GroupEntity);
                                }
                                catch
                                {
                                    // On failure both values are restored so the local entity
                                    // still matches its old server. The rethrow reaches the
                                    // per-group catch, which logs the error and continues with the
                                    // next group.
                                    g.GroupEntity.ApplicationServerKey = oldApplicationServerKey;
                                    g.GroupEntity.ApplicationServer = oldApplicationServer;
                                    throw;
                                }
                                g.GroupEntity.ApplicationServer = TargetApplicationServer;
                                
                                var curCount = Interlocked.Increment(ref i);
                                // For example, the 3rd of 12 groups sets the progress to 0.25.
                                DispatchAsync(() => pb.Progress = (double)curCount/total); 
                                if (curCount == 1 && resetRepositoriesView)
                                {
                                    DispatchAsync(() =>
                                    {
                                        TargetApplicationServer.RepositoriesView.Refresh();
                                        ServerVm.MainWindowVm.ServersUiVm.RepoControls.Where(r => r.ApplicationServer == TargetApplicationServer).ForEach(r => r.RebuildGroupsView());
                                    });
                                }

                                // Refresh repository every 5 moved groups, since it takes so long to move thousands of groups.
                                if (curCount%5 == 0 && ServerVm.MainWindowVm.SystemSelection == SystemSelection.Servers)
                                    DispatchAsync(() => ServerVm.MainWindowVm.ServersUiVm.RefreshRepo(repo));
                            }
                            catch (Exception ex1)
                            {
                                // Failures during application shutdown are not logged.
                                if (!ServerVm.MainWindowVm.IsAppClosing)
                                    ServerVm.Logger.ErrorFormat(5551, "Failed to move group '{0}' to application server '{1}': {2}", g.GroupEntity.Name, TargetApplicationServer.MachineName, ex1.GetExceptionChain(false));
                            }
                        }
                        // Reached after the loop finishes, even when it was cancelled or some
                        // groups failed. Per-group errors never get here, so the outer catch only
                        // sees failures outside the loop body.
                        Dispatch(Close);
                    }
                    catch (Exception ex)
                    {
                        Dispatch(() =>
                        {
                            Show();
                            DisplayErrorDialog(ex);
                        });
                    }
                    finally
                    {
                        // Runs on every outcome, so the repository views and the progress bar are
                        // always cleaned up.
                        DispatchAsync(() =>
                        {
                            ServerVm.MainWindowVm.ServersUiVm.RefreshRepo(repo);
                            appServersToRefresh.ForEach(a => a.RepositoriesView.Refresh());
                            mainWindow.ProgressBars.Remove(pb);
                        });
                    }
                });
            }
            catch (Exception ex)
            {
                Show();
                DisplayErrorDialog(ex);
            }
        }
        
        public ICommand SelectAllCommand
        {
            // Checks every group, including those hidden by the current filters.
            get { return m_SelectAllCommand ?? (m_SelectAllCommand = new RelayCommand(p => this.m_ServerVm.Groups.ToList().ForEach(g => g.IsChecked = true), p => true)); }
        }

        public ICommand DeselectAllCommand
        {
            get { return m_DeselectAllCommand ?? (m_DeselectAllCommand = new RelayCommand(p => this.m_ServerVm.Groups.ToList().ForEach(g => g.IsChecked = false), p => true)); }
        }
    }
}
