/*
 * Backs the groups section of the main window. It tracks the current group selection, filters and
 * sorts the selected server's groups for display, and runs the add, delete, save, revert and move
 * commands on them. The constructor ties it to the main window's server selection. On a server
 * switch it drops the cached collection view so the next read rebuilds it over the new server's
 * groups, and resets the repository and application server filters to that server's All entries.
 * Selecting a group subscribes to its entity for duplicate-name checks and opens an edit session
 * that saving commits and reverting cancels. Command failures are reported through an error dialog
 * rather than thrown.
 */
using Alrora.Core;
using Alrora.License;
using Alrora.Share;
using Alrora.Share.Entity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Alrora.Share.Logger;

namespace Alrora.Client
{
    using LogManager = Share.Logger.LogManager;

    public class GroupsUiVm : ViewModelBase
    {
        private static readonly ILogger Logger = LogManager.GetLogger("GroupsUiVm");

        private readonly MainWindowVm m_MainWindowVm;
        /// <summary>
        /// Raised after a newly created group has been added to the server's list and selected, but
        /// before its first save, so listeners see the group even if that save fails.
        /// </summary>
        public EventHandler<EventArgs> OnGroupAdded;

        #region Constructor

        public GroupsUiVm(MainWindowVm mainWindowVm)
        {
            m_MainWindowVm = mainWindowVm;

            // Both filters are set under one deferred refresh, so the view is filtered once
            // instead of once per setter. The first GroupsView read here also builds the view, so
            // the main window must already have a selected server.
            DeferRefresh(() =>
            {
                SelectedApplicationServer = mainWindowVm.SelectedServer.AllApplicationServer;
                SelectedRepository = mainWindowVm.SelectedServer.AllRepository;
            });
            m_MainWindowVm.OnSelectedServerChanged += (o, e) =>
            {
                // A cleared server selection is ignored, leaving the old view and filters in
                // place.
                if (mainWindowVm.SelectedServer == null) return;
                DeferRefresh(() =>
                {
                    // Dropping the cached view and announcing GroupsView makes the next read
                    // rebuild it over the new server's Groups. This must come before the filter
                    // assignments, or their refresh would run against the old server's view.
                    m_GroupsView = null;
                    RaisePropertyChanged("GroupsView");
                    SelectedApplicationServer = mainWindowVm.SelectedServer.AllApplicationServer;
                    SelectedRepository = mainWindowVm.SelectedServer.AllRepository;
                });
                // A selection left over from the previous server is replaced by the new server's
                // first group by name, skipping the All group and system groups, or by null if
                // there is none.
                if (SelectedGroup != null && SelectedGroup.Server != mainWindowVm.SelectedServer)
                {
                    SelectedGroup = mainWindowVm.SelectedServer.Groups.OrderBy(g => g.GroupEntity.Name).FirstOrDefault(g => !g.GroupEntity.IsAllGroup && !g.IsSystemGroup);    
                }
            };
        }

        public MainWindowVm MainWindowVm
        {
            get { return m_MainWindowVm; }
        }

        public ServerVm SelectedServer
        {
            get { return MainWindowVm.SelectedServer; }    
        }

        #endregion

        #region IsGroupNameFocused

        private bool m_IsGroupNameFocused;
        public bool IsGroupNameFocused
        {
            get { return m_IsGroupNameFocused; }
            set
            {
                if (m_IsGroupNameFocused != value)
                {
                    m_IsGroupNameFocused = value;
                    RaisePropertyChanged("IsGroupNameFocused");
                }
            }
        }
        #endregion

        #region SelectedGroup

        private GroupVm m_SelectedGroup;
        public GroupVm SelectedGroup
        {
            get { return m_SelectedGroup; }
            set
            {
                // Reassigning the same group is a no-op, so reselecting does not restart its edit
                // session.
                if (m_SelectedGroup == value) return;

                // The outgoing entity is unsubscribed first, so OnGroupChanged only reacts to Name
                // edits of the current selection.
                if (m_SelectedGroup != null)
                {
                    m_SelectedGroup.GroupEntity.PropertyChanged -= OnGroupChanged;
                }
                m_SelectedGroup = value;
                RaisePropertyChanged("SelectedGroup");
                if (SelectedGroup == null) return;
                
                m_SelectedGroup.GroupEntity.PropertyChanged += OnGroupChanged;
                // Opens the edit session that SaveGroupAsync ends and RevertGroup cancels. The
                // description load is started without being awaited, so the setter returns at
                // once.
                SelectedGroup.GroupEntity.BeginEdit();
                SelectedGroup.LoadDescriptionAsync(false);
            }
        }
        #endregion

        #region SelectedGroups

        private List<GroupVm> m_SelectedGroups;
        public List<GroupVm> SelectedGroups
        {
            get { return m_SelectedGroups; }
            set
            {
                if (m_SelectedGroups == value) return;
                m_SelectedGroups = value;
                RaisePropertyChanged("SelectedGroups");
                // A null list is announced but leaves IsSingleChannelSelected and
                // SelectedGroupName at their previous values.
                if (SelectedGroups == null) return;
                IsSingleChannelSelected = (SelectedGroups.Count == 1);
                if (SelectedGroups.Count == 0)
                {
                    SelectedGroupName = string.Empty;
                }
                else
                {
                    // For one item the name is taken from SelectedGroup rather than from the list
                    // entry. For three items the text reads "Multiple Groups Selected (3)".
                    SelectedGroupName = IsSingleChannelSelected ? SelectedGroup.GroupEntity.Name : string.Format("Multiple Groups Selected ({0})", SelectedGroups.Count);
                }
            }
        }
        #endregion

        #region SelectedGroupName

        private string m_SelectedGroupName;
        public string SelectedGroupName
        {
            get { return m_SelectedGroupName; }
            set
            {
                if (m_SelectedGroupName != value)
                {
                    m_SelectedGroupName = value;
                    RaisePropertyChanged("SelectedGroupName");
                }
            }
        }

        #endregion

        #region IsSingleChannelSelected

        private bool m_IsSingleChannelSelected;
        public bool IsSingleChannelSelected
        {
            get { return m_IsSingleChannelSelected; }
            set
            {
                if (m_IsSingleChannelSelected != value)
                {
                    m_IsSingleChannelSelected = value;
                    RaisePropertyChanged("IsSingleChannelSelected");
                }
            }
        }
        #endregion
        
        #region ShowGroupCommand

        private RelayCommand m_ShowGroupCommand;
        public ICommand ShowGroupCommand
        {
            get
            {
                // Each command is created on first read and cached, so bindings always get the
                // same instance. This one only runs when its parameter is a GroupVm.
                return m_ShowGroupCommand ?? (m_ShowGroupCommand
                    = new RelayCommand(p => ShowGroup((GroupVm)p), p => p is GroupVm));
            }
        }

        private void ShowGroup(GroupVm groupVm)
        {
            // All three filters are cleared before selecting, so the target group passes the view
            // filter. With the text filter empty, the All group and system groups stay hidden.
            GroupsFilter = "";
            SelectedApplicationServer = SelectedServer.AllApplicationServer;
            SelectedRepository = SelectedServer.AllRepository;
            SelectedGroup = groupVm;
            MainWindowVm.PrimarySelection = PrimarySelection.LeftBar;
            MainWindowVm.SystemSelection = SystemSelection.Groups;
        }

        #endregion

        #region AddGroupCommand

        private RelayCommand m_AddGroupCommand;
        public ICommand AddGroupCommand
        {
            get
            {
                return m_AddGroupCommand ?? (m_AddGroupCommand
                    = new RelayCommand(p => AddNewGroup(), p => CanAddGroup()));
            }
        }

        private bool CanAddGroup()
        {
            // Without license info adding is disabled, and any product other than Lite is
            // unrestricted.
            if (SelectedServer.LicenseInfo == null) return false;
            if (SelectedServer.LicenseInfo.Product != ProductType.Lite) return true;    // No restriction
            // Under Lite, adding is allowed only while no user group exists (ignoring the All
            // group, deleted groups and system groups), so at most one can be created.
            return !SelectedServer.Groups.Any(g => !g.GroupEntity.IsAllGroup && !g.GroupEntity.IsDeleted &&  !g.GroupEntity.IsSystemGroup);
        }

        private async void AddNewGroup()
        {
            try
            {
                if (SelectedServer == null) return;
                // Defaults are the first non-All application server and the first Queue
                // repository. When either is missing, its key stays Guid.Empty and the save below
                // throws on the null reference and shows an error, while the unsaved group stays
                // listed as new.
                var appServer = SelectedServer.ApplicationServers.FirstOrDefault(a=>!a.IsAllApplicationServer);
                var repo = SelectedServer.Repositories.FirstOrDefault(r => r.RepositoryType == RepositoryType.Queue);
                var group = new ChannelGroup()
                {
                    Name = SelectedServer.GetNextGroupName(),
                    IsNew = true,
                    ChannelGroupKey = Guid.NewGuid(),
                    ApplicationServerKey = (appServer == null ? Guid.Empty : appServer.ApplicationServerKey),
                    ApplicationServer = appServer,
                    ExecutionGroupKey = VelreVanDefaults.DefaultExecutionGroup,
                    Repository = repo,
                    RepositoryKey = (repo == null ? Guid.Empty : repo.RepositoryKey)
                };
			    
                // The group is added and selected before saving, which opens its edit session and
                // hooks it into the duplicate-name check.
                SelectedGroup = SelectedServer.Groups.AddWithReturn(new GroupVm(group, SelectedServer));

                // The handler is copied to a local so it cannot be cleared between the null check
                // and the call.
                var evt = OnGroupAdded;
                if (evt != null) evt.Invoke(this, new EventArgs());

                await SaveGroupAsync(SelectedGroup);
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
        }

        #endregion

        #region DeleteGroupCommand

        private RelayCommand m_DeleteGroupCommand;
        public ICommand DeleteGroupCommand
        {
            get
            {
                return m_DeleteGroupCommand ?? (m_DeleteGroupCommand
                    = new RelayCommand(p => DeleteGroup((GroupVm)p), p => p is GroupVm));
            }
        }

        /// <summary>
        /// System groups are silently ignored, and confirmation is asked only when the group has
        /// channels, so an empty group is deleted without a prompt. The command discards the
        /// returned task, so failures surface only through the error dialog here.
        /// </summary>
        private async Task DeleteGroup(GroupVm groupVm)
        {
            try
            {
                if (groupVm.IsSystemGroup) return;
                if (groupVm.HasChannels)
                {
                    var messageText = string.Format("Delete {0}? All tabs and channels will be permanently removed!\n\n{0}", groupVm.GroupEntity.Name);
                    if (new YesDialog { MessageText = messageText }.ShowDialog() != true)
                    {
                        return;
                    }
                }
                await DeleteGroupInternal(groupVm);
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
        }
        #endregion

        #region DeleteGroupsCommand

        private RelayCommand m_DeleteGroupsCommand;
        public ICommand DeleteGroupsCommand
        {
            get
            {
                return m_DeleteGroupsCommand ?? (m_DeleteGroupsCommand
                    = new RelayCommand(p => DeleteGroups(), p => CanDeleteGroup()));
            }
        }

        private bool CanDeleteGroup()
        {
            // IsDeleting keeps the command disabled while a batch is running, so a second batch
            // cannot start over the same selection.
            return !IsDeleting && SelectedGroups != null && SelectedGroups.Count >= 1;
        }

        private bool m_IsDeleting;
        public bool IsDeleting
        {
            get { return m_IsDeleting; }
            set
            {
                if (m_IsDeleting != value)
                {
                    m_IsDeleting = value;
                    RaisePropertyChanged("IsDeleting");
                }
            }
        }

        private async void DeleteGroups()
        {
            IsDeleting = true;
            // The progress bar is created before the try so the finally removes it on every path,
            // including the early returns below.
            var delProgress = (SimpleProgressBar) MainWindowVm.ProgressBars.AddWithReturn(new SimpleProgressBar() {CanCancel = true});
            try
            {
                // System, All and default groups are dropped from the batch. If nothing remains,
                // the method returns without asking.
                var groupsToRemove = SelectedGroups.Where(g => !g.IsSystemGroup && !g.GroupEntity.IsAllGroup && !g.IsDefaultGroup).ToList();
                if (!groupsToRemove.Any()) return;

                var messageText = string.Format("Delete the following groups? All tabs and channels will be permanently removed!\n\n{0}", groupsToRemove.Stringify("\n"));
                if (new YesDialog { MessageText = messageText }.ShowDialog() != true)
                {
                    return;
                }

                groupsToRemove.Reverse();
                var counter = 0;
                                
                foreach (var group in groupsToRemove)
                {
                    // Cancelling the progress bar or closing the app stops before the next group
                    // and returns at once, skipping the reselection below. Groups already removed
                    // stay removed.
                    if (MainWindowVm.IsAppClosing || delProgress.CancellationTokenSource.IsCancellationRequested) return;
                    var groupName = group.GroupEntity.Name;
                    try
                    {
                        await DeleteGroupInternal(group);
                        // Progress counts only successful deletes. With four groups, the second
                        // success sets 2 / 4.0 = 0.5, while a failure is logged and the loop
                        // continues without advancing the bar.
                        delProgress.Progress = ++counter / (double) (groupsToRemove.Count);
                    }
                    catch (Exception ex)
                    {
                        Logger.WarnFormat(
                            5552, "Failed to delete group {0}: {1}", 
                            groupName, 
                            ex.GetExceptionChain(false));
                    }
                }
                // If the server's current group was among those deleted, it falls back to the
                // first remaining group that is neither deleted nor a system group.
                if (SelectedServer.SelectedGroup.GroupEntity.IsDeleted)
                {
                    SelectedServer.SelectedGroup = SelectedServer.Groups.FirstOrDefault(g => !g.GroupEntity.IsDeleted && !g.IsSystemGroup);
                }

            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
            finally
            {
                MainWindowVm.ProgressBars.Remove(delProgress);
                IsDeleting = false;
            }
        }

        /// <summary>
        /// Server-side channels are deleted tab by tab before each tab is removed, and the group
        /// itself goes last. Local lists are updated only after every awaited call has succeeded,
        /// so an exception partway leaves the group listed with whatever tabs remain.
        /// </summary>
        private async Task DeleteGroupInternal(GroupVm group)
        {
            foreach (var tab in group.Tabs.Where(t => !t.IsSystemTab).ToList())
            {
                // Only channels the statistics cache still lists as not deleted are sent, looked
                // up by the tab's ChannelGroupKey and addressed to the group's execution group.
                var channels = group.Server.StatsCache.GetTabStatistics(tab.TabEntity.ChannelGroupKey).Where(s => !s.IsDeleted).ToList();
                await group.Server.Proxy.DeleteChannelsAsync(new ChannelDeleteRequest(group.GroupEntity.ExecutionGroupKey, channels.Select(c => c.ChannelKey).ToList()));
                await group.RemoveTabAsync(tab);
            }
            // A group still marked new was never added on the server, so only the local removal
            // applies to it.
            if (!group.GroupEntity.IsNew)
            {
                await group.Server.Proxy.DeleteChannelGroupAsync(group.GroupEntity.ChannelGroupKey);
            }
            group.GroupEntity.Repository.ChannelGroups.Remove(c => c.ChannelGroupKey == group.GroupEntity.ChannelGroupKey);
            group.Server.Groups.Remove(group);
        }
        #endregion

        #region SaveGroupCommand

        private RelayCommand m_SaveGroupCommand;
        public ICommand SaveGroupCommand
        {
            get
            {
                return m_SaveGroupCommand ?? (m_SaveGroupCommand
                    = new RelayCommand(p => SaveGroupAsync(), p => CanSaveGroup()));
            }
        }

        private bool CanSaveGroup()
        {
	        // Enabled when at least one selected group is new or has unsaved changes, has a
	        // non-blank name, and is not flagged as a duplicate name.
	        return SelectedGroups != null && SelectedGroups.Any(g => (g.GroupEntity.IsDirty || g.GroupEntity.IsNew) && !g.IsDuplicateName && !string.IsNullOrWhiteSpace(g.GroupEntity.Name));
        }

        private async Task SaveGroupAsync()
        {
	        try
	        {
		        // Groups are saved one at a time from a snapshot of the selection. The first
		        // failure, already reported by the inner save, stops the rest.
		        foreach (var group in SelectedGroups.ToList())
		        {
			        if (!await SaveGroupAsync(group, false)) break;
		        }
	        }
	        finally
	        {
		        // Repository views are refreshed once for every application server here, because
		        // each inner save was told to skip its own refresh.
		        DispatchAsync(() =>
		        {
			        SelectedServer.ApplicationServers.ForEach(a => a.RepositoriesView.Refresh());
		        });
	        }

        }

        public async Task<bool> SaveGroupAsync(GroupVm group, bool refreshRepoViews = true)
        {
            try
            {
                // The clone has its channels, children, repository and application server cleared,
                // so the request carries only the group's own data.
                var clone = Serialization.Clone(group.GroupEntity);
                clone.Channels.Clear();
                // The missing-repository and missing-application-server checks run on the clone
                // before those references are cleared. The exception is caught below, shown, and
                // the method returns false.
                if (clone.Repository == null) throw new Exception(string.Format("Can't save group {0} with an unset repository.", group.GroupEntity.Name));
                clone.Repository = null;
                if (clone.ApplicationServer == null) throw new Exception(string.Format("Can't save group {0} with an unset application server.", group.GroupEntity.Name));
                clone.ApplicationServer = null;
                clone.Children.Clear();
                // A new or changed note is saved alongside the group and awaited only at the end,
                // so a note failure is reported after the group itself was already stored.
                Task saveNote = null;
		        if (clone.Note != null)
		        {
			        if (clone.Note.IsNew || clone.Note.IsDirty)
			        {
				        saveNote = SelectedServer.Proxy.SaveNoteAsync(clone.Note);
			        }
		        }
                if (group.GroupEntity.IsNew)
                {
                    await SelectedServer.Proxy.AddChannelGroupAsync(clone);
                }
                else
                {
                    await SelectedServer.Proxy.UpdateChannelGroupAsync(clone);
                }
                // Commits the edit session on success, which clears IsDirty, reopens it for the
                // selected group, and requeries the command states. A failed save leaves the edit
                // open so Revert still works.
                group.GroupEntity.EndEdit();
                if (group == SelectedGroup) group.GroupEntity.BeginEdit();
                InvalidateRequerySuggested();
                // New tabs are saved only after the group's add or update has completed.
                if (group.Tabs.Any(t => t.TabEntity.IsNew))
                {
                    await SelectedServer.SaveTabsAsync();
                }
                if (refreshRepoViews && group.GroupEntity.ApplicationServer != null)
                {
                    DispatchAsync(()=>
                    {
                        group.GroupEntity.ApplicationServer.RepositoriesView.Refresh();
                    });
                }
                if (saveNote != null)
                {
                    await saveNote;
                }
                return true;
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
            return false;
        }
        #endregion

        #region RevertGroupCommand

        private RelayCommand m_RevertGroupCommand;
        public ICommand RevertGroupCommand
        {
            get
            {
                return m_RevertGroupCommand ?? (m_RevertGroupCommand
                    = new RelayCommand(p => RevertGroup(), p => CanRevertGroup()));
            }
        }

        private bool CanRevertGroup()
        {
            // Unlike save, revert ignores new groups without edits and does not look at names.
            return SelectedGroups != null && SelectedGroups.Any(g => (g.GroupEntity.IsDirty));
        }

        private void RevertGroup()
        {
            // Every selected group is rolled back, dirty or not, and a fresh edit session is
            // opened at once so later edits can be reverted again.
            foreach (var group in SelectedGroups.ToList())
            {
                group.GroupEntity.CancelEdit();
                group.GroupEntity.BeginEdit();
            }
        }

        #endregion

        #region MoveToAppServerCommand

        private RelayCommand m_MoveToAppServerCommand;
        public ICommand MoveToAppServerCommand
        {
            get
            {
                return m_MoveToAppServerCommand ?? (m_MoveToAppServerCommand
                    = new RelayCommand(p => MoveToAppServer(), p => CanMoveToAppServer()));
            }
        }

        private bool CanMoveToAppServer()
        {
            if (SelectedGroup == null) return false;
            // Moving needs more than one distinct cluster among enabled, non-stalled, non-All
            // application servers. Servers in clusters A, A and B give two clusters and enable it;
            // A and A give one and disable it.
            var appClusters = SelectedServer.ApplicationServers.Where(a => !a.IsAllApplicationServer && !a.IsDisabled && !a.IsStalled).Select(a => a.ClusterKey).Distinct().ToList();
            return SelectedGroup != null && appClusters.Count > 1;
        }

        private void MoveToAppServer()
        {
            // The dialog receives the whole multi-selection, not just SelectedGroup, and is
            // centred over the main window.
            var dlg = new TransferGroupToAppServerDialog(SelectedServer, SelectedGroups);
            dlg.Owner = MainWindowVm.MainWindow;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dlg.ShowDialog();
        }

        #endregion

        #region ToggleFilterCommand

        private RelayCommand m_ToggleFilterCommand;
        public ICommand ToggleFilterCommand
        {
            get
            {
                return m_ToggleFilterCommand ?? (m_ToggleFilterCommand
                    = new RelayCommand(p =>
                    {
                        // Showing the filter changes nothing else. Hiding it resets the repository
                        // and application server filters to All inside one deferred view refresh,
                        // and leaves the text filter as it is.
                        IsFilterVisibile = !IsFilterVisibile;
                        if (IsFilterVisibile) return;
                        using (GroupsView.DeferRefresh())
                        {
                            SelectedApplicationServer = SelectedServer.AllApplicationServer;
                            SelectedRepository = SelectedServer.AllRepository;
                        }
                    }, p => true));
            }
        }

        private bool m_IsFilterVisibile;
        public bool IsFilterVisibile
        {
            get { return m_IsFilterVisibile; }
            set
            {
                if (m_IsFilterVisibile != value)
                {
                    m_IsFilterVisibile = value;
                    RaisePropertyChanged("IsFilterVisibile");
                }
            }
        }
        #endregion

        #region GroupsFilter

        private string m_GroupsFilter;
        public string GroupsFilter
        {
            get { return m_GroupsFilter; }
            set
            {
                if (m_GroupsFilter != value)
                {
                    m_GroupsFilter = value;
                    RaisePropertyChanged("GroupsFilter");
                    // Refreshes directly rather than through RefreshGroupsView, so a text change
                    // is never held back by m_IsRefreshDeferred.
                    GroupsView.Refresh();
                }
            }
        }
        #endregion

        #region SelectedRepository

        private Repository m_SelectedRepository;
        public Repository SelectedRepository
        {
            get { return m_SelectedRepository; }
            set
            {
                if (m_SelectedRepository != value)
                {
                    m_SelectedRepository = value;
                    RaisePropertyChanged("SelectedRepository");
                    RefreshGroupsView();
                }
            }
        }
        #endregion

        #region SelectedApplicationServer

        private ApplicationServer m_SelectedApplicationServer;
        public ApplicationServer SelectedApplicationServer
        {
            get { return m_SelectedApplicationServer; }
            set
            {
                if (m_SelectedApplicationServer != value)
                {
                    m_SelectedApplicationServer = value;
                    RaisePropertyChanged("SelectedApplicationServer");
                    RefreshGroupsView();
                }
            }
        }
        #endregion

        #region Refresh And Group View

        /// <summary>
        /// True only while DeferRefresh runs its action. During that time the repository and
        /// application server setters skip their own refresh.
        /// </summary>
        private bool m_IsRefreshDeferred;
        private void RefreshGroupsView()
        {
            if (m_IsRefreshDeferred) return;
            GroupsView.Refresh();
        }

        private void DeferRefresh(Action action)
        {
            m_IsRefreshDeferred = true;
            action();
            m_IsRefreshDeferred = false;
            GroupsView.Refresh();
        }

        private ICollectionView m_GroupsView;
        public ICollectionView GroupsView
        {
            get
            {
                // Built lazily over the current server's Groups and cached until a server change
                // clears it.
                if (m_GroupsView != null) return m_GroupsView;
                m_GroupsView = new ListCollectionView(MainWindowVm.SelectedServer.Groups);
                using (m_GroupsView.DeferRefresh())
                {
                    // New groups sort first (true before false), then by name. Both sort keys are
                    // added under a deferred refresh so the view sorts once.
                    m_GroupsView.SortDescriptions.Add(new SortDescription("GroupEntity.IsNew", ListSortDirection.Descending));
                    m_GroupsView.SortDescriptions.Add(new SortDescription("GroupEntity.Name", ListSortDirection.Ascending));
                }
                m_GroupsView.Filter = f =>
                {
                    var g = (GroupVm)f;
                    // New groups always pass whatever the filters, so a freshly added group stays
                    // visible while it is being edited.
                    if (g.GroupEntity.IsNew) return true;
                    if (SelectedApplicationServer != SelectedServer.AllApplicationServer && g.GroupEntity.ApplicationServer != SelectedApplicationServer) return false;
                    if (SelectedRepository != SelectedServer.AllRepository && g.GroupEntity.Repository != SelectedRepository) return false;
                    // Entered text decides alone and ignores case, so "lab" matches "Main Lab".
                    // The All group and system groups then also show if their names match; with no
                    // text, both kinds are hidden.
                    if (!string.IsNullOrWhiteSpace(GroupsFilter))
                    {
                        return g.GroupEntity.Name.IndexOf(GroupsFilter, StringComparison.InvariantCultureIgnoreCase) >= 0;
                    }
                    return !g.GroupEntity.IsAllGroup && !g.IsSystemGroup;
                };
                return m_GroupsView;
            }
        }
        #endregion
        
        private void OnGroupChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Name edits matter. The count includes the selected group itself, so more than
            // one match means a duplicate: "Main" and "main" give 2.
            if (e.PropertyName != "Name") return;
            var isDuplicateName = SelectedServer.Groups.Count(g => string.Compare(g.GroupEntity.Name, SelectedGroup.GroupEntity.Name, StringComparison.InvariantCultureIgnoreCase) == 0) > 1;
            // Only the selected group's flag is updated, and commands are requeried only when it
            // flips, which re-evaluates CanSaveGroup.
            if (SelectedGroup.IsDuplicateName == isDuplicateName) return;
            SelectedGroup.IsDuplicateName = isDuplicateName;
            InvalidateRequerySuggested();
        }
    }
}
