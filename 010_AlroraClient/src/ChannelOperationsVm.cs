/*
 * View model for a channel operations dialog. It exposes sorted, filtered collection views over
 * the main window's channels and over the server's groups, and it exposes commands that act on
 * whatever list the view has put in SelectedChannels. Each filter property stores its value,
 * raises change notification and re-runs the matching view's filter lambda. Those lambdas read the
 * properties live, so a refresh is all that is needed to apply a new filter. Commands are
 * RelayCommands built lazily on first access. Their can-execute checks read the current selection,
 * and the work itself is done by ChannelVm, TabVm and ServerVm methods.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Alrora.Core;
using Alrora.Device;
using Alrora.Share;
using Alrora.Share.Entity;
using System;
using System.Threading.Tasks;
using System.Windows.Threading;
using Ionic.Zip;
using System.IO;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Globalization;

namespace Alrora.Client
{
  public class ChannelOperationsVm : ViewModelBase
  {
    /// <summary>
    /// Server whose channels, groups and repositories every view and command works against; it is
    /// set once by either constructor.
    /// </summary>
    private readonly ServerVm m_ServerVm;
    /// <summary>
    /// Assigned by the dialog and null until then; every can-execute check treats null as no
    /// selection.
    /// </summary>
    private List<ChannelVm> m_SelectedChannels;

    /// <summary>
    /// Starts with the server's all-group and the synthetic "All" repository, so neither narrows
    /// the channel list. Setting SelectedGroup also loads that group's channels if needed and picks
    /// its first tab.
    /// </summary>
    public ChannelOperationsVm(ServerVm serverVm)
    {
      m_ServerVm = serverVm;
      SelectedGroup = Server.AllGroup;
      SelectedRepository = AllRepo;
    }

    /// <summary>
    /// Preselects the group and tab the dialog was opened from. A system or search tab is swapped
    /// for its group's first tab. If there is none, the constructor returns early with group, tab
    /// and repository still null, and the channel filter treats each null as no restriction.
    /// </summary>
    public ChannelOperationsVm(TabVm tabVm)
    {
      m_ServerVm = tabVm.Group.Server;
      //Find a tab to select by default
      if (tabVm.IsSystemTab || tabVm.IsSearchTab)
        tabVm = tabVm.Group.FirstTab;
      if (tabVm == null)//No tabs?
        return;
      SelectedGroup = tabVm.Group;
      // This overrides the tab that the SelectedGroup setter just chose. If the replacement tab is
      // still a system tab, the group's tab whose ChannelGroupKey equals VelreVanDefaults.AllTab
      // is used instead; otherwise the given tab is kept.
      SelectedTab = tabVm.IsSystemTab ? tabVm.Group.TabsWithAll.FirstOrDefault(t => t.TabEntity.ChannelGroupKey == VelreVanDefaults.AllTab) : tabVm;
      SelectedRepository = AllRepo;
    }

    public ServerVm Server
    {
      get { return m_ServerVm; }
    }

    /// <summary>
    /// A new list refreshes MoveToGroupsView, because that view's filter depends on the
    /// repositories of the selected channels.
    /// </summary>
    public List<ChannelVm> SelectedChannels
    {
      get { return m_SelectedChannels; }
      set
      {
        if (!Equals(m_SelectedChannels, value))
        {
          m_SelectedChannels = value;
          RaisePropertyChanged("SelectedChannels");
          ((ICollectionView)MoveToGroupsView).Refresh();
        }
      }
    }

    List<string> m_DashboardStates;
    /// <summary>
    /// Entries for the state filter. "All" turns state filtering off; the other entries are enum
    /// names compared as text against each channel's statistic state code.
    /// </summary>
    public List<string> DashboardStates
    {
      get
      {
        return m_DashboardStates ?? (m_DashboardStates = new List<string>(new[]
        {
        "All",
        ChannelState.Running.ToString(),
        ChannelState.Stopped.ToString(),
      }));
      }
    }

    private IEditableCollectionView m_ChannelsView;
    /// <summary>
    /// The view is built once over the main window's full channel collection and sorted by group
    /// name, then tab name, then Sequence. Its filter reads the filter properties at evaluation
    /// time, so Refresh is enough to apply a change.
    /// </summary>
    public IEditableCollectionView ChannelsView
    {
      get
      {
        if (m_ChannelsView == null)
        {
          var view = new ListCollectionView(Server.MainWindowVm.Channels);
          view.SortDescriptions.Add(new SortDescription("Tab.Group.GroupEntity.Name", ListSortDirection.Ascending));
          view.SortDescriptions.Add(new SortDescription("Tab.TabEntity.Name", ListSortDirection.Ascending));
          view.SortDescriptions.Add(new SortDescription("ChannelEntity.Sequence", ListSortDirection.Ascending));
          view.Filter = (c =>
          {
            var channel = (ChannelVm) c;
            // Channels of other servers, and system or summary channels, are excluded before any
            // user filter is looked at.
            if (!ReferenceEquals(channel.Tab.Group.Server, Server)
                || channel.ChannelEntity.IsSystemEntity || channel.ChannelEntity.IsSummaryChannel)
              return false;
            // Name match is a trimmed, case-insensitive substring test in the current culture; for
            // example, a filter of " ord " keeps "Orders".
            if (!string.IsNullOrWhiteSpace(ChannelNameFilter) &&
                channel.ChannelName.IndexOf(ChannelNameFilter.Trim(), 0, StringComparison.CurrentCultureIgnoreCase) < 0)
              return false;
            // A null selection or the all-group does not narrow; any other group keeps only
            // channels whose tab belongs to that exact group instance.
            if (SelectedGroup != null && !SelectedGroup.GroupEntity.IsAllGroup && (!ReferenceEquals(channel.Tab.Group, SelectedGroup)))
              return false;
            if ((SelectedTab != null) && (!SelectedTab.TabEntity.IsAllTab && !ReferenceEquals(channel.Tab, SelectedTab)))
              return false;
            // The synthetic repository is recognised here by its Catalog text "All", not by
            // reference, so any repository with that catalog disables repository filtering.
            if ((SelectedRepository != null) && (SelectedRepository.Catalog != "All")
                && channel.Tab.Group.GroupEntity.RepositoryKey != SelectedRepository.RepositoryKey)
              return false;
            // The state code is turned into invariant-culture text and must equal the chosen
            // DashboardStates entry exactly; a null, empty or "All" filter skips the test.
            if (!string.IsNullOrEmpty(StateFilter) && StateFilter != "All" && (channel.ChannelStatistic.ChannelStatistic.ActualStateTypeCode.ToString(CultureInfo.InvariantCulture) != StateFilter))
              return false;
            return true;
          });

          m_ChannelsView = view;
        }
        return m_ChannelsView;
      }
    }
    private IEditableCollectionView m_GroupsWithAllView;
    /// <summary>
    /// Groups for the source selector. The all-group is always kept, and sorting IsAllGroup
    /// descending puts it first because true sorts after false. The other groups must be
    /// non-system, belong to this server and contain GroupFilter, ignoring case in the invariant
    /// culture.
    /// </summary>
    public IEditableCollectionView GroupsWithAllView
    {
      get
      {
        if (m_GroupsWithAllView == null)
        {
          var view = new ListCollectionView(Server.Groups);
          view.SortDescriptions.Add(new SortDescription("GroupEntity.IsAllGroup", ListSortDirection.Descending));
          view.SortDescriptions.Add(new SortDescription("GroupEntity.Name", ListSortDirection.Ascending));
          view.Filter = (g =>
          {
            var groupVm = (GroupVm) g;
            return groupVm.GroupEntity.IsAllGroup || (!groupVm.IsSystemGroup
                                                      && ReferenceEquals(groupVm.Server, Server)
                                                      && (string.IsNullOrWhiteSpace(GroupFilter) || groupVm.GroupEntity.Name.IndexOf(GroupFilter, 0, StringComparison.InvariantCultureIgnoreCase) >= 0));
          });
          m_GroupsWithAllView = view;
        }
        return m_GroupsWithAllView;
      }
    }

    private IEditableCollectionView m_GroupsView;
    /// <summary>
    /// Target-group list: it drops the all-group and system groups, keeps names containing
    /// TargetGroupFilter, and sorts by name.
    /// </summary>
    public IEditableCollectionView GroupsView
    {
      get
      {
        if (m_GroupsView == null)
        {
          var view = new ListCollectionView(Server.Groups);
          view.SortDescriptions.Add(new SortDescription("GroupEntity.IsAllGroup", ListSortDirection.Descending));
          view.SortDescriptions.Add(new SortDescription("GroupEntity.Name", ListSortDirection.Ascending));
          view.Filter = (g =>
          {
            var groupVm = (GroupVm) g;
            return (!groupVm.GroupEntity.IsAllGroup) && !groupVm.IsSystemGroup
                   && (string.IsNullOrWhiteSpace(TargetGroupFilter) || groupVm.GroupEntity.Name.IndexOf(TargetGroupFilter, 0, StringComparison.InvariantCultureIgnoreCase) >= 0);
          });
          m_GroupsView = view;
        }
        return m_GroupsView;
      }
    }
    private IEditableCollectionView m_MoveToGroupsView;
    /// <summary>
    /// Groups the selection can be moved into. The filter runs per group on each refresh. It
    /// returns nothing unless the selection is non-empty and every selected channel's group uses
    /// one distinct Repository. For example, channels from two repositories give an empty list;
    /// channels from one repository show only non-system, non-all groups with that RepositoryKey
    /// that also match TargetGroupFilter.
    /// </summary>
    public IEditableCollectionView MoveToGroupsView
    {
      get
      {
        if (m_MoveToGroupsView == null)
        {
          var view = new ListCollectionView(Server.Groups);
          view.SortDescriptions.Add(new SortDescription("GroupEntity.IsAllGroup", ListSortDirection.Descending));
          view.SortDescriptions.Add(new SortDescription("GroupEntity.Name", ListSortDirection.Ascending));
          view.Filter = (g =>
          {
            var groupVm = (GroupVm)g;
            if (SelectedChannels == null || !SelectedChannels.Any()) return false;
            List<Repository> reposourcesOfSelectedChannels = SelectedChannels.Select(c => c.Tab.Group.GroupEntity.Repository).Distinct().ToList();
            if (reposourcesOfSelectedChannels.Count > 1 || reposourcesOfSelectedChannels.Count == 0) return false;
            return (!groupVm.GroupEntity.IsAllGroup) && !groupVm.IsSystemGroup
                   && ((string.IsNullOrWhiteSpace(TargetGroupFilter) || groupVm.GroupEntity.Name.IndexOf(TargetGroupFilter, 0, StringComparison.InvariantCultureIgnoreCase) >= 0) && groupVm.GroupEntity.RepositoryKey == reposourcesOfSelectedChannels.First().RepositoryKey);
          });
          m_MoveToGroupsView = view;
        }
        return m_MoveToGroupsView;
      }
    }

    private string m_GroupFilter;
    public string GroupFilter
    {
      get { return m_GroupFilter; }
      set
      {
        // After the value changes, every group is put into edit and then committed, which makes
        // GroupsWithAllView re-run its filter and sort for each group.
        if (m_GroupFilter != value)
        {
          m_GroupFilter = value;
          RaisePropertyChanged("GroupFilter");
          Server.Groups.ForEach(g=>GroupsWithAllView.EditItem(g));
          GroupsWithAllView.CommitEdit();
        }
      }
    }

    private string m_TargetGroupFilter;
    public string TargetGroupFilter
    {
      get { return m_TargetGroupFilter; }
      set
      {
        if (m_TargetGroupFilter != value)
        {
          m_TargetGroupFilter = value;
          RaisePropertyChanged("TargetGroupFilter");
          // Same edit-and-commit pass, applied to GroupsView so the new target filter takes effect
          // there.
          Server.Groups.ForEach(g => GroupsView.EditItem(g));
          GroupsView.CommitEdit();
        }
      }
    }

    private Repository m_AllRepo;
    /// <summary>
    /// One synthetic repository per view model. The constructors assign it, the channel filter
    /// identifies it by Catalog, and the SelectedRepository setter compares by reference.
    /// </summary>
    private Repository AllRepo
    {
      get { return m_AllRepo ?? (m_AllRepo = new Repository { Catalog = "All" }); }
    }

    private CompositeCollection m_RepositoriesWithAll;
    /// <summary>
    /// Built once. The synthetic "All" entry comes first, followed by the server's repositories of
    /// type Queue, taken through a LINQ query that the container enumerates.
    /// </summary>
    public CompositeCollection RepositoriesWithAll
    {
      get
      {
        if (m_RepositoriesWithAll == null)
        {
          m_RepositoriesWithAll = new CompositeCollection();
          var allCollection = new SafeObservable<Repository>(Dispatcher, new[] { AllRepo });
          var cc1 = new CollectionContainer { Collection = allCollection };
          var cc2 = new CollectionContainer { Collection = Server.Repositories.Where(r => r.RepositoryType == RepositoryType.Queue) };
          m_RepositoriesWithAll.Add(cc1);
          m_RepositoriesWithAll.Add(cc2);
        }
        return m_RepositoriesWithAll;
      }
    }

    private string m_ChannelNameFilter;
    public string ChannelNameFilter
    {
      get { return m_ChannelNameFilter; }
      set
      {
        // Only a real change refreshes the channel view; setting the same text again does nothing.
        if (m_ChannelNameFilter != value)
        {
          m_ChannelNameFilter = value;
          RaisePropertyChanged("ChannelNameFilter");
          Refresh();
        }
      }
    }

    private GroupVm m_SelectedGroup;
    public GroupVm SelectedGroup
    {
      get { return m_SelectedGroup; }
      set
      {
        // Channels are loaded before the tab is chosen, so the tab change, which refreshes the
        // channel view, already sees that group's channels. The move-target groups are refreshed
        // even when the new group is null.
        if (!ReferenceEquals(m_SelectedGroup, value))
        {
          m_SelectedGroup = value;
          RaisePropertyChanged("SelectedGroup");
          if (SelectedGroup != null)
          {
            if (!SelectedGroup.AreChannelsLoaded)
              Server.LoadGroupChannels(SelectedGroup);
            // The first entry of TabsWithAll, or null when the group has no tabs; a null tab
            // disables tab filtering.
            SelectedTab = SelectedGroup.TabsWithAll.FirstOrDefault();
          }
          ((ICollectionView)MoveToGroupsView).Refresh();
        }
      }
    }

    private Repository m_SelectedRepository;
    public Repository SelectedRepository
    {
      get { return m_SelectedRepository; }
      set
      {
        if (!ReferenceEquals(m_SelectedRepository, value))
        {
          m_SelectedRepository = value;
          RaisePropertyChanged("SelectedRepository");
          Refresh();
        }
      }
    }

    private TabVm m_SelectedTab;
    public TabVm SelectedTab
    {
      get { return m_SelectedTab; }
      set
      {
        if (!ReferenceEquals(m_SelectedTab, value))
        {
          m_SelectedTab = value;
          RaisePropertyChanged("SelectedTab");
          Refresh();
        }
      }
    }

    /// <summary>
    /// Starts at "All" so the first filter pass does not filter by state.
    /// </summary>
    private string m_StateFilter = "All";
    public string StateFilter
    {
      get { return m_StateFilter; }
      set
      {
        if (m_StateFilter != value)
        {
          m_StateFilter = value;
          RaisePropertyChanged("StateFilter");
          Refresh();
        }
      }
    }

    /// <summary>
    /// Re-runs filtering and sorting of the channel view against the current filter properties.
    /// </summary>
    public void Refresh()
    {
      ((ICollectionView)ChannelsView).Refresh();
    }

    private RelayCommand m_MoveChannelsUpCommand;
    public ICommand MoveChannelsUpCommand
    {
      get { return m_MoveChannelsUpCommand ?? (m_MoveChannelsUpCommand = new RelayCommand(p => MoveChannelsUp(), p => CanMoveChannelsUp())); }
    }

    /// <summary>
    /// Enabled only when every selected channel has a Sequence above 0. For example, sequences 0
    /// and 3 disable the command, because one channel is already at the top.
    /// </summary>
    private bool CanMoveChannelsUp()
    {
      if (SelectedChannels == null) return false;
      var selected = SelectedChannels.ToList();
      return selected.Count > 0 && selected.All(c => c.ChannelEntity.Sequence > 0);
    }

    /// <summary>
    /// Each channel is moved within its own tab through TabVm.MoveUp, in selection order. Each one
    /// is then passed through EditItem, and the final CommitEdit makes the view re-sort by the new
    /// sequences.
    /// </summary>
    private void MoveChannelsUp()
    {
      foreach (var c in SelectedChannels)
      {
        c.Tab.MoveUp(c);
        ChannelsView.EditItem(c);
      }
      ChannelsView.CommitEdit();

    }

    private RelayCommand m_MoveChannelsDownCommand;
    public ICommand MoveChannelsDownCommand
    {
      get { return m_MoveChannelsDownCommand ?? (m_MoveChannelsDownCommand = new RelayCommand(p => MoveChannelsDown(), p => CanMoveChannelsDown())); }
    }

    /// <summary>
    /// Disabled when any selected channel is the one with the highest Sequence in the whole
    /// filtered view, across all tabs it shows. It is also disabled when the view is empty and no
    /// maximum exists.
    /// </summary>
    private bool CanMoveChannelsDown()
    {
      if (SelectedChannels == null) return false;
      var selected = SelectedChannels.ToList();
      if (selected.Count == 0)
        return false;
      var maxSequence = ((ListCollectionView)ChannelsView).Cast<ChannelVm>().OrderBy(c => c.ChannelEntity.Sequence).LastOrDefault();
      if (maxSequence == null)
        return false;
      return selected.All(c => !ReferenceEquals(c, maxSequence));
    }

    /// <summary>
    /// Mirror of MoveChannelsUp: each channel moves down within its own tab, and the edit/commit
    /// pass re-sorts the view.
    /// </summary>
    private void MoveChannelsDown()
    {
      foreach (var c in SelectedChannels)
      {
        c.Tab.MoveDown(c);
        ChannelsView.EditItem(c);
      }
      ChannelsView.CommitEdit();
    }

    private RelayCommand m_DeleteChannelsCommand;
    public ICommand DeleteChannelsCommand
    {
      get { return m_DeleteChannelsCommand ?? (m_DeleteChannelsCommand = new RelayCommand(p => DeleteChannels(), p => { return SelectedChannels != null && SelectedChannels.Count > 0; })); }
    }
    /// <summary>
    /// The selection is copied first. If any channel's state code is not Stopped, the names are
    /// listed and nothing is deleted. Otherwise the user must confirm the full list before the
    /// server purges the channels. A closed dialog counts as no.
    /// </summary>
    private async Task DeleteChannels()
    {
      var channels = SelectedChannels.ToList();
      string mustStop = (from c in channels where c.ChannelStatistic.ChannelStatistic.ActualStateTypeCode != ChannelState.Stopped.ToString() select c.ChannelName).Stringify("\n");
      string deleted = (from c in channels select c.ChannelName).Stringify("\n");
      if (!string.IsNullOrWhiteSpace(mustStop))
      {
        MessageDialog.ShowFormat("Stop Channels", true, MessageDialogStyle.Ok, "The following channels must be stopped before deleting:\n\n{0}", mustStop);
        return;
      }
      bool? result = new YesDialog { MessageText = string.Format("Permanently delete the following channels?\n\n{0}", deleted) }.ShowDialog();
      if (!result.HasValue || !result.Value)
        return;

      await Server.PurgeChannelsAsync(channels);
    }

    private RelayCommand m_ChannelOpMoveToTabCommand;
    public ICommand ChannelOpMoveToTabCommand
    {
      get { return m_ChannelOpMoveToTabCommand ?? (m_ChannelOpMoveToTabCommand = new RelayCommand(p => MoveToTabAsync(p), CanMoveToTab)); }
    }

    /// <summary>
    /// The parameter is the target tab. It is rejected when null, system or search, or when any
    /// selected channel already sits in that tab.
    /// </summary>
    private bool CanMoveToTab(object param)
    {
      if (SelectedChannels == null) return false;
      var channels = SelectedChannels.ToList();
      var targetTab = (TabVm)param;
      return (targetTab != null) && !targetTab.IsSystemTab && !targetTab.IsSearchTab
            && channels.All(c => !ReferenceEquals(c.Tab, targetTab));
    }

    /// <summary>
    /// Moves the selected channels to the target tab. It collects the distinct source tabs, warns
    /// when isolation types differ and channels are running, reassigns each channel, resequences
    /// the source and target tabs, and then sends one move request per source execution group.
    /// </summary>
    private async Task MoveToTabAsync(object param)
    {
      var targetTab = (TabVm)param;
      var selectedChannels = SelectedChannels.ToList();
      var originalTabs = new List<TabVm>();
      foreach (ChannelVm c in selectedChannels)
      {
        if (!originalTabs.Contains(c.Tab))
          originalTabs.Add(c.Tab);
      }

      // The prompt appears only when some source tab's isolation type differs from the target's
      // and at least one selected channel reports Running; declining or closing it abandons the
      // move.
      if (originalTabs.Any(t => t.TabEntity.IsolationType != targetTab.TabEntity.IsolationType))
      {
        if (selectedChannels.Any(c => c.ChannelStatistic.ChannelStatistic.ActualStateTypeCode == ChannelState.Running.ToString()))
        {
          var result = MessageDialog.Show("Any running channels will be stopped before being moved to the target tab. Continue?", "Channel State Change Warning", false, MessageDialogStyle.YesNo);
          if (!result.HasValue || !result.Value) // set to NO, override or cancel
            return;
        }
      }

      // Channel keys are grouped by the source tab's ExecutionGroupKey. For example, two source
      // tabs sharing one execution group produce a single list holding both tabs' channels. This
      // grouping is built before the channels are reassigned, while c.Tab still points at the
      // source tab.
      Dictionary<Guid, List<Guid>> keysByExecKey = new Dictionary<Guid, List<Guid>>();
      foreach (TabVm tabVm in originalTabs)
      {
        if (!keysByExecKey.ContainsKey(tabVm.TabEntity.ExecutionGroupKey))
          keysByExecKey.Add(tabVm.TabEntity.ExecutionGroupKey, new List<Guid>());
        keysByExecKey[tabVm.TabEntity.ExecutionGroupKey].AddRange(selectedChannels.Where(c => ReferenceEquals(c.Tab, tabVm)).Select(c => c.ChannelKey));
      }
      // The move is done without saving. A channel is saved only if the move changed its entity
      // name.
      foreach (var c in selectedChannels)
      {
        var originalChannelName = c.ChannelEntity.Name;
        c.MoveToTabWithoutSave(targetTab);
        if (originalChannelName != c.ChannelEntity.Name)
          await c.SaveChannelAsync();
      }

      // Every source tab and then the target tab are resequenced, so Sequence values are
      // renumbered on both sides.
      foreach (TabVm tab in originalTabs)
        await tab.SequenceChannelsAsync(true);
      await targetTab.SequenceChannelsAsync(true);
      // Each request carries the source execution key, the target's execution and channel group
      // keys, and that group's channel keys.
      foreach (var kvp in keysByExecKey)
        Server.Proxy.AddChannelsToChannelGroupAsync(new Share.MoveChannelsRequest(kvp.Key, targetTab.TabEntity.ExecutionGroupKey, targetTab.TabEntity.ChannelGroupKey, kvp.Value));
      ((ListCollectionView)ChannelsView).Refresh();
    }

    private RelayCommand m_ChannelOpCloneToTabCommand;
    public ICommand ChannelOpCloneToTabCommand
    {
      get { return m_ChannelOpCloneToTabCommand ?? (m_ChannelOpCloneToTabCommand = new RelayCommand(p => CloneToTabAsync(p), p => true)); }
    }


    /// <summary>
    /// Clones by exporting the selected channels, in Sequence order, into a zip archive in the temp
    /// folder and pasting that file into the target tab. The wait cursor is always cleared in the
    /// finally block, and any failure is shown in an error dialog.
    /// </summary>
    private async Task CloneToTabAsync(object param)
    {
      try
      {
        DispatchBackground(() => Mouse.OverrideCursor = Cursors.Wait);
        var targetTab = (TabVm)param;
        var selectedChannels = SelectedChannels.OrderBy(c => c.ChannelEntity.Sequence).ToList();
        //create archive file and recreate channels in tab
        var tmp = Path.Combine(Path.GetTempPath(), string.Format("{0}_v14-{1}.eldetor", Path.GetRandomFileName(), DateTime.Now.Date.ToString("yyyy-MM-dd")));
        using (var zf = new ZipFile())
        {
          int counter = 0;
          foreach (var c in selectedChannels)
          {
            // The live channel entities get the target tab and group names before export, so the
            // archive carries the target's names; counter gives each export an index starting at
            // 0.
            c.ChannelEntity.TabName = targetTab.TabEntity.Name;
            c.ChannelEntity.GroupName = targetTab.Group.GroupEntity.Name;
            await ImportExport.ExportChannelToFile(targetTab.Group.Server.ServerEntity.Name, c.ChannelEntity, zf, targetTab.Group.Server.Proxy, counter++);
          }
          zf.Save(tmp);
        }
        await targetTab.PasteChannelsFromFile(tmp);

        DispatchBackground(() => ((ListCollectionView)ChannelsView).Refresh());
      }
      catch (Exception e)
      {
        DisplayErrorDialog(e);
      }
      finally
      {
        DispatchBackground(() => Mouse.OverrideCursor = null);
      }
    }

    private RelayCommand m_StartChannelsCommand;
    public ICommand StartChannelsCommand
    {
      get { return m_StartChannelsCommand ?? (m_StartChannelsCommand = new RelayCommand(p => StartChannels(), p => { return CanStartChannels(); })); }
    }

    /// <summary>
    /// Enabled when any selected channel is errored, or reports a non-Running state code while its
    /// entity state is not Paused.
    /// </summary>
    private bool CanStartChannels()
    {
      if (SelectedChannels == null) return false;
      var selected = SelectedChannels.ToList();
      return selected.Any(c => c.ChannelStatistic.ChannelStatistic.StateErrored || (c.ChannelStatistic.ChannelStatistic.ActualStateTypeCode != ChannelState.Running.ToString() && c.ChannelEntity.ActualState != ChannelState.Paused));
    }

    /// <summary>
    /// Starts every selected channel that is errored or whose state code is not Running. Each
    /// StartChannelAsync call is fired without awaiting.
    /// </summary>
    private void StartChannels()
    {
      SelectedChannels.Where(c => c.ChannelStatistic.ChannelStatistic.StateErrored || c.ChannelStatistic.ChannelStatistic.ActualStateTypeCode != ChannelState.Running.ToString()).ToList().ForEach(c => c.StartChannelAsync());
    }

    private RelayCommand m_PauseChannelsCommand;
    public ICommand PauseChannelsCommand
    {
      get { return m_PauseChannelsCommand ?? (m_PauseChannelsCommand = new RelayCommand(p => PauseChannels(), p => { return SelectedChannels != null && SelectedChannels.Count > 0; })); }
    }

    /// <summary>
    /// Toggles each channel's own paused state, so a mixed selection flips every channel
    /// independently rather than pausing them all.
    /// </summary>
    private void PauseChannels()
    {
      SelectedChannels.ToList().ForEach(c => c.ToggeleChannelPausedState());
    }


    private RelayCommand m_StopChannelsCommand;
    public ICommand StopChannelsCommand
    {
      get { return m_StopChannelsCommand ?? (m_StopChannelsCommand = new RelayCommand(p => StopChannels(), p => { return CanStopChannels(); })); }
    }

    /// <summary>
    /// Enabled when any selected channel is errored, or reports a non-Stopped state code while its
    /// entity state is not Stopping.
    /// </summary>
    private bool CanStopChannels()
    {
      if (SelectedChannels == null) return false;
      var selected = SelectedChannels.ToList();
      return selected.Any(c => c.ChannelStatistic.ChannelStatistic.StateErrored || (c.ChannelStatistic.ChannelStatistic.ActualStateTypeCode != ChannelState.Stopped.ToString() && c.ChannelEntity.ActualState != ChannelState.Stopping));
    }

    private void StopChannels()
    {
      // Stops every errored or not-yet-Stopped channel, firing each StopChannelAsync without
      // awaiting.
      SelectedChannels.Where(c => c.ChannelStatistic.ChannelStatistic.StateErrored || c.ChannelStatistic.ChannelStatistic.ActualStateTypeCode != ChannelState.Stopped.ToString()).ToList().ForEach(c => c.StopChannelAsync());
    }

    private RelayCommand m_SetAsDevChannelCommand;
    public ICommand SetAsDevChannelCommand
    {
      // Enabled when any selected channel has a loaded statistic marking it as production; missing
      // statistics are skipped rather than dereferenced.
      get { return m_SetAsDevChannelCommand ?? (m_SetAsDevChannelCommand = new RelayCommand(p => SetAsDevChannel(), p => { return SelectedChannels != null && SelectedChannels.Any(c => c.ChannelStatistic != null && c.ChannelStatistic.ChannelStatistic != null && c.ChannelStatistic.ChannelStatistic.IsProductionChannel); })); }
    }

    /// <summary>
    /// Marks each selected channel as non-production and saves asynchronously only the channels the
    /// change left dirty.
    /// </summary>
    private void SetAsDevChannel()
    {
      foreach (var vm in SelectedChannels.ToList())
      {
        vm.SetChannelType(false);
        if (vm.IsDirty)
          vm.SaveChannel(async: true);
      }
    }

    private RelayCommand m_SetAsProductionChannelCommand;
    public ICommand SetAsProductionChannelCommand
    {
      // Enabled when any selected channel has a loaded statistic that is not marked production.
      get { return m_SetAsProductionChannelCommand ?? (m_SetAsProductionChannelCommand = new RelayCommand(p => SetAsProductionChannel(), p => { return SelectedChannels != null && SelectedChannels.Any(c => c.ChannelStatistic != null && c.ChannelStatistic.ChannelStatistic != null && !c.ChannelStatistic.ChannelStatistic.IsProductionChannel); })); }
    }

    /// <summary>
    /// Marks each selected channel as production and saves asynchronously only those left dirty.
    /// </summary>
    private void SetAsProductionChannel()
    {
      foreach (ChannelVm vm in SelectedChannels.ToList())
      {
        vm.SetChannelType(true);
        if (vm.IsDirty)
          vm.SaveChannel(async: true);
      }
    }

    private RelayCommand m_ExportSelectedChannelsCommand;
    public ICommand ExportSelectedChannelsCommand
    {
      get { return m_ExportSelectedChannelsCommand ?? (m_ExportSelectedChannelsCommand = new RelayCommand(p => ShowExportDialog(), p => SelectedChannels != null && SelectedChannels.Count > 0)); }
    }

    /// <summary>
    /// The export dialog gets a copy of the selection and is owned by the channel operations
    /// dialog, then shown modally.
    /// </summary>
    private void ShowExportDialog()
    {
      var exportDialog = new ExportChannelsDialog(SelectedChannels.ToList())
      {
        Owner = GetOwner<ChannelOperationsDialog>()
      };
      exportDialog.ShowDialog();
    }

    private RelayCommand m_ExportToNugetCommand;
    public ICommand ExportToNugetCommand
    {
      get { return m_ExportToNugetCommand ?? (m_ExportToNugetCommand = new RelayCommand(p => ExportToNuget(), p => SelectedChannels != null && SelectedChannels.Count > 0)); }
    }

    private async Task ExportToNuget()
    {
      // The server exports a copy of the current selection.
      await Server.ExportChannelsToNugetAsync(SelectedChannels.ToList());
    }


    private RelayCommand m_MoveToTabPopupCommand;
    public ICommand MoveToTabPopupCommand
    {
      get { return m_MoveToTabPopupCommand ?? (m_MoveToTabPopupCommand = new RelayCommand(p => ShowMoveToTabDialog(), p => { return SelectedChannels != null && SelectedChannels.Count > 0; })); }
    }
    /// <summary>
    /// Shows a single-tab picker owned by the operations dialog and, on OK, runs the same move as
    /// the direct command, using the current selection. Errors are shown in a dialog.
    /// </summary>
    private async Task ShowMoveToTabDialog()
    {
      try
      {
        var targetTabSel = new SelectTabDialog(m_ServerVm, false) { Owner = GetOwner<ChannelOperationsDialog>() };
        bool? result = targetTabSel.ShowDialog();
        if (result.HasValue && result.Value)
          await MoveToTabAsync(targetTabSel.TargetTab);
      }
      catch (Exception e)
      {
        DisplayErrorDialog(e);
      }

    }

    private RelayCommand m_CloneToTabPopupCommand;
    public ICommand CloneToTabPopupCommand
    {
      get { return m_CloneToTabPopupCommand ?? (m_CloneToTabPopupCommand = new RelayCommand(p => ShowCloneToTabDialog(), p => { return SelectedChannels != null && SelectedChannels.Count > 0; })); }
    }
    /// <summary>
    /// Shows a multi-select tab picker. After OK, the targets are every tab marked IsChecked across
    /// all groups, and the selection is cloned into each one in turn.
    /// </summary>
    private async Task ShowCloneToTabDialog()
    {
      try
      {
        var targetTabSel = new SelectTabDialog(m_ServerVm, allowMultiple: true)
        {
          Owner = GetOwner<ChannelOperationsDialog>()
        };
        bool? result = targetTabSel.ShowDialog();
        if (!result.HasValue || !result.Value)
          return;
        var targetTabs = m_ServerVm.Groups.SelectMany(g => g.Tabs.Where(t => t.IsChecked)).ToList();
        // The selection is copied before cloning so the same channels can be reassigned on every
        // pass.
        var selectedChannels = new List<ChannelVm>(SelectedChannels);
        foreach (var tabVm in targetTabs)
        {
          SelectedChannels = selectedChannels; //make sure the selection gets set before each clone operation since the box rebuilds the channel list and selection
          await CloneToTabAsync(tabVm);
        }
        // Checks are cleared so the next picker starts empty; this is skipped if a clone throws.
        targetTabs.ForEach(t => t.IsChecked = false);
      }
      catch (Exception e)
      {
        DisplayErrorDialog(e);
      }
    }

    private RelayCommand m_LoadAllGroupsCommand;
    public ICommand LoadAllGroupsCommand
    {
      get { return m_LoadAllGroupsCommand ?? (m_LoadAllGroupsCommand = new RelayCommand(p => LoadAllGroups(), p => { return true; })); }
    }
    /// <summary>
    /// Loads channels for every non-system group not yet loaded, one group at a time, then tells
    /// the user how to view them. The cursor is reset in finally even when loading fails.
    /// </summary>
    private void LoadAllGroups()
    {
      try
      {
        Mouse.OverrideCursor = Cursors.AppStarting;
        foreach (var groupVm in m_ServerVm.Groups.Where(g => !g.IsSystemGroup && !g.AreChannelsLoaded))
        {
          m_ServerVm.LoadGroupChannels(groupVm);
        }
        MessageDialog.Show("All groups loaded. Select 'All' in the groups combobox to see all channels.", "Groups Loaded", false, MessageDialogStyle.Ok, true);
      }
      catch (Exception e) { base.DisplayErrorDialog(e); }
      finally { Mouse.OverrideCursor = null; }

    }
  }
}
