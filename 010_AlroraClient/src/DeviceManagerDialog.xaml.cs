/*
 * A dialog for managing a server's user plugins. The user picks a plugin, sees its enabled
 * versions and the channels that use each version, filters those channels by group, tab and
 * channel name, and checks channels to move their devices to another version. It can also change a
 * plugin's visibility, delete, import and export plugins. Setting SelectedPlugin rebuilds the
 * Channels collection and refreshes the versions view. The three views are built lazily and cached
 * in fields. Commands call the server view model and its proxy, then reload channels and refresh
 * the views so the lists match the server.
 */
using Alrora.Client.Properties;
using Alrora.Core;
using Alrora.Share.Entity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Alrora.Client
{
    /// <summary>
    /// Interaction logic for DeviceManagerDialog.xaml
    /// </summary>
    public partial class DeviceManagerDialog : WindowBase
    {
        #region RelayCommands
        /// <summary>
        /// Each command field stays null until its property is first read; after that the same
        /// RelayCommand instance is returned.
        /// </summary>
        private RelayCommand m_ToggleDisabledDeviceCommand;
        private RelayCommand m_DeleteDeviceCommand;
        private RelayCommand m_ToggleCheckedStateCommand;
        private RelayCommand m_ChangeVersionDummyCommand;
        private RelayCommand m_ChangeVersionCommand;
        private RelayCommand m_ExportToNugetCommand;
        private RelayCommand m_ImportFromFileCommand;
        private RelayCommand m_ImportFromNugetCommand;
        #endregion RelayCommands

        /// <summary>
        /// Set only by the server constructor. The views, the channel loading and every command
        /// read plugins, channels and the proxy through it.
        /// </summary>
        private readonly ServerVm m_ServerVm;

        /// <summary>
        /// Null means the plugin list view is rebuilt on its next read, which is how
        /// RefreshPluginsView forces a new snapshot.
        /// </summary>
        private ICollectionView m_PluginsView;
        private Plugin m_SelectedPlugin;
        private ICollectionView m_VersionsView;
        private ObservableCollection<PluginChannelWrapper> m_Channels;
        private IEditableCollectionView m_ChannelsView;
        /// <summary>
        /// A null or whitespace filter matches everything; otherwise it is a case-insensitive
        /// substring test.
        /// </summary>
        private string m_GroupFilter;
        private string m_TabFilter;
        private string m_ChannelFilter;

        public DeviceManagerDialog()
        {
            InitializeComponent();
            // The dialog is its own DataContext, so XAML bindings resolve against the properties
            // below.
            DataContext = this;
        }

        public DeviceManagerDialog(ServerVm server, string pluginClassName = null) : this()
        {
            m_ServerVm = server;
            // Only user plugins are considered, ordered by display name; this list serves only to
            // pick the initial selection.
            var plugins = server.Plugins.Where(p => p.IsUserPlugin).OrderBy(p => p.DisplayName).ToList();
            if (!string.IsNullOrWhiteSpace(pluginClassName))
            {
                // If no plugin has that class name, FirstOrDefault yields null; since the field
                // already holds null, the setter does nothing and no channels load.
                SelectedPlugin = plugins.FirstOrDefault(p => p.PluginClassName == pluginClassName);
            }
            else
            {
                // Prefers the first enabled plugin by name, falls back to the first plugin when
                // all are disabled, and stays null when there are none.
                SelectedPlugin = plugins.FirstOrDefault(d => !d.IsDisabled) ?? plugins.FirstOrDefault();
            }
        }

        /// <summary>
        /// Gets the server to which this Dialog refers.
        /// </summary>
        public ServerVm Server
        {
            get { return m_ServerVm; }
        }

        public void RefreshPluginsView()
        {
            // Clearing the cache and raising the change makes the binding re-read the getter,
            // which builds a fresh snapshot. The selection is captured first and reassigned after,
            // so the dialog ends on the same plugin even if the rebound list moves the selection.
            m_PluginsView = null;
            var current = SelectedPlugin;
            RaisePropertyChanged("PluginsView");
            SelectedPlugin = current;
        }

        /// <summary>
        /// Get installed plugins.
        /// </summary>
        public ICollectionView PluginsView
        {
            get
            {
                if (m_PluginsView == null)
                {
                    // Built from a snapshot list, so later changes to Plugins appear only after
                    // RefreshPluginsView. Distinct on PluginClassName keeps one entry per class,
                    // so several versions of a plugin show as one row.
                    m_PluginsView = new ListCollectionView(
                        m_ServerVm.Plugins
                        .Where(d => d.IsUserPlugin)
                        .Distinct(d => d.PluginClassName)
                        .ToList());
                    m_PluginsView.SortDescriptions.Add(
                        new SortDescription("DisplayName", ListSortDirection.Ascending));
                }
                return m_PluginsView;
            }
        }

        /// <summary>
        /// Gets or sets the Plugin selected from the list.
        /// </summary>
        public Plugin SelectedPlugin
        {
            get { return m_SelectedPlugin; }
            set
            {
                // Reference comparison: assigning the current plugin again raises nothing and
                // reloads nothing.
                if (m_SelectedPlugin != value)
                {
                    m_SelectedPlugin = value;
                    RaisePropertyChanged("SelectedPlugin");
                    // A null selection raises the change but skips reloading, so Channels and
                    // VersionsView are left as they were.
                    if (SelectedPlugin == null)
                        return;

                    // Channels are reloaded before the versions view re-runs its filter, and that
                    // filter reads the new SelectedPlugin.
                    LoadChannels();
                    VersionsView.Refresh();
                }
            }
        }

        /// <summary>
        /// Rebuilds Channels with one wrapper per pair of plugin version and channel, for every
        /// non-deleted plugin sharing the selected class name. A version no channel uses gets one
        /// wrapper with a null Channel, so it still shows as a group. Rows are collected in a local
        /// list and added at the end.
        /// </summary>
        private void LoadChannels()
        {
            try
            {
                // The wait cursor is cleared in finally, so an early return or an error also
                // restores it.
                Mouse.OverrideCursor = Cursors.Wait;
                // Clearing happens before the null check, so a null selection leaves the
                // collection empty.
                Channels.Clear();

                if (SelectedPlugin == null)
                    return;

                var plugins = m_ServerVm.Plugins.Where(p =>
                    !p.IsDeleted &&
                    p.PluginClassName == SelectedPlugin.PluginClassName);

                var pluginChannels = new List<PluginChannelWrapper>();

                foreach (var plugin in plugins)
                {
                    var channels = m_ServerVm.GetChannelsUsingPlugin(plugin.PluginKey);
                    if (channels.Any())
                    {
                        // At most one wrapper per ChannelKey for each version, even if the lookup
                        // returns a channel more than once.
                        pluginChannels.AddRange(channels
                            .Distinct(c => c.ChannelKey)
                            .Select(c => new PluginChannelWrapper(plugin, c)));
                    }
                    else
                    {
                        pluginChannels.Add(new PluginChannelWrapper(plugin, null));
                    }
                }

                Channels.AddRange(pluginChannels);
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

        public ICollectionView VersionsView
        {
            get
            {
                if (m_VersionsView == null)
                {
                    // Wraps m_ServerVm.Plugins itself rather than a snapshot, but the filter is
                    // only re-run on Refresh, so callers refresh it after the selection or plugin
                    // flags change.
                    m_VersionsView = new ListCollectionView(m_ServerVm.Plugins);

                    // Highest version first; for equal versions the newer build date comes first.
                    m_VersionsView.SortDescriptions.Add(new SortDescription("Version", ListSortDirection.Descending));
                    m_VersionsView.SortDescriptions.Add(new SortDescription("BuildDateTime", ListSortDirection.Descending));

                    // Keeps only non-deleted, enabled plugins of the selected class; with no
                    // selection the view is empty.
                    m_VersionsView.Filter = d =>
                    {
                        var def = (Plugin)d;
                        return SelectedPlugin != null
                               && def.PluginClassName == SelectedPlugin.PluginClassName
                               && !def.IsDeleted && !def.IsDisabled;
                    };
                }
                return m_VersionsView;
            }
        }

        /// <summary>
        /// Gets the channels using the selected plugin.
        /// </summary>
        public ObservableCollection<PluginChannelWrapper> Channels => m_Channels ?? (m_Channels = new ObservableCollection<PluginChannelWrapper>());

        /// <summary>
        /// Gets the view of the list of m_Channels.
        /// </summary>
        public IEditableCollectionView ChannelsView
        {
            get
            {
                if (m_ChannelsView == null)
                {
                    // Wraps Channels and is exposed as IEditableCollectionView so
                    // RefreshChannelsView can re-run the filter through edit and commit.
                    var listView = new ListCollectionView(Channels);

                    // DeferRefresh batches the group and sort setup so the view sorts once, when
                    // the using block disposes it.
                    using (listView.DeferRefresh())
                    {
                        // Rows group by plugin version. Sorting puts the newest version first,
                        // then orders rows by group name, tab name and channel sequence.
                        listView.GroupDescriptions.Add(new PropertyGroupDescription("Plugin"));
                        listView.SortDescriptions.Add(new SortDescription("Plugin.Version", ListSortDirection.Descending));
                        listView.SortDescriptions.Add(new SortDescription("Plugin.BuildDateTime", ListSortDirection.Descending));
                        listView.SortDescriptions.Add(new SortDescription("Channel.Tab.Group.GroupEntity.Name", ListSortDirection.Ascending));
                        listView.SortDescriptions.Add(new SortDescription("Channel.Tab.TabEntity.Name", ListSortDirection.Ascending));
                        listView.SortDescriptions.Add(new SortDescription("Channel.ChannelStatistic.ChannelStatistic.Sequence", ListSortDirection.Ascending));
                    }

                    listView.Filter = c =>
                    {
                        var channel = ((PluginChannelWrapper)c).Channel;
                        // Placeholder rows for unused versions show only while all three filters
                        // are empty, so such versions drop out as soon as any filter is typed.
                        if (channel == null)
                        {
                            return string.IsNullOrWhiteSpace(GroupFilter) && string.IsNullOrWhiteSpace(TabFilter) && string.IsNullOrWhiteSpace(ChannelFilter);
                        }

                        // Deleted channels are always hidden, whatever the filters say.
                        if (channel.ChannelEntity.IsDeleted)
                            return false;

                        // Each filter is a case-insensitive substring test. For example,
                        // GroupFilter "ab" keeps a channel whose group is "Lab 1" and hides one in
                        // "Office".
                        if (!string.IsNullOrWhiteSpace(GroupFilter)
                            && channel.Tab.Group.GroupEntity.Name.IndexOf(GroupFilter, StringComparison.InvariantCultureIgnoreCase) < 0)
                            return false;

                        if (!string.IsNullOrWhiteSpace(TabFilter)
                            && channel.Tab.TabEntity.Name.IndexOf(TabFilter, StringComparison.InvariantCultureIgnoreCase) < 0)
                            return false;

                        if (!string.IsNullOrWhiteSpace(ChannelFilter)
                            && channel.ChannelName.IndexOf(ChannelFilter, StringComparison.InvariantCultureIgnoreCase) < 0)
                            return false;

                        return true;
                    };

                    m_ChannelsView = listView;
                }

                return m_ChannelsView;
            }
        }

        /// <summary>
        /// Gets or sets the group filter.
        /// </summary>
        public string GroupFilter
        {
            get { return m_GroupFilter; }
            set
            {
                if (m_GroupFilter != value)
                {
                    m_GroupFilter = value;
                    // The new value is stored before re-filtering, because the filter lambda reads
                    // these properties directly.
                    RaisePropertyChanged("GroupFilter");
                    RefreshChannelsView();
                }
            }
        }

        /// <summary>
        /// Gets or sets the tab filter.
        /// </summary>
        public string TabFilter
        {
            get { return m_TabFilter; }
            set
            {
                if (m_TabFilter != value)
                {
                    m_TabFilter = value;
                    RaisePropertyChanged("TabFilter");
                    RefreshChannelsView();
                }
            }
        }

        /// <summary>
        /// Gets or sets the Channel filter.
        /// </summary>
        public string ChannelFilter
        {
            get { return m_ChannelFilter; }
            set
            {
                if (m_ChannelFilter != value)
                {
                    m_ChannelFilter = value;
                    RaisePropertyChanged("ChannelFilter");
                    RefreshChannelsView();
                }
            }
        }


        /// <summary>
        /// Re-applies the filters to every channel in the view.
        /// </summary>
        private void RefreshChannelsView()
        {
            // Each EditItem call commits the previous item being edited, and the final CommitEdit
            // commits the last one. Committing makes the view re-check that item against the
            // filter and sort. With an empty Channels nothing is edited and the commit does
            // nothing.
            Channels.ForEach(c => ChannelsView.EditItem(c));
            ChannelsView.CommitEdit();
        }

        #region Commands
        /// <summary>
        /// Toggles the whether or not the selected plugin should be hidden from the system.
        /// </summary>
        public ICommand ToggleDisabledDeviceCommand
        {
            get
            {
                return m_ToggleDisabledDeviceCommand ?? (m_ToggleDisabledDeviceCommand = new RelayCommand(ToggleDisabledDevice, CanToggleDisabledDevice));
            }
        }

        /// <summary>
        /// Flips the plugin's visibility on the server, then mirrors it locally. Enabling always
        /// adds the plugin's definition categories back. Disabling removes them only when no other
        /// version of the same class stays enabled. For example, with versions 1.0 and 2.0 enabled,
        /// disabling 1.0 keeps the categories and disabling 2.0 afterwards removes them. Exceptions
        /// are caught here because the method is async void.
        /// </summary>
        private async void ToggleDisabledDevice(object p)
        {
            try
            {
                var dd = p as Plugin;
                if (dd == null)
                    return;

                if (dd.IsDisabled)
                {
                    // The server call is awaited before the local flag changes, so a failed call
                    // leaves IsDisabled untouched and shows an error.
                    await m_ServerVm.Proxy.ChangePluginVisibilityAsync(dd.PluginKey, true);

                    dd.IsDisabled = false;

                    m_ServerVm.AddDefinitionCategories(dd);
                    m_ServerVm.DefinitionCategoriesView.Refresh();
                }
                else
                {
                    await m_ServerVm.Proxy.ChangePluginVisibilityAsync(dd.PluginKey, false);

                    dd.IsDisabled = true;

                    // dd.IsDisabled is already true here, so dd itself does not count as a
                    // remaining enabled version.
                    if (!m_ServerVm.Plugins.Any(pin => pin.PluginClassName == dd.PluginClassName && !pin.IsDisabled))
                    {
                        m_ServerVm.RemoveDefinitionCatagories(dd);
                        m_ServerVm.DefinitionCategoriesView.Refresh();
                    }
                }
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
        }

        /// <summary>
        /// Enabled for any Plugin parameter, whatever its current state.
        /// </summary>
        private bool CanToggleDisabledDevice(object p)
        {
            if (!(p is Plugin))
                return false;

            return true;
        }

        /// <summary>
        /// Deletes the selected plugin.
        /// </summary>
        public ICommand DeleteDeviceCommand
        {
            get { return m_DeleteDeviceCommand ?? (m_DeleteDeviceCommand = new RelayCommand(DeleteDevice, CanDeleteDevice)); }
        }

        /// <summary>
        /// Deletes every non-deleted plugin that shares the given plugin's assembly name string,
        /// which can include other classes from the same assembly. All of them are listed for
        /// confirmation first.
        /// </summary>
        private void DeleteDevice(object p)
        {
            try
            {
                var dd = p as Plugin;
                if (dd == null)
                    return;

                var plugins = new List<Plugin>();
                foreach (var plugin in m_ServerVm.Plugins.Where(pl => !pl.IsDeleted))
                {
                    if (plugin.AssemblyNameString == dd.AssemblyNameString)
                        plugins.Add(plugin);
                }

                // Any result other than true, such as No or closing the dialog, cancels without
                // changes.
                if (new YesDialog
                {
                    MessageText =
                        string.Format("Permanently Delete '{0}'?\n\nThe following plugin(s) will be removed:\n\n{1}",
                            dd.AssemblyName,
                            plugins.Select(pl => pl.DisplayName).Stringify("\n"))
                }
                    .ShowDialog() != true)
                    return;

                foreach (var plugin in plugins)
                {
                    // Each plugin is removed from the server, its categories and the local
                    // collection in turn. If a call throws, the plugins handled so far stay
                    // removed, the rest remain, and the refresh steps below are skipped.
                    m_ServerVm.Proxy.DeletePlugin(plugin.PluginKey);
                    m_ServerVm.RemoveDefinitionCatagories(plugin);
                    m_ServerVm.Plugins.Remove(plugin);
                }

                // The plugin list is rebuilt last, because its snapshot still holds the removed
                // plugins.
                LoadChannels();
                VersionsView.Refresh();
                RefreshPluginsView();
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
        }

        private bool CanDeleteDevice(object p)
        {
            var dd = p as Plugin;
            if (dd == null)
                return false;

            // Deletion is allowed only while no listed, non-deleted channel uses this exact plugin
            // instance. Placeholder rows with a null Channel don't block it.
            return !Channels.Any(c => c.Channel != null && !c.Channel.ChannelEntity.IsDeleted && Equals(c.Plugin, dd));
        }

        /// <summary>
        /// Check/uncheck all m_Channels.
        /// </summary>
        public ICommand ToggleCheckedStateCommand
        {
            get
            {
                return m_ToggleCheckedStateCommand ?? (m_ToggleCheckedStateCommand = new RelayCommand(p =>
                {
                    // The parameter "check" checks every row; any other value unchecks them. It
                    // walks Channels, not the view, so rows hidden by the filters change too.
                    var check = p.ToString() == "check";
                    Channels.ForEach(c => c.IsChecked = check);
                }, p => true));
            }
        }

        /// <summary>
        /// Clicking a row toggles its check. Clicks on a CheckBox, or inside one, are ignored
        /// because the box toggles itself, and handling them here would undo that.
        /// </summary>
        private void Row_Clicked(object sender, MouseButtonEventArgs e)
        {
            var item = ChannelsGrid.SelectedItem as PluginChannelWrapper;
            if (item == null) return;

            var el = Mouse.DirectlyOver;
            if (el is CheckBox || WPFHelpers.GetParentOfType((FrameworkElement)el, typeof(CheckBox), false) != null) return;

            item.IsChecked = !item.IsChecked;
        }

        private void Row_KeyUp(object sender, KeyEventArgs e)
        {
            // Space toggles the selected row's check; other keys are ignored.
            if (e.Key != Key.Space) return;

            var item = ChannelsGrid.SelectedItem as PluginChannelWrapper;
            if (item == null) return;
            item.IsChecked = !item.IsChecked;
        }

        /// <summary>
        /// Command that does nothing; it is enabled while any channel is checked.
        /// </summary>
        public ICommand ChangeVersionDummyCommand
        {
            get
            {
                // Execute does nothing; only CanExecute matters, and it follows whether any row is
                // checked.
                return m_ChangeVersionDummyCommand ?? (m_ChangeVersionDummyCommand = new RelayCommand(p => DoNothing(), p => CanChangeVersion()));
            }
        }

        private void DoNothing()
        {
        }

        private bool CanChangeVersion()
        {
            // Checked placeholder rows count here as well, although ChangeVersion skips them.
            return Channels.Any(c => c.IsChecked);
        }

        /// <summary>
        /// Update the devices in the checked channels to the given plugin version.
        /// </summary>
        public ICommand ChangeVersionCommand
        {
            get
            {
                // The async lambda discards the task; ChangeVersion catches and shows its own
                // errors.
                return m_ChangeVersionCommand ?? (m_ChangeVersionCommand = new RelayCommand(async p => await ChangeVersion(p as Plugin), p => true));
            }
        }

        /// <summary>
        /// After confirmation, moves the matching devices of each checked channel to the target
        /// version, then asks whether to save. If saving is confirmed, all channels save together
        /// and the list reloads.
        /// </summary>
        private async System.Threading.Tasks.Task ChangeVersion(Plugin plugin)
        {
            try
            {
                var targetDefinition = plugin;
                if (targetDefinition == null)
                    return;

                if (new YesDialog { MessageText = string.Format("Change all instances of the '{0}' device in the selected channel(s) to version '{1}'?", targetDefinition.DisplayName, targetDefinition.AssemblyName.Version), Title = "Update Device Version?" }.ShowDialog() != true)
                    return;

                Mouse.OverrideCursor = Cursors.Wait;

                // Placeholder rows have no channel and are dropped. ToList fixes the set, so the
                // same channels are later saved.
                var checkedChannels = Channels.Where(c => c.Channel != null && c.IsChecked).ToList();

                foreach (var channel in checkedChannels)
                {
                    // Devices are matched by the selected plugin's class name, not by version, so
                    // devices on any version of that plugin are switched. ToList copies the
                    // sequence before the awaits.
                    foreach (var device in channel.Channel.Devices.Where(d => d.DeviceEntity.Plugin.PluginClassName == SelectedPlugin.PluginClassName).ToList())
                    {
                        await device.SetDeviceVersionAsync(targetDefinition, false);
                    }
                }

                // Declining leaves the version changes unsaved and skips the reload.
                if (MessageDialog.Show(
                        "Channels updated. Save changes to the server and restart any running channels?",
                        "Update Complete", false, MessageDialogStyle.YesNo, true) != true)
                    return;

                var tasks = new List<System.Threading.Tasks.Task>();
                foreach (var channel in checkedChannels)
                {
                    // All saves start before any is awaited. If one fails, WhenAll throws after
                    // they finish, the error is shown, and LoadChannels is skipped.
                    tasks.Add(channel.Channel.SaveChannelAsync(true));
                }
                await System.Threading.Tasks.Task.WhenAll(tasks);

                LoadChannels();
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

        /// <summary>
        /// Export a plugin to a NuGet package.
        /// </summary>
        public ICommand ExportToNugetCommand
        {
            get { return m_ExportToNugetCommand ?? (m_ExportToNugetCommand = new RelayCommand(ExportToNuget, p => true)); }
        }

        private void ExportToNuget(object p)
        {
            var dd = p as Plugin;
            if (dd == null)
                return;

            // The returned task is not awaited, so the command returns once the export starts, and
            // its outcome does not reach this method.
            m_ServerVm.ExportDeviceToNugetAsync(dd);
        }

        /// <summary>
        /// Import a plugin from a file.
        /// </summary>
        public ICommand ImportFromFileCommand
        {
            get { return m_ImportFromFileCommand ?? (m_ImportFromFileCommand = new RelayCommand(p => ImportDeviceFromFile(), p => true)); }
        }

        /// <summary>
        /// Records the distinct user plugin classes, runs the import, then refreshes every view. It
        /// selects a newly added plugin if there is one, otherwise it restores the previous
        /// selection.
        /// </summary>
        private async void ImportDeviceFromFile()
        {
            var pluginsBefore = m_ServerVm.Plugins.Where(d => d.IsUserPlugin).Distinct(d => d.PluginClassName).ToList();

            var selected = SelectedPlugin;

            await m_ServerVm.ImportCustomDeviceAsync();

            DispatchBackground(() =>
            {
                LoadChannels();
                RefreshPluginsView();
                VersionsView.Refresh();

                // Except compares plugin objects. For example, if the classes were {A, B} before
                // and {A, B, C} after, only C's entry is new and gets selected.
                var newPlugins = m_ServerVm.Plugins.Where(d => d.IsUserPlugin).Distinct(d => d.PluginClassName).ToList().Except(pluginsBefore).ToList();

                // A changed selection reloads channels and versions again through the setter.
                SelectedPlugin = newPlugins.Any() ? newPlugins.FirstOrDefault() : selected;

                ((ICollectionView)ChannelsView).Refresh();
            });
        }

        /// <summary>
        /// Import a plugin from the nuget feed.
        /// </summary>
        public ICommand ImportFromNugetCommand
        {
            get
            {
                return m_ImportFromNugetCommand ?? (m_ImportFromNugetCommand = new RelayCommand(p =>
                {
                    // The views refresh right after ShowPackageManager returns, so they pick up
                    // whatever it added.
                    m_ServerVm.ShowPackageManager();
                    LoadChannels();
                    RefreshPluginsView();
                    VersionsView.Refresh();
                }, p => true));
            }
        }
        #endregion Commands
    }
}
