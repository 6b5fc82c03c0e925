using ActiproSoftware.Windows.Controls.Docking;
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Entity;
using Alrora.Share.Logger;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Controls;

namespace Alrora.Device
{
    /// <summary>
    /// Interaction logic for AddReference.xaml
    /// </summary>
    public class AddReference : WindowBase, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector
    {
        private readonly Guid? _deviceKey;
        private readonly IProxyHost _proxyHost;
        private SafeObservable<PluginGroup> _availableInternalReferences;
        private ICollectionView _availableInternalReferencesView;
        private string _filterText = string.Empty;
        private bool _isPerformingOperation;
        private List<AssemblyFile> _referencedAssemblies;
        private SafeObservable<AssemblyFile> _assemblies;
        private ICollectionView _assembliesView;
        private RelayCommand _browseReferenceCommand;
        private RelayCommand _cancelCommand;
        private RelayCommand _okCommand;
        private bool _contentLoaded;
        public static Logger Logger = LogManager.GetLogger("AddReference");

        public AddReference()
        {
            this.InitializeComponent();
            // addreference.xaml has no x:Class (its loader and connector are kept above), so the
            // handlers the connector names are joined here.
            ((DataGrid)FindName("AssembliesGrid")).Sorting += this.MyDataGrid_Sorting;
            AddHandler(TreeViewItem.ExpandedEvent, new RoutedEventHandler((s, e) => ReferenceTreeViewItem_Expanded(e.OriginalSource, e)));
            AddHandler(System.Windows.Controls.Primitives.ToggleButton.CheckedEvent, new RoutedEventHandler((s, e) => AssemblyFile_CheckedChanged(e.OriginalSource, e)));
            AddHandler(System.Windows.Controls.Primitives.ToggleButton.UncheckedEvent, new RoutedEventHandler((s, e) => AssemblyFile_CheckedChanged(e.OriginalSource, e)));

            base.DataContext = this;

            WPFHelpers.SetWindowOwner(this);
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            _proxyHost = ServiceProvider.GetInstance<IProxyHost>();
        }

        public AddReference(List<AssemblyFile> referencedAssemblies, Guid? deviceKey)
            : this()
        {
            _deviceKey = deviceKey;
            IsPerformingOperation = true;

            LoadAssemblies(referencedAssemblies)
                .ContinueWith(a => LoadReferences(referencedAssemblies).ContinueWith(t => IsPerformingOperation = false));
        }

        #region FindInternalReferences

        private Task LoadAssemblies(IEnumerable<AssemblyFile> e)
        {
            return Task.Run(() =>
            {
                try
                {
                    var enumerator = new AssemblyCacheEnum(null);
                    var assemblies = new HashSet<string>();

                    string displayName;
                    while ((displayName = enumerator.GetNextAssembly()) != null)
                    {
                        var assemblyName = new AssemblyName(displayName);
                        if (assemblies.Contains(assemblyName.FullName))
                            continue;

                        assemblies.Add(assemblyName.FullName);
                    }

                    var gacAssemblies = assemblies.Select(a => new AssemblyFile { AssemblyNameString = a, IsGac = true }).ToList();

                    if (e != null)
                    {
                        foreach (var gacAssembly in e.Where(a => !a.PluginKey.HasValue))
                        {
                            var existing = gacAssemblies.FirstOrDefault(a => a.AssemblyName.FullName == gacAssembly.AssemblyNameString);
                            if (existing != null) gacAssemblies.Remove(existing);

                            gacAssemblies.Add(gacAssembly);

                            gacAssembly.Include = true;
                        }
                    }

                    Assemblies.SuspendEvents();
                    Assemblies.AddRange(gacAssemblies);
                    Assemblies.ResumeEvents();
                }
                catch(Exception ex)
                {
                    Logger.WarnFormat(5124, "Failed to load assemblies: {0}", ex.ToString());
                }
                finally
                {
                    IsPerformingOperation = false;
                }
            });
        }

        private Task LoadReferences(List<AssemblyFile> e)
        {
            return Task.Run(() =>
            {
                try
                {
                    List<PluginGroup> references = new List<PluginGroup>();

                    if (!_deviceKey.HasValue) { throw new Exception("Device key was not provided to find internal references."); }

                    if (e == null) { return; }

                    var plugins = _proxyHost.GetPlugins(_deviceKey.Value);

                    //Handle "Internal" group
                    DeviceReference group = new DeviceReference();

                    group.Plugin = new Plugin()
                    {
                        PluginClassName = "Internal",
                        PluginKey = Guid.Empty,
                        DisplayName = "Internal",
                        AssemblyVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString()
                    };

                    group.References = new ObservableCollection<AssemblyFile>();

                    AssemblyFile corAssemblyFile = AssemblyFile.CreateFrom(AssemblyResolver.LoadAssembly(new AssemblyName("Alrora.Device"), false).Location, false);
                    corAssemblyFile.PluginKey = Guid.Empty;
                    if (e.Any(a => string.Compare(a.Name, "Alrora.Device", StringComparison.OrdinalIgnoreCase) == 0))
                    {
                        corAssemblyFile.Include = true;
                    }

                    AssemblyFile systemAssemblyFile = AssemblyFile.CreateFrom(AssemblyResolver.LoadAssembly(new AssemblyName("Alrora.System.Device"), false).Location, false);
                    systemAssemblyFile.PluginKey = Guid.Empty;
                    if (e.Any(a => string.Compare(a.Name, "Alrora.System.Device", StringComparison.OrdinalIgnoreCase) == 0))
                    {
                        systemAssemblyFile.Include = true;
                    }

                    group.References.Add(corAssemblyFile);
                    group.References.Add(systemAssemblyFile);

                    if (group.References.Any(a => a.Include))
                    {
                        group.IsExpanded = true;
                    }

                    references.Add(new PluginGroup()
                    {
                        DeviceReferences = new ObservableCollection<DeviceReference>() { group },
                        PluginName = "Internal",
                        IsExpanded = group.IsExpanded
                    });

                    foreach (var plugin in plugins.Distinct(p => p.PluginKey).Where(p => p.IsUserPlugin))
                    {
                        var existing = references.FirstOrDefault(p => p.PluginName == plugin.DisplayName);

                        if (existing == null)
                        {
                            existing = references.AddWithReturn(new PluginGroup() { DeviceReferences = new ObservableCollection<DeviceReference>(), PluginName = plugin.DisplayName });
                        }

                        bool expand = e.Any(p => p.PluginKey == plugin.PluginKey);
                        if (expand)
                        {
                            existing.IsExpanded = true;
                        }

                        var dr = existing.DeviceReferences.AddWithReturn(new DeviceReference()
                        {
                            Plugin = plugin,
                            IsExpanded = expand,
                            References = LoadPluginAssemblies(plugin)
                        });

                        if (expand)
                        {
                            foreach(var item in dr.References)
                            {
                                var selected = e.Any(r => r.AssemblyName.FullName == item.AssemblyNameString);
                                if(selected == true)
                                {
                                    item.Include = true;
                                }
                            }
                        }
                    }

                    AvailableInternalReferences.AddRange(references);
                }
                catch (Exception exception)
                {
                    DisplayErrorDialog(exception);
                }
            });
        }
        #endregion

        #region LoadPluginAssemblies

        private ObservableCollection<AssemblyFile> LoadPluginAssemblies(Plugin pg)
        {

            IList<AssemblyFile> pluginAssemblies;
            if (!_deviceKey.HasValue)
            {
                return new ObservableCollection<AssemblyFile>();
            }
            else
            {
                pluginAssemblies = _proxyHost.GetPluginAssemblyFiles(_deviceKey.Value, pg.PluginKey, false);
            }

            pluginAssemblies.ForEach(a => a.PluginKey = pg.PluginKey);


            return new ObservableCollection<AssemblyFile>(pluginAssemblies);
        }
        #endregion

        #region Event Handlers

        private void ReferenceTreeViewItem_Expanded(object sender, RoutedEventArgs e)
        {
            var tvi = sender as TreeViewItem;
            var dr = tvi?.DataContext as DeviceReference;
            if (dr == null) { return; }

            if (dr.Plugin.AssemblyFiles.Any()) { return; }

            dr.Plugin.AssemblyFiles = LoadPluginAssemblies(dr.Plugin);
        }

        private void AssemblyFile_CheckedChanged(object sender, RoutedEventArgs e)
        {
            var s = sender as CheckBox;
            if (s == null) { return; }

            if (IsPerformingOperation) { return; }

            var selected = (AssemblyFile)s.DataContext;

            var assemblies = AvailableInternalReferences.SelectMany(a => a.DeviceReferences).SelectMany(i => i.References).Where(
                a => string.Compare(a.AssemblyNameString, selected.AssemblyNameString, StringComparison.InvariantCultureIgnoreCase) == 0);

            assemblies.ForEach(a => a.Include = selected.Include);
        }

        public SafeObservable<PluginGroup> AvailableInternalReferences
        {
            get { return _availableInternalReferences ?? (_availableInternalReferences = SafeObservable<PluginGroup>.CreateSafeObservable(Dispatcher)); }
        }

        public ICollectionView AvailableInternalReferencesView
        {
            get
            {
                if (_availableInternalReferencesView == null)
                {
                    _availableInternalReferencesView = new ListCollectionView(AvailableInternalReferences);

                    _availableInternalReferencesView.SortDescriptions.Add(new SortDescription("PluginName", ListSortDirection.Ascending));
                }

                return _availableInternalReferencesView;
            }
        }

        public string FilterText
        {
            get { return _filterText; }
            set
            {
                if (_filterText != value)
                {
                    _filterText = value.Trim();
                    RaisePropertyChanged("FilterText");

                    AssembliesView.Refresh();
                }
            }
        }

        private bool FilterItem(object item)
        {
            var assemblyFile = (AssemblyFile)item;
            return assemblyFile.AssemblyName.Name.IndexOf(FilterText, StringComparison.InvariantCultureIgnoreCase) >= 0;
        }

        public bool IsPerformingOperation
        {
            get { return _isPerformingOperation; }
            set
            {
                if (_isPerformingOperation != value)
                {
                    _isPerformingOperation = value;
                    RaisePropertyChanged("IsPerformingOperation");
                }
            }
        }

        #endregion

        #region General

        public List<AssemblyFile> ReferencedAssemblies
        {
            get { return _referencedAssemblies ?? (_referencedAssemblies = new List<AssemblyFile>()); }
        }

        public SafeObservable<AssemblyFile> Assemblies
        {
            get { return _assemblies ?? (_assemblies = SafeObservable<AssemblyFile>.CreateSafeObservable(Dispatcher)); }
        }

        public ICollectionView AssembliesView
        {
            get
            {
                if (_assembliesView == null)
                {
                    _assembliesView = CollectionViewSource.GetDefaultView(Assemblies);
                    using (_assembliesView.DeferRefresh())
                    {
                        _assembliesView.SortDescriptions.Add(new SortDescription("Include", ListSortDirection.Descending));
                        _assembliesView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                    }
                    
                    _assembliesView.Filter = FilterItem;
                }

                return _assembliesView;
            }
        }        

        public ICommand BrowseReferenceCommand
        {
            get { return _browseReferenceCommand ?? (_browseReferenceCommand = new RelayCommand(a => this.BrowseReference(), a => true)); }
        }

        public ICommand OkCommand
        {
            get { return _okCommand ?? (_okCommand = new RelayCommand(a => this.Ok(), a => true)); }
        }

        public ICommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand(a => this.Cancel(), a => true)); }
        }

        private void Cancel()
        {
            this.Close();
        }

        private void Ok()
        {
            try
            {
                var existing = Assemblies.Where(a => a.Include == true && a.IsGac == true && a.AssemblyName.Version != null);

                foreach (var e in existing)
                {
                    bool alreadyExists = Assemblies.Any(a => { return (a.AssemblyName.Name == e.AssemblyName.Name) && (a.AssemblyName.Version > e.AssemblyName.Version); });
                    if (alreadyExists)
                    {
                        var result = MessageDialog.ShowFormat("Version Warning", false, MessageDialogStyle.YesNo, "A higher version of '{0}' was found. Do you wish to continue adding a reference to {1}?", e.AssemblyName.Name, e.Version);
                        if (result != true) { return; }
                    }
                }

                var others = Assemblies.Where(a => a.IsGac == true && a.Include == true);

                foreach (var o in others)
                {
                    var get = Assemblies.Where(r => r.IsSelected == true && r.Name == o.Name && r != o);
                    if (get.Any())
                    {
                        MessageDialog.ShowFormat("Duplicates Detected", true, MessageDialogStyle.Ok, "Multiple instances of '{0}' are selected. Only one can be selected.", o.Name);
                        return;
                    }
                }

                ReferencedAssemblies.Clear();
                ReferencedAssemblies.AddRange(Assemblies.Where(a => a.Include).ToList());

                var chosenAssemblies = new List<AssemblyFile>();
                foreach (var plugin in AvailableInternalReferences)
                {
                    foreach (var drp in plugin.DeviceReferences)
                    {
                        var selected = drp.References.Where(a => a.Include == true);
                        foreach (var sel in selected)
                        {
                            if (!chosenAssemblies.Any(a => a.AssemblyNameString == sel.AssemblyNameString))
                            {
                                chosenAssemblies.Add(sel);
                            }
                        }
                    }
                }

                ReferencedAssemblies.AddRange(chosenAssemblies);

                DialogResult = true;
                Close();
            }
            catch (Exception exception)
            {
                DisplayErrorDialog(exception);
            }
        }

        private void BrowseReference()
        {
            try
            {
                var dialog = new Microsoft.Win32.OpenFileDialog
                {
                    DefaultExt = ".dll",
                    Filter = "Library (.dll)|*.dll",
                    Multiselect = true
                };

                var result = dialog.ShowDialog();
                if (result != true) { return; }

                foreach (var fileName in dialog.FileNames)
                {
                    var assemblyFile = AssemblyFile.CreateFrom(fileName, true);

                    assemblyFile.Include = true;

                    //remove existing
                    Assemblies.Remove(a => string.Compare(a.AssemblyName.Name, assemblyFile.AssemblyName.Name, StringComparison.Ordinal) == 0);

                    Assemblies.Add(assemblyFile);
                }
            }
            catch (Exception exception)
            {
                MessageDialog.ShowFormat("Add Reference(s) Failed", true, MessageDialogStyle.Ok, "Failed to load assembly information.\n\n{0}", exception.GetExceptionChain(false));
            }
        }

        private void MyDataGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            e.Handled = true;
            Sort(e.Column);
        }

        private void Sort(DataGridColumn col)
        {
            //Get current sort state
            ListSortDirection newDir = ListSortDirection.Ascending;
            if (col.SortDirection == ListSortDirection.Ascending)
            {
                newDir = ListSortDirection.Descending;
            }

            col.SortDirection = newDir;

            var dataView = (ListCollectionView)CollectionViewSource.GetDefaultView(Assemblies);
            MySort sortObj = new MySort(newDir, col);
            dataView.CustomSort = sortObj;
        }

        public class MySort
           : IComparer
        {
            readonly TwoArgDelegate _del;

            public MySort(ListSortDirection dir, DataGridColumn col)
            {
                int direction = dir == ListSortDirection.Ascending ? 1 : -1;

                switch (col.Header as string)
                {
                    case "Name":
                        _del = delegate(AssemblyFile arg1, AssemblyFile arg2)
                        {
                            if (arg1.Include && arg2.Include)
                            {
                                return string.Compare(arg1.AssemblyName.Name, arg2.AssemblyName.Name, StringComparison.Ordinal) * direction;
                            }

                            if (arg1.Include || arg2.Include)
                            {
                                return arg1.Include.CompareTo(arg2.Include) * -1;
                            }

                            int result = string.Compare(arg1.AssemblyName.Name, arg2.AssemblyName.Name, StringComparison.Ordinal) * direction;
                            if (result == 0)
                            {
                                result = arg2.Version.CompareTo(arg1.Version);
                            }

                            return result;
                        };
                        break;
                    case "Version":
                        _del = delegate(AssemblyFile arg1, AssemblyFile arg2)
                        {
                            if (arg1.Include && arg2.Include)
                            {
                                return arg1.AssemblyName.Version.CompareTo(arg2.AssemblyName.Version) * direction;
                            }

                            if (arg1.Include || arg2.Include)
                            {
                                return arg1.Include.CompareTo(arg2.Include) * -1;
                            }

                            return arg1.AssemblyName.Version.CompareTo(arg2.AssemblyName.Version) * direction;
                        };
                        break;
                    default:
                        _del = delegate(AssemblyFile arg1, AssemblyFile arg2)
                        {
                            return 0;
                        };
                        break;
                }
            }

            int IComparer.Compare(object X, object Y)
            {
                return _del((AssemblyFile)X, (AssemblyFile)Y);
            }

            public delegate int TwoArgDelegate(AssemblyFile arg1, AssemblyFile arg2);

        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Alrora.Device;component/add%20reference/addreference.xaml", System.UriKind.Relative);
            Application.LoadComponent(this, resourceLocater);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 2:
                    ((Alrora.Core.DataGridExt)(target)).Sorting += new System.Windows.Controls.DataGridSortingEventHandler(this.MyDataGrid_Sorting);
                    return;
            }
            this._contentLoaded = true;
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    System.Windows.EventSetter TreeViewItemExpanded = new System.Windows.EventSetter();
                    TreeViewItemExpanded.Event = System.Windows.Controls.TreeViewItem.ExpandedEvent;
                    TreeViewItemExpanded.Handler = new System.Windows.RoutedEventHandler(this.ReferenceTreeViewItem_Expanded);
                    ((System.Windows.Style)(target)).Setters.Add(TreeViewItemExpanded);
                    break;
                case 3:
                    ((System.Windows.Controls.CheckBox)(target)).Checked += new System.Windows.RoutedEventHandler(this.AssemblyFile_CheckedChanged);
                    ((System.Windows.Controls.CheckBox)(target)).Unchecked += new System.Windows.RoutedEventHandler(this.AssemblyFile_CheckedChanged);
                    break;
            }
        }
        #endregion
    }
}
