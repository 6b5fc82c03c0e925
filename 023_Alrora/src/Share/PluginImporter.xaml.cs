/*
 * Backs an import dialog that compares plugin definitions from a scan against the versions already
 * on a device. The constructor marks each scanned definition as importing and attaches the scan's
 * files to it. It then collects the non-deleted, enabled existing definitions whose class names
 * match, fills in their files and channel usage from the proxy host, and sets the usage flags.
 * Finally it drops any importing definition whose class, version and files all match an existing
 * one. The properties raise change notices for the XAML bindings, and the width handlers keep the
 * two grids and their detail grids aligned.
 */
using Alrora.Core;
using Alrora.Share.Entity;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Alrora.Share
{
    public partial class PluginImporter : WindowBase
    {
        private List<Plugin> _pluginsToImport;
        private List<Plugin> _existingPlugins;
        private bool _upgradeAllToImportingVersion;
        private bool _removeOldVersions;
        private bool _areOtherVersionsInUse;
        private bool _doUnusedVersionsExist;
        private bool _areMultipleVersionsInUse;
        private RelayCommand _continueImport;

        public PluginImporter()
        {
            InitializeComponent();

            // Binds the XAML directly to this window's properties and commands.
            DataContext = this;

            // Any failure while setting the owner is ignored, so the dialog still opens but is not
            // centered on the main window.
            try
            {
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                Owner = Application.Current.MainWindow;
            }
            catch { }
        }

        public PluginImporter(IDeviceUIParams deviceUiParams, PluginScannerResult scanResult, IEnumerable<Plugin> deviceDefinitions)
            : this()
        {
            try
            {
                var channelService = ServiceProvider.GetInstance<IProxyHost>();

                //  Wait to populate the PluginsToImport collection until after we've iterated our collection
                var pluginsToImport = new List<Plugin>();

                // Every scanned definition receives all assembly files from the scan, not just its
                // own.
                foreach (var p in scanResult.Definitions)
                {
                    p.AssemblyFiles.AddRange(scanResult.AssemblyFiles);
                    p.IsImporting = true;
                    pluginsToImport.Add(p);
                }

                // Orders the matches by class name only, across all versions, using
                // PluginVersionComparer in descending order.
                var existingPluginVersions = deviceDefinitions.Where(
                  d => !d.IsDeleted && !d.IsDisabled && pluginsToImport.Any(p => p.PluginClassName == d.PluginClassName))
                  .OrderByDescending(d => d, new PluginVersionComparer());
                var existingPlugins = new List<Plugin>();

                foreach (var plugin in existingPluginVersions)
                {
                    // Asks the proxy host for files only when the definition has none loaded yet.
                    if (!plugin.AssemblyFiles.Any())
                    {
                        plugin.AssemblyFiles.AddRange(channelService.GetPluginAssemblyFiles(deviceUiParams.DeviceKey, plugin.PluginKey, false));
                    }
                    existingPlugins.Add(plugin);

                    var channelsUsingPlugin = channelService.GetChannelsUsingPlugin(deviceUiParams.DeviceKey, plugin.PluginKey);
                    if (channelsUsingPlugin.Any())
                    {
                        // Joins channel names with a newline and tab, so channels A and B give
                        // "A\n\tB".
                        plugin.UsedBy = channelsUsingPlugin.Select(c => c.Name).Stringify("\n\t");
                        // With two versions both used by channels, the first sets
                        // AreOtherVersionsInUse and the second sees it already set and also sets
                        // AreMultipleVersionsInUse; with only one used version, just the first
                        // flag is set.
                        if (AreOtherVersionsInUse)
                        {
                            AreMultipleVersionsInUse = true;
                        }
                        AreOtherVersionsInUse = true;
                    }
                    else
                    {
                        plugin.UsedBy = string.Empty;
                        DoUnusedVersionsExist = true;
                    }
                }

                // Iterates over a copy so that removing entries from pluginsToImport inside the
                // loop doesn't break the enumeration.
                foreach (var plugin in pluginsToImport.ToList())
                {
                    // Set true as soon as any importing file has no match among the existing
                    // version's files, and the definition then stays in the import list.
                    var sameEntityExists = false;

                    // Compares by class name and version, so only the same class at the same
                    // version matches.
                    var existingPlugin = existingPlugins.FirstOrDefault(e => e.PluginClassName == plugin.PluginClassName && e.AssemblyVersion == plugin.AssemblyVersion);
                    if (existingPlugin != null)
                    {
                        foreach (var file in plugin.AssemblyFiles)
                        {
                            var sameFile = existingPlugin.AssemblyFiles.FirstOrDefault(f => f.Matches(file));
                            if (sameFile == null)
                            {
                                sameEntityExists = true;
                                break;
                            }
                        }
                        // When every file matches, the import would duplicate what the device
                        // already has, so it is removed.
                        if (!sameEntityExists && !existingPlugin.IsDisabled)
                        {
                            pluginsToImport.Remove(plugin);
                        }
                    }
                }

                PluginsToImport = pluginsToImport;

                ExistingPlugins = existingPlugins;
            }
            catch (Exception ex)
            {
                // A failure here leaves PluginsToImport unassigned, so CanContinue returns false
                // and the user can only cancel.
                DisplayErrorDialog(ex);
            }
        }


        public List<Plugin> PluginsToImport
        {
            get { return this._pluginsToImport; }
            private set
            {
                if (this._pluginsToImport != value)
                {
                    this._pluginsToImport = value;
                    this.RaisePropertyChanged("PluginsToImport");
                }
            }
        }

        /// <summary>
        /// Unlike PluginsToImport, the getter creates an empty list on demand, so bindings never
        /// read null.
        /// </summary>
        public List<Plugin> ExistingPlugins
        {
            get
            {
                if (this._existingPlugins == null)
                {
                    this._existingPlugins = new List<Plugin>();
                }

                return this._existingPlugins;
            }
            set
            {
                if (this._existingPlugins != value)
                {
                    this._existingPlugins = value;
                    this.RaisePropertyChanged("ExistingPlugins");
                }
            }
        }

        public bool UpgradeAllToImportingVersion
        {
            get { return this._upgradeAllToImportingVersion; }
            set
            {
                if (this._upgradeAllToImportingVersion != value)
                {
                    this._upgradeAllToImportingVersion = value;
                    this.RaisePropertyChanged("UpgradeAllToImportingVersion");
                }
            }
        }

        public bool RemoveOldVersions
        {
            get { return this._removeOldVersions; }
            set
            {
                if (this._removeOldVersions != value)
                {
                    this._removeOldVersions = value;
                    this.RaisePropertyChanged("RemoveOldVersions");
                }
            }
        }

        public bool AreOtherVersionsInUse
        {
            get { return this._areOtherVersionsInUse; }
            set
            {
                if (this._areOtherVersionsInUse != value)
                {
                    this._areOtherVersionsInUse = value;
                    this.RaisePropertyChanged("AreOtherVersionsInUse");
                }
            }
        }

        public bool DoUnusedVersionsExist
        {
            get { return this._doUnusedVersionsExist; }
            set
            {
                if (this._doUnusedVersionsExist != value)
                {
                    this._doUnusedVersionsExist = value;
                    this.RaisePropertyChanged("DoUnusedVersionsExist");
                }
            }
        }

        public bool AreMultipleVersionsInUse
        {
            get { return this._areMultipleVersionsInUse; }
            set
            {
                if (this._areMultipleVersionsInUse != value)
                {
                    this._areMultipleVersionsInUse = value;
                    this.RaisePropertyChanged("AreMultipleVersionsInUse");
                }
            }
        }

        public System.Windows.Input.ICommand ContinueImport
        {
            get
            {
                // Built once on first read; its enabled state comes from CanContinue.
                if (this._continueImport == null) this._continueImport = new RelayCommand(c => Continue(c), d => CanContinue(d));

                return this._continueImport;
            }
        }

        private void Cancel(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Only reacts when the sender is an Image whose Tag holds a Plugin, and flips that
        /// plugin's file pane between expanded and collapsed.
        /// </summary>
        private void SizeToContentCheckbox_OnClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Image image = sender as Image;
                if (image == null) return;

                var plugin = image.Tag as Plugin;
                if (plugin == null) return;

                plugin.IsAssemblyFilePaneExpanded = !plugin.IsAssemblyFilePaneExpanded;
            }
            catch { }
        }


        /// <summary>
        /// Copies each importing grid column's rendered width onto the existing grid's column at
        /// the same index, so the existing grid needs at least as many columns.
        /// </summary>
        private void ColumnWidthChanded(object sender, EventArgs e)
        {
            for (int i = 0; i < ImportingPluginsGrid.Columns.Count; i++)
            {
                ExistingPluginsGrid.Columns[i].Width = (DataGridLength)ImportingPluginsGrid.Columns[i].ActualWidth;
            }
            SyncDataGridContentWidths(ImportingPluginsGrid);
            SyncDataGridContentWidths(ExistingPluginsGrid);
        }

        private void SyncDataGridContentWidths(DataGrid grid)
        {
            try
            {
                foreach (object item in grid.Items)
                {
                    // Rows that have no generated container yield null here, and the resulting
                    // exception in the row overload is caught below, which ends syncing for the
                    // rest of the rows.
                    var row = (DataGridRow)grid.ItemContainerGenerator.ContainerFromItem(item);
                    SyncDataGridContentWidths(row);
                    continue;

                }
            }
            catch { }
        }

        private void SyncDataGridContentWidths(DataGridRow row)
        {
            // Collapsed details have no inner grid to resize.
            if (row.DetailsVisibility == Visibility.Collapsed) return;

            //  Found it.  Set its properties.
            DataGridDetailsPresenter presenter = WPFHelpers.FindVisualChild<DataGridDetailsPresenter>(row);
            DataTemplate t = presenter.ContentTemplate;
            if (!t.HasContent) return;

            //  grab my template element
            try
            {
                // Looks up the named element inside this row's applied details template rather
                // than in the window.
                var innerGrid = (DataGrid)t.FindName("AssemblyFileDataGrid", presenter);
                if (innerGrid == null) return;

                for (int i = 0; i < innerGrid.Columns.Count; i++)
                {
                    // Inner columns also take their widths from ImportingPluginsGrid by index, so
                    // both the importing and existing rows line up with the top grid.
                    innerGrid.Columns[i].Width = (DataGridLength)ImportingPluginsGrid.Columns[i].ActualWidth;
                }
            }
            catch { }
        }

        private void DataGrid_OnRowDetailsChanged(object sender, DataGridRowDetailsEventArgs e)
        {
            // Runs when a row's details change, so newly shown file grids get the current widths
            // without waiting for a resize.
            SyncDataGridContentWidths(e.Row);
        }

        private void Continue(object sender)
        {
            // Tells the caller that showed the dialog that the import should proceed.
            this.DialogResult = true;
            Close();
        }

        private bool CanContinue(object sender)
        {
            // PluginsToImport is null when the constructor failed before assigning it, and empty
            // when every scanned definition already exists.
            return this.PluginsToImport != null && this.PluginsToImport.Any();
        }
    }
}
