/*
 * Serves as the group, device-category and repository part of the server view model. Filtered,
 * sorted views over the shared Groups collection are built once and cached for the UI. Selecting a
 * group loads its channels in the background before its first tab is shown. Plugin definitions are
 * filed into a category tree built from slash-separated paths; user plugins are scanned in a
 * separate app domain, guarded by a lock and recreated if it has been unloaded. Tabs and NuGet
 * repositories are edited locally, flagged with IsNew and IsDirty, then written through Proxy in
 * save and delete passes, and the configuration database connection parameters are fetched from
 * the server once and cached.
 */
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Entity;
using Alrora.Share.Provisioning;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Alrora.Client
{
    public partial class ServerVm : ViewModelBase
    {
        /// <summary>
        /// Built on first access and cached, so the sort and filter are set up once. The filter
        /// reads MainWindowVm.GroupFilter each time it runs, so new filter text only takes effect
        /// when items are re-evaluated, as RefreshGroupsView does.
        /// </summary>
        public IEditableCollectionView GroupsView
        {
            get
            {
                if (m_GroupsView == null)
                {
                    var view = new ListCollectionView(Groups);
                    // Sorting a bool descending puts the default group (true) ahead of all others,
                    // and the rest follow by name: default, then Alpha, then Beta.
                    view.SortDescriptions.Add(new SortDescription("GroupEntity.IsDefaultGroup", ListSortDirection.Descending));
                    view.SortDescriptions.Add(new SortDescription("GroupEntity.Name", ListSortDirection.Ascending));
                    view.Filter = g =>
                    {
                        var group = (GroupVm)g;
                        // Only top-level groups are listed. Child groups (those with a ParentKey),
                        // system groups and the All group are hidden whatever the filter text.
                        if (group.GroupEntity.ParentKey.HasValue || group.IsSystemGroup || group.GroupEntity.IsAllGroup)
                            return false;

                        if (string.IsNullOrWhiteSpace(MainWindowVm.GroupFilter))
                            return true;

                        // Case-insensitive substring match, so a filter of "sen" keeps a group
                        // named "Sensors".
                        return group.GroupEntity.Name.IndexOf(MainWindowVm.GroupFilter, 0, StringComparison.InvariantCultureIgnoreCase) >= 0;
                    };
                    m_GroupsView = view;
                }
                return m_GroupsView;
            }
        }

        /// <summary>
        /// Same shape as GroupsView but driven by the configuration UI's GroupFilter, so the two
        /// lists filter independently while sharing the one Groups collection.
        /// </summary>
        public ListCollectionView GroupsForChangeTrackingView
        {
            get
            {
                if (m_GroupsForChangeTrackingView == null)
                {
                    var view = new ListCollectionView(Groups);
                    view.SortDescriptions.Add(new SortDescription("GroupEntity.IsDefaultGroup", ListSortDirection.Descending));
                    view.SortDescriptions.Add(new SortDescription("GroupEntity.Name", ListSortDirection.Ascending));
                    view.Filter = g =>
                    {
                        var group = (GroupVm)g;
                        if (group.GroupEntity.ParentKey.HasValue || group.IsSystemGroup || group.GroupEntity.IsAllGroup)
                            return false;

                        if (string.IsNullOrWhiteSpace(MainWindowVm.ConfigUiVm.GroupFilter))
                            return true;

                        return group.GroupEntity.Name.IndexOf(MainWindowVm.ConfigUiVm.GroupFilter, 0, StringComparison.InvariantCultureIgnoreCase) >= 0;
                    };
                    m_GroupsForChangeTrackingView = view;
                }
                return m_GroupsForChangeTrackingView;
            }
        }

        /// <summary>
        /// ListCollectionView.EditItem commits any item already in edit before starting the next,
        /// and each commit re-applies filter and sort to that item. The final CommitEdit closes the
        /// last item, so every group is re-filtered without replacing the view.
        /// </summary>
        public void RefreshGroupsView()
        {
            Groups.ForEach(g => GroupsView.EditItem(g));
            GroupsView.CommitEdit();
        }

        /// <summary>
        /// Unlike GroupsView, this view keeps child groups, hides the default group (checked
        /// through the view model's IsDefaultGroup), sorts by name only and is filtered by
        /// EditGroupFilterString.
        /// </summary>
        public IEditableCollectionView GroupsWithoutDefaultView
        {
            get
            {
                if (m_GroupsWithoutDefaultView == null)
                {
                    var view = new ListCollectionView(Groups);
                    view.SortDescriptions.Add(new SortDescription("GroupEntity.Name", ListSortDirection.Ascending));
                    view.Filter = f =>
                    {
                        var group = (GroupVm)f;
                        if (group.IsSystemGroup || group.GroupEntity.IsAllGroup)
                            return false;

                        // An empty or whitespace filter lets every remaining group through.
                        // Otherwise a group whose name lacks the text, compared
                        // case-insensitively, is dropped.
                        if (!string.IsNullOrWhiteSpace(EditGroupFilterString) &&
                            group.GroupEntity.Name.IndexOf(EditGroupFilterString, StringComparison.InvariantCultureIgnoreCase) < 0)
                        {
                            return false;
                        }

                        return !group.IsDefaultGroup;
                    };
                    m_GroupsWithoutDefaultView = view;
                }
                return m_GroupsWithoutDefaultView;
            }
        }
        public DeviceVm ImportingDevice
        {
            get; set;
        }
        /// <summary>
        /// Lists top-level groups that have something to import. A group needs HasChannels and at
        /// least one tab with an importable channel, and there is no text filter here.
        /// </summary>
        public IEditableCollectionView GroupsWithChannelsView
        {
            get
            {
                if (m_GroupsWithChannelsView == null)
                {
                    var view = new ListCollectionView(Groups);
                    view.SortDescriptions.Add(new SortDescription("GroupEntity.IsDefaultGroup", ListSortDirection.Descending));
                    view.SortDescriptions.Add(new SortDescription("GroupEntity.Name", ListSortDirection.Ascending));
                    view.Filter = g =>
                    {
                        var group = (GroupVm)g;
                        if (group.IsSystemGroup || group.GroupEntity.IsAllGroup || !group.HasChannels)
                            return false;

                        if (group.GroupEntity.ParentKey.HasValue)
                            return false;

                        return group.Tabs.Any(t => t.ImportableChannels.Any());
                    };
                    m_GroupsWithChannelsView = view;
                }
                return m_GroupsWithChannelsView;
            }
        }

        /// <summary>
        /// Cached after the first successful lookup; if several groups are flagged default, the
        /// earliest created wins. While none exists the result is null and the search runs again on
        /// each access.
        /// </summary>
        public GroupVm DefaultGroupVm
        {
            get
            {
                return m_DefaultGroupVm ??
                    (m_DefaultGroupVm = Groups.OrderBy(g => g.GroupEntity.CreatedDateTime).FirstOrDefault(g => g.GroupEntity.IsDefaultGroup));
            }
        }

        /// <summary>
        /// Edit-and-commit pass over every group so this view re-runs its filter; used when
        /// EditGroupFilterString changes.
        /// </summary>
        private void RefreshGroupsWithoutDefaultView()
        {
            foreach (GroupVm item in Groups)
            {
                GroupsWithoutDefaultView.EditItem(item);
            }
            GroupsWithoutDefaultView.CommitEdit();
        }

        public string EditGroupFilterString
        {
            get { return m_EditGroupFilterString; }
            set
            {
                if (m_EditGroupFilterString != value)
                {
                    m_EditGroupFilterString = value;
                    RaisePropertyChanged(nameof(EditGroupFilterString));
                    // The view only re-filters when told to, so the refresh follows each change of
                    // the text.
                    RefreshGroupsWithoutDefaultView();
                }
            }
        }
        /// <summary>
        /// A null group leaves the selection unchanged. Otherwise the group goes through the
        /// SelectedGroup setter and its loading steps.
        /// </summary>
        public void JumpToGroup(GroupVm group)
        {
            if (group == null) return;

            SelectedGroup = group;
        }

        /// <summary>
        /// Picks the first unused name by exact, case-sensitive comparison: with "New Group" and
        /// "New Group 1" taken it returns "New Group 2". Suffixes 1 to 98 are tried, and if all are
        /// taken the plain name is returned anyway.
        /// </summary>
        public string GetNextGroupName()
        {
            if (Groups.All(g => g.GroupEntity.Name != "New Group"))
                return "New Group";

            for (int i = 1; i < 99; i++)
            {
                var name = $"New Group {i}";
                if (Groups.All(g => g.GroupEntity.Name != name))
                    return name;
            }
            return "New Group";
        }
        public GroupVm SelectedGroup
        {
            get { return m_SelectedGroup; }
            set
            {
                if (m_SelectedGroup != value)
                {
                    m_SelectedGroup = value;
                    RaisePropertyChanged("SelectedGroup");
                    // The main window is also told that CurrentDevice changed, so its bindings
                    // read it again.
                    MainWindowVm.RaisePropertyChanged("CurrentDevice");
                    // Every group's IsSelected is cleared before the new one is marked, so at most
                    // one group carries the flag. Assigning null clears them all after the change
                    // notifications and stops there.
                    Groups.ForEach(g => g.IsSelected = false);
                    if (SelectedGroup == null) return;

                    SelectedGroup.IsSelected = true;
                    // Not awaited: channel loading runs in the background and the setter returns
                    // at once, while errors are caught and logged inside.
                    SetSelectedGroupAsync(SelectedGroup);
                    if (FilterOnTopGroup)
                    {
                        RefreshDashboard();
                    }
                }
            }
        }
        /// <summary>
        /// Declared async void so the property setter can start it. The catch logs any failure,
        /// because nothing awaits this method to observe one.
        /// </summary>
        private async void SetSelectedGroupAsync(GroupVm group)
        {
            try
            {
                // A search tab has no channels to load, so the left bar's search view is shown
                // instead and the right bar is not activated.
                if (group.SelectedTab != null && group.SelectedTab.IsSearchTab)
                {
                    MainWindowVm.PrimarySelection = PrimarySelection.LeftBar;
                    MainWindowVm.SystemSelection = SystemSelection.Search;
                    return;
                }

                // Channels are fetched only when AreChannelsLoaded is still false; after that,
                // selections go straight to AfterGroupSelected.
                if (!group.AreChannelsLoaded)
                {
                    await LoadGroupChannelsAsync(group);
                }
                AfterGroupSelected(group);
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat(0, "Failed to set the selected group: {0}", ex.GetExceptionChain());
            }
        }
        /// <summary>
        /// Falls back to the group's first tab when none is selected, updates the tab z-order and
        /// switches the main window to the right bar.
        /// </summary>
        private void AfterGroupSelected(GroupVm group)
        {
            if (group.SelectedTab == null)
            {
                group.SelectedTab = group.FirstTab;
            }
            group.SetTabZIndexes();
            MainWindowVm.PrimarySelection = PrimarySelection.RightBar;
        }
        /// <summary>
        /// Blocking counterpart of LoadGroupChannelsAsync. Both sync channels by the group entity's
        /// ChannelGroupKey and do nothing once AreChannelsLoaded is set.
        /// </summary>
        public void LoadGroupChannels(GroupVm group)
        {
            if (group.AreChannelsLoaded) return;
            SyncChannels(group.GroupEntity.ChannelGroupKey);
        }
        public async Task LoadGroupChannelsAsync(GroupVm group)
        {
            if (group.AreChannelsLoaded) return;
            await SyncChannelsAsync(group.GroupEntity.ChannelGroupKey);
        }
        /// <summary>
        /// Files a plugin definition into the category tree. Disabled, legacy and
        /// unsupported-framework plugins are skipped entirely, so they never appear in any
        /// category.
        /// </summary>
        public void AddDefinitionCategories(Share.Entity.Plugin definition)
        {
            if (definition.IsDisabled ||
                definition.DeviceDefinitionFlags.HasFlag(DeviceDefinitionFlags.LegacyPlugin) ||
                definition.DeviceDefinitionFlags.HasFlag(DeviceDefinitionFlags.UnsupportedFramework))
            {
                return;
            }
            string[] categories = null;
            // User plugins are read through the scanner proxy in a separate app domain. The lock
            // keeps concurrent callers from creating or replacing that domain at the same time.
            if (definition.IsUserPlugin)
            {
                lock (m_CategoryScannerLock)
                {
                    try
                    {
                        CreateCategoryScannerDomain();

                        var res = m_CategoryScanner.GetPluginCategoriesAndIcon(definition.AssemblyNameString, definition.UserInterfaceTypeName);
                        categories = res.Item1;
                        // The icon is optional: a failure to build the image is ignored, so the
                        // categories are still used.
                        try
                        {
                            definition.DeviceImage = GetBitmapImage(res.Item2);
                        }
                        catch { }
                    }
                    catch (AppDomainUnloadedException)
                    {
                        //Create a new domain and try again.
                        m_CategoryScanner = null;
                        // Clearing both fields lets CreateCategoryScannerDomain build a fresh
                        // domain, and the scan is retried once. An exception from the retry leaves
                        // this method, because a sibling catch clause does not handle it.
                        m_CategoryScannerAppDomain = null;
                        CreateCategoryScannerDomain();
                        if (m_CategoryScanner == null)
                            return;

                        var res = m_CategoryScanner.GetPluginCategoriesAndIcon(definition.AssemblyNameString, definition.UserInterfaceTypeName);
                        categories = res.Item1;
                        try
                        {
                            definition.DeviceImage = GetBitmapImage(res.Item2);
                        }
                        catch { }
                    }
                    catch (Exception ex)
                    {
                        // Any other scan failure is logged and categories stays null, so the
                        // definition is filed under Other below.
                        Logger.WarnFormat("Could not load device plugin {0}. {1}", definition, ex.GetExceptionChain());
                    }
                }
            }
            else
            {
                // Built-in plugins expose categories through their factory, which is created once
                // and kept on the definition.
                if (definition.Factory == null)
                {
                    try
                    {
                        definition.Factory = definition.CreatePluginDeviceConfigurationFactory();
                    }
                    catch (Exception ex)
                    {
                        Logger.ErrorFormat(0, "Could not load device plugin {0}. {1}", definition, ex.GetExceptionChain());
                    }
                }
                // Without a factory there is no category list, so the definition is left out of
                // the tree rather than put under Other.
                if (definition.Factory == null)
                {
                    Logger.Warn(0, "Failed to create device factory. Device category not processed.");
                    return;
                }
                categories = definition.Factory.Categories;
            }

            // A null or empty category list sends the definition to a single top-level Other
            // category, created on first use.
            if (categories == null || categories.Length == 0)
            {
                var catVm = DefinitionCategories.FirstOrDefault(c => c.Name == "Other");
                if (catVm == null)
                {
                    catVm = DefinitionCategories.AddWithReturn(new DeviceDefinitionCategory() { Name = "Other" });
                }
                catVm.DeviceDefinitions.Add(definition);
                return;
            }

            // Each entry is a path. The definition is added to the leaf of every path it lists, so
            // one definition can appear in several categories.
            foreach (var cat in categories)
            {
                DeviceDefinitionCategory last = null;
                // Empty segments are dropped: "Sensors//Temperature/" becomes Sensors then
                // Temperature, creating or reusing a top-level Sensors node with a Temperature
                // child. A path with no segments, such as "/", adds the definition nowhere.
                var categorySegments = cat.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                int i = 0;
                foreach (var categorySegment in categorySegments)
                {
                    // The first segment is matched among top-level categories and later ones among
                    // the previous node's children. Names match exactly and case-sensitively.
                    if (last == null)
                    {
                        var catVm = DefinitionCategories.FirstOrDefault(c => c.Name == categorySegment);
                        if (catVm == null)
                        {
                            catVm = DefinitionCategories.AddWithReturn(new DeviceDefinitionCategory() { Name = categorySegment });
                        }
                        last = catVm;
                    }
                    else
                    {
                        var catVm = last.SubCategories.FirstOrDefault(c => c.Name == categorySegment);
                        if (catVm == null)
                        {
                            catVm = last.SubCategories.AddWithReturn(new DeviceDefinitionCategory() { Name = categorySegment });
                        }
                        last = catVm;
                    }

                    i++;
                    // The definition is attached only after the last segment, so intermediate
                    // categories hold just subcategories.
                    if (i == categorySegments.Length)
                    {
                        //Last category, add definition
                        if (last != null)
                        {
                            last.DeviceDefinitions.Add(definition);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// A null byte array yields the shared unknown-device image. Otherwise the bytes are
        /// decoded from an in-memory stream between BeginInit and EndInit.
        /// </summary>
        private BitmapImage GetBitmapImage(byte[] imageBytes)
        {
            if (imageBytes == null) return NullDeviceConfigurationFactory.UnknownDeviceBitmapImage;
            
            var icon = new BitmapImage();
            icon.BeginInit();
            icon.StreamSource = new MemoryStream(imageBytes);
            icon.EndInit();
            return icon;
        }
        /// <summary>
        /// Removes the definition from every top-level category that holds it, then drops top-level
        /// categories left with no definitions and no subcategories. Other is kept even when empty,
        /// and subcategories are not searched here.
        /// </summary>
        public void RemoveDefinitionCatagories(Share.Entity.Plugin definition)
        {
            foreach (var category in DefinitionCategories)
            {
                if (category.DeviceDefinitions.Contains(definition))
                {
                    category.DeviceDefinitions.Remove(definition);
                }
            }
            int i = 0;
            // The empty categories are recomputed on each pass. The loop stops when none remain or
            // after 11 passes, whichever comes first.
            while (true)
            {
                var emptyCategories = DefinitionCategories.Where(c => c.DeviceDefinitions.Count == 0 && c.SubCategories.Count == 0 && c.Name != "Other").ToList();
                if (emptyCategories.Count == 0) break;

                emptyCategories.ForEach(c => DefinitionCategories.Remove(c));
                if (++i > 10) break; //Prevent possible infinite loop
            }
        }
        /// <summary>
        /// Does nothing while a scanner exists, so callers can invoke it before each use. Each
        /// caller in this document holds m_CategoryScannerLock. The new domain gets a unique name
        /// and the current domain's setup, and its creation time is recorded in UTC.
        /// </summary>
        private void CreateCategoryScannerDomain()
        {
            if (m_CategoryScanner == null)
            {
                m_CategoryScannerAppDomain = AppDomain.CreateDomain("CategoryScanner_" + Guid.NewGuid(), null, AppDomain.CurrentDomain.SetupInformation);
                m_CatAppDomainCreated = DateTime.UtcNow;
                var proxyType = typeof(PluginScanner);
                // CreateInstanceAndUnwrap returns a proxy to a PluginScanner created in the new
                // domain, so calls on it run inside that domain.
                m_CategoryScanner =
                    (PluginScanner)m_CategoryScannerAppDomain.CreateInstanceAndUnwrap(proxyType.Assembly.FullName, proxyType.FullName);

                // The scanner gets a resolver callback initialized with this view model's Proxy
                // and Logger.
                var assemblyResolverCallback = new AssemblyResolverCallback();
                assemblyResolverCallback.Initialize(Proxy, Logger);
                m_CategoryScanner.SetAssemblyResolveCallback(assemblyResolverCallback);
            }
        }
        /// <summary>
        /// Takes the same lock as scanning, so an unload cannot run during a scan. The fields are
        /// cleared in finally whether or not the unload succeeded, so the next scan creates a new
        /// domain.
        /// </summary>
        private void UnloadCategoryScannerDomain()
        {
            lock (m_CategoryScannerLock)
            {
                try
                {
                    AppDomain.Unload(m_CategoryScannerAppDomain);
                }
                catch (Exception ex)
                {
                    Logger.WarnFormat("Failed to unload category scanner app domain: {0}", ex.GetExceptionChain());
                }
                finally
                {
                    m_CategoryScanner = null;
                    m_CategoryScannerAppDomain = null;
                }
            }
        }
        /// <summary>
        /// Created lazily through Dispatch with the view model's Dispatcher; later reads return the
        /// cached collection.
        /// </summary>
        public SafeObservable<DeviceDefinitionCategory> DefinitionCategories
        {
            get
            {
                return m_DefinitionCategories ??
    Dispatch(() => m_DefinitionCategories = new SafeObservable<DeviceDefinitionCategory>(Dispatcher, null));
            }
        }
        /// <summary>
        /// Wraps only the top-level categories and sorts them by Name.
        /// </summary>
        public ICollectionView DefinitionCategoriesView
        {
            get
            {
                if (m_DefinitionCategoriesView == null)
                {
                    m_DefinitionCategoriesView = new ListCollectionView(DefinitionCategories);
                    m_DefinitionCategoriesView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                }
                return m_DefinitionCategoriesView;
            }
        }
        /// <summary>
        /// Created on first access with the view model's Dispatcher and cached.
        /// </summary>
        public SafeTracker<NugetRepository> NugetRepos
        {
            get
            {
                return m_NugetRepos ?? (m_NugetRepos = SafeTracker<NugetRepository>.CreateSafeTracker(Dispatcher));
            }
        }

        public NugetRepository SelectedNugetRepository
        {
            get { return m_SelectedNugetRepository; }
            set
            {
                if (m_SelectedNugetRepository != value)
                {
                    m_SelectedNugetRepository = value;
                    RaisePropertyChanged("SelectedNugetRepository");
                }
            }
        }
        /// <summary>
        /// Local repositories are hidden from this editing list, and SaveNugetReposAsync skips them
        /// as well.
        /// </summary>
        public IEditableCollectionView NugetReposView
        {
            get
            {
                if (m_NugetReposView == null)
                {
                    var view = new ListCollectionView(NugetRepos);
                    view.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                    view.Filter = n => !((NugetRepository)n).IsLocal;
                    m_NugetReposView = view;
                }
                return m_NugetReposView;
            }
        }
        public ICommand AddNugetRepoCommand
        {
            get
            {
                return m_AddNugetRepoCommand ?? (m_AddNugetRepoCommand = new RelayCommand(p => AddNewNugetRepo(),
                    p => true));
            }
        }
        /// <summary>
        /// The new entry has a fresh key and IsNew set, so the next SaveNugetReposAsync adds it on
        /// the server. It also becomes the selected repository.
        /// </summary>
        private void AddNewNugetRepo()
        {
            var nugetRepo = NugetRepos.AddWithReturn(new NugetRepository() { Name = "New", IsNew = true, NugetRepositoryKey = Guid.NewGuid() });
            SelectedNugetRepository = nugetRepo;
        }
        public ICommand RemoveNugetRepoCommand
        {
            get
            {
                return m_RemoveNugetRepoCommand ?? (m_RemoveNugetRepoCommand = new RelayCommand(p => RemoveSelectedNugetRepo(),
                    p => SelectedNugetRepository != null));
            }
        }
        /// <summary>
        /// Asks for confirmation, then removes the repository from the local collection only. No
        /// server call is made here; server deletion goes through DeleteNugetReposAsync.
        /// </summary>
        private void RemoveSelectedNugetRepo()
        {
            var result =
                Core.MessageDialog.ShowFormat("Remove?", false, MessageDialogStyle.YesNo, "Remove {0}?",
                SelectedNugetRepository.Name);
            if (result != true) return;

            NugetRepos.Remove(SelectedNugetRepository);
        }

        /// <summary>
        /// Writes each non-system tab: new tabs are added and changed ones updated. The first
        /// failure ends the whole pass and shows an error, so tabs already written stay clean while
        /// the rest keep their flags for a later save.
        /// </summary>
        public async Task SaveTabsAsync()
        {
            try
            {
                foreach (GroupVm groupVm in Groups)
                {
                    foreach (TabVm tabVm in groupVm.Tabs)
                    {
                        if (tabVm.IsSystemTab)
                            continue;

                        if (tabVm.TabEntity.IsNew)
                        {
                            await Proxy.AddChannelGroupAsync(tabVm.TabEntity);
                            tabVm.TabEntity.BeginEdit();
                        }
                        else if (tabVm.TabEntity.IsDirty)
                        {
                            await Proxy.UpdateChannelGroupAsync(tabVm.TabEntity);
                        }
                        // Both flags are cleared for every processed tab, including tabs that were
                        // neither new nor dirty.
                        tabVm.TabEntity.IsNew = false;
                        tabVm.TabEntity.IsDirty = false;
                    }
                }
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
        }
        /// <summary>
        /// Each delete has its own try, so a failing tab shows an error and the loop goes on with
        /// the next tab.
        /// </summary>
        public async Task DeleteTabsAsync(List<TabVm> tabs)
        {
            foreach (TabVm tab in tabs)
            {
                try
                {
                    await Proxy.DeleteChannelGroupAsync(tab.TabEntity.ChannelGroupKey);
                }
                catch (Exception ex)
                {
                    DisplayErrorDialog(ex);
                }
            }
        }
        /// <summary>
        /// Same pattern as SaveTabsAsync for non-local repositories: add when IsNew, update when
        /// IsDirty, then clear both flags. An error stops the pass and is shown in a dialog.
        /// </summary>
        public async Task SaveNugetReposAsync()
        {
            try
            {
                foreach (NugetRepository nugetRepo in NugetRepos.Where(r => !r.IsLocal))
                {
                    if (nugetRepo.IsNew)
                    {
                        await Proxy.AddNugetRepositoryAsync(nugetRepo);
                    }
                    else if (nugetRepo.IsDirty)
                    {
                        await Proxy.UpdateNugetRepositoryAsync(nugetRepo);
                    }
                    nugetRepo.IsNew = false;
                    nugetRepo.IsDirty = false;
                }
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
        }
        /// <summary>
        /// There is no error handling here: the first failed delete stops the loop and its
        /// exception goes to the caller.
        /// </summary>
        public async Task DeleteNugetReposAsync(List<NugetRepository> nugetRepos)
        {
            foreach (NugetRepository nugetRepo in nugetRepos)
            {
                await Proxy.DeleteNugetRepositoryAsync(nugetRepo.NugetRepositoryKey);
            }
        }

        public ICommand ShowChannelOperationsCommand
        {
            get
            {
                return m_ShowChannelOperationsCommand ??
                    (m_ShowChannelOperationsCommand = new RelayCommand(ShowChannelOperations,
                                                                        p => ConnectionManager.IsConnected));
            }
        }

        /// <summary>
        /// Picks the scope for the dialog: a channel passed as the parameter first, then the
        /// selected group's selected tab, then the whole server view model. The dialog is shown
        /// modeless.
        /// </summary>
        private void ShowChannelOperations(object param)
        {
            var channel = param as ChannelVm;
            if(channel != null)
            {
                var channelOperations = new ChannelOperationsDialog(channel);
                channelOperations.Show();
            }
            else if (SelectedGroup != null && SelectedGroup.SelectedTab != null)
            {
                var channelOperations = new ChannelOperationsDialog(SelectedGroup.SelectedTab);
                channelOperations.Show();
            }
            else
            {
                var channelOperations = new ChannelOperationsDialog(this);
                channelOperations.Show();
            }
        }

        /// <summary>
        /// Can execute only while connected.
        /// </summary>
        public ICommand AddRepositoryCommand
        {
            get
            {
                return m_AddRepositoryCommand ??
                    (m_AddRepositoryCommand = new RelayCommand(p => AddRepository(),
                                                               p => ConnectionManager.IsConnected));
            }
        }
        /// <summary>
        /// Both repository dialogs are modal, owned by the main window, and differ only in
        /// DatabaseAddType.
        /// </summary>
        private void AddRepository()
        {
            var dlg = new AddRepositoryDialog(this, DatabaseAddType.AddRepository);
            dlg.Owner = Application.Current.MainWindow;
            dlg.ShowDialog();
        }

        /// <summary>
        /// Unlike AddRepositoryCommand, this command can always execute, connected or not.
        /// </summary>
        public ICommand AddExternalDatabaseCommand
        {
            get
            {
                return m_AddExternalDatabaseCommand ??
                    (m_AddExternalDatabaseCommand = new RelayCommand(p => AddExternalDatabase(),
                                                               p => true));
            }
        }
        private void AddExternalDatabase()
        {
            var dlg = new AddRepositoryDialog(this, DatabaseAddType.AttachExternalDatabase);
            dlg.Owner = Application.Current.MainWindow;
            dlg.ShowDialog();
        }

        /// <summary>
        /// AsAdmin selects the admin-role test. With showDialogs set, success and failure are
        /// reported in dialogs; without it, success is silent and the exception is rethrown for the
        /// caller to handle.
        /// </summary>
        public async Task TestConnectionAsync(Core.DatabaseConnectionParameters param, bool AsAdmin, bool showDialogs = true)
        {
            try
            {
                if (AsAdmin)
                    await Proxy.TestDatabaseConnectionWithAdminRoleAsync(param);
                else
                    await Proxy.TestDatabaseConnectionAsync(param);

                if (showDialogs)
                    Core.MessageDialog.Show("Connection Successful", "Success", false, MessageDialogStyle.Ok);
            }
            catch (Exception ex)
            {
                if (!showDialogs)
                    throw;

                DisplayErrorDialog(ex);
            }
        }

        /// <summary>
        /// Does nothing when disconnected. The configuration is fetched on every call, but each
        /// parameter set is built only while its field is still null, so later calls do not
        /// overwrite it.
        /// </summary>
        private async Task GetServerConfigurationAsync()
        {
            if (ConnectionManager.IsConnected)
            {
                // The result is wrapped in a typed Configuration of EnterpriseSettings, whose Item
                // supplies the account fields below.
                var config = await Proxy.GetConfigurationAsync(EnterpriseSettings.EnterpriseSettingsKey, "ELDETOR");
                m_ServerConfiguration = new Alrora.DataLayer.Configuration<EnterpriseSettings>(config);
                if (m_ConfigDatabaseConnectionParameters == null)
                {
                    m_ConfigDatabaseConnectionParameters = new Core.DatabaseConnectionParameters
                    {
                        DatabaseServerHost = m_ServerConfiguration.Item.GlobalDatabaseUserAccount.DataSource,
                        InitialCatalog = m_ServerConfiguration.Item.GlobalDatabaseUserAccount.InitialCatalog,
                        UserName = m_ServerConfiguration.Item.GlobalDatabaseUserAccount.Account,
                        Password = m_ServerConfiguration.Item.GlobalDatabaseUserAccount.Password,
                        UseWindowsAuthentication = m_ServerConfiguration.Item.GlobalDatabaseUserAccount.UseIntegratedSecurity
                    };
                }
                if (m_ConfigDatabaseElevatedConnectionParameters == null)
                {
                    // With no administrator account configured, the elevated parameters copy the
                    // regular ones field by field. Both sets then point at the same database with
                    // the same credentials.
                    if (m_ServerConfiguration.Item.GlobalDatabaseAdministratorUserAccount == null)
                    {
                        m_ConfigDatabaseElevatedConnectionParameters = new Core.DatabaseConnectionParameters
                        {
                            DatabaseServerHost = m_ConfigDatabaseConnectionParameters.DatabaseServerHost,
                            InitialCatalog = m_ConfigDatabaseConnectionParameters.InitialCatalog,
                            UserName = m_ConfigDatabaseConnectionParameters.UserName,
                            Password = m_ConfigDatabaseConnectionParameters.Password,
                            UseWindowsAuthentication = m_ConfigDatabaseConnectionParameters.UseWindowsAuthentication
                        };
                    }
                    else
                    {
                        m_ConfigDatabaseElevatedConnectionParameters = new Core.DatabaseConnectionParameters
                        {
                            DatabaseServerHost = m_ServerConfiguration.Item.GlobalDatabaseAdministratorUserAccount.DataSource,
                            InitialCatalog = m_ServerConfiguration.Item.GlobalDatabaseAdministratorUserAccount.InitialCatalog,
                            UserName = m_ServerConfiguration.Item.GlobalDatabaseAdministratorUserAccount.Account,
                            Password = m_ServerConfiguration.Item.GlobalDatabaseAdministratorUserAccount.Password,
                            UseWindowsAuthentication = m_ServerConfiguration.Item.GlobalDatabaseAdministratorUserAccount.UseIntegratedSecurity
                        };
                    }
                }
            }
        }
        /// <summary>
        /// Fetches the server configuration only when no parameters are cached. If the client is
        /// disconnected the result stays null.
        /// </summary>
        public async Task<Core.DatabaseConnectionParameters> GetConfigDatabaseConnectionParametersAsync()
        {
            if (m_ConfigDatabaseConnectionParameters == null)
            {
                await GetServerConfigurationAsync();
            }
            return m_ConfigDatabaseConnectionParameters;
        }
    }
}
