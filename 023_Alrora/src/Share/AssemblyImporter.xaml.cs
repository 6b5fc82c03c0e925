/*
 * Shows a WPF dialog that compares assembly files chosen for import with the copies the server
 * already holds, so the user can confirm the import. The data constructor fetches the server
 * channels through the proxy and calls InspectFileList. InspectFileList calls
 * InspectAssembliesForImport, which pairs each importing file with an existing file, if one is
 * found, in an AssemblyImportWrapper. For each wrapper it adds a group header and a detail control
 * to the panel, and adds the wrapper to ImportAssemblies. Every change to that collection
 * recomputes IsOnlyBuildDateChanged, and ContinueImport is enabled only while the collection is
 * non-empty. AssemblyImportWrapper carries the pair, the flags set during inspection and
 * comparison properties for binding.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alrora.Core;
using Alrora.Share.Entity;
using Alrora.Share.Logger;
using LocalizationResources = Alrora.Share.Properties.Resources;

namespace Alrora.Share
{
    public partial class AssemblyImporter : WindowBase
    {
        /// <summary>
        /// Set only by the data constructor; the parameterless constructor leaves it null, so
        /// inspection can only run through the data constructor.
        /// </summary>
        private readonly IProxyHost mProxy;
        private readonly IDeviceUIParams mDeviceUiParams;
        private readonly bool mOnlyImportForDevice;
        /// <summary>
        /// Created lazily by the ImportAssemblies getter and read directly in
        /// OnImportAssembliesChanged, which can only fire after the getter has created it.
        /// </summary>
        private SafeTracker<AssemblyImportWrapper> mImportAssemblies;
        private RelayCommand mContinueImport;
        private bool mIsOnlyBuildDateChanged;

        public AssemblyImporter()
        {
            InitializeComponent();
            // Bindings in the window's markup resolve against this instance's own properties.
            DataContext = this;

            // Any exception while centring or assigning the owner, for example when
            // Application.Current is null, is swallowed and the window opens unowned.
            try
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
                Owner = Application.Current.MainWindow;
            }
            catch { }
        }

        /// <summary>
        /// Runs the parameterless constructor first, so DataContext and Owner are set before
        /// inspection fills the panel. The channel list is fetched once here and reused for every
        /// used-by lookup.
        /// </summary>
        public AssemblyImporter(IDeviceUIParams deviceUiParams,
                                List<AssemblyFile> assembliesToImport,
                                SafeObservable<DeviceDefinition> deviceDefinitions,
                                bool restrictToDevice,
                                bool overwriteExisting) : this()
        {
            mDeviceUiParams = deviceUiParams;
            mProxy = ServiceProvider.GetInstance<IProxyHost>();
            mOnlyImportForDevice = restrictToDevice;

            InspectFileList(assembliesToImport, deviceDefinitions, overwriteExisting, mProxy.GetServerChannels(deviceUiParams));
        }

        /// <summary>
        /// Builds one wrapper per importing file, in input order. First a pre-scan refills each
        /// file's DeviceDefinitions, and a scan failure is ignored. Existing files come from the
        /// device's assembly list when restrictToDevice is set. Otherwise they come from the plugin
        /// assembly files of every known definition whose assembly simple name matches an importing
        /// file. When no match is found there, a second lookup by full assembly name string is
        /// tried.
        /// </summary>
        public List<AssemblyImportWrapper> InspectAssembliesForImport(IDeviceUIParams deviceUiParams,
                                                               List<AssemblyFile> assemblies,
                                                               SafeObservable<DeviceDefinition> deviceDefinitions,
                                                               bool restrictToDevice,
                                                               IProxyHost proxy,
                                                               List<Channel> channels)
        {
            try
            {
                var scanResult = PluginScanner.GetPlugins(assemblies.Select(a => a.Path).ToList(), debug: false, preScan: true);

                // Clearing before refilling stops repeated inspections of the same AssemblyFile
                // objects from piling up duplicate definitions.
                assemblies.ForEach(a => a.DeviceDefinitions.Clear());

                foreach (var newDefinition in scanResult.Definitions)
                {
                    // Compares the importing file name with only the file-name part of the
                    // definition's path; with two importing files of the same name, only the first
                    // receives definitions.
                    var definitionForAssembly = assemblies.FirstOrDefault(a => a.FileName == System.IO.Path.GetFileName(newDefinition.FileName));

                    if (definitionForAssembly != null)
                    {
                        definitionForAssembly.DeviceDefinitions.Add(newDefinition);
                    }
                }
            }
            catch { }

            var rv = new List<AssemblyImportWrapper>();

            List<AssemblyFile> existing;

            if (restrictToDevice)
            {
                existing = proxy.GetDeviceAssemblyFiles(deviceUiParams.DeviceKey, false).ToList();
            }
            else
            {
                existing = new List<AssemblyFile>();

                foreach (var plugin in assemblies)
                {
                    foreach (var definition in deviceDefinitions
                        .Where(def => def.AssemblyName.Name == plugin.AssemblyName.Name))
                    {
                        // Several definitions may share one assembly, so the same file can be
                        // added more than once; the lookup below just takes the first hit.
                        existing.AddRange(proxy.GetPluginAssemblyFiles(deviceUiParams.DeviceKey, definition.PluginKey, false));
                    }
                }
            }

            // Fallback set, keyed by full assembly name string, used only when the simple-name
            // lookup below finds nothing.
            IList<AssemblyFile> existing2 = proxy.GetAssemblyFiles(deviceUiParams.DeviceKey, assemblies.Select(a => a.AssemblyNameString).ToList(), false);
            foreach (var importing in assemblies)
            {
                // Matches by simple name only, so an existing file with a different version still
                // counts as the existing copy.
                var existingAssembly = existing.FirstOrDefault(a => a.AssemblyName.Name == importing.AssemblyName.Name);

                if (existingAssembly != null)
                {
                    var versionDiffers = importing.AssemblyName.Version < existingAssembly.AssemblyName.Version || importing.BuildDateTime < existingAssembly.BuildDateTime;
                    var usedBy = GetUsedByString(channels, deviceUiParams, existingAssembly, proxy);

                    // Reboot here needs the existing file to be a device assembly whose contents
                    // differ from the importing one.
                    rv.Add(new AssemblyImportWrapper(existingAssembly, importing)
                    {
                        UsedBy = usedBy,
                        Reboot = existingAssembly.IsDevice && !existingAssembly.Matches(importing),
                        Warn = versionDiffers
                    });
                }
                else
                {
                    // plugin may exist if it's referenced by AssemblyName
                    var existing2Assembly = existing2.FirstOrDefault(a => a.AssemblyNameString == importing.AssemblyNameString);
                    var versionDiffers = false;
                    if (existing2Assembly != null)
                    {
                        versionDiffers = importing.AssemblyName.Version < existing2Assembly.AssemblyName.Version || importing.BuildDateTime < existing2Assembly.BuildDateTime;
                    }
                    // With no fallback match this yields the not-present text, and the wrapper's
                    // null ExistingAssembly makes its comparison properties report differences.
                    var usedBy = GetUsedByString(channels, deviceUiParams, existing2Assembly, proxy);

                    // In this branch Reboot is set whenever a fallback match exists and differs,
                    // without checking IsDevice.
                    rv.Add(new AssemblyImportWrapper(existing2Assembly, importing)
                    {
                        UsedBy = usedBy,
                        Reboot = existing2Assembly != null && !importing.Matches(existing2Assembly),
                        Warn = versionDiffers
                    });
                }
            }

            return rv;
        }

        private static readonly ILogger sLogger = LogManager.GetLogger("AssemblyImporter");

        /// <summary>
        /// The wait cursor is reset in finally, so it is cleared even when inspection throws; the
        /// exception itself still propagates to the constructor.
        /// </summary>
        private void InspectFileList(List<AssemblyFile> assemblies, SafeObservable<DeviceDefinition> deviceDefinitions, bool overwriteExisting, List<Channel> channels)
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                var wrappedAssemblies = InspectAssembliesForImport(mDeviceUiParams, assemblies, deviceDefinitions, mOnlyImportForDevice, mProxy, channels);

                // Headers group only adjacent wrappers, because the list is not sorted. Class
                // names A, A, B, A give the headers A, B, A. An empty name adds no header and
                // resets lastSystem, so the next named wrapper always gets one.
                string lastSystem = "";

                bool first = true;

                foreach (var wrapper in wrappedAssemblies)
                {
                    if (string.IsNullOrEmpty(lastSystem) || wrapper.ImportingAssembly.DeviceDefinitionPluginClassName != lastSystem)
                    {
                        lastSystem = wrapper.ImportingAssembly.DeviceDefinitionPluginClassName;
                        if (!string.IsNullOrEmpty(lastSystem))
                        {
                            var systemTitle = new TextBlock();
                            systemTitle.Text = lastSystem;
                            systemTitle.Margin = new Thickness(4);
                            systemTitle.FontWeight = System.Windows.FontWeights.Bold;
                            // Only the first header has no top margin; later headers get a 6-unit
                            // gap to separate the groups.
                            Border border = new Border()
                            {
                                BorderThickness = new Thickness(0,1,0,1),
                                BorderBrush = System.Windows.Media.Brushes.Gray,
                                Background = System.Windows.Media.Brushes.LightGray,
                                Margin = first ? new Thickness(0) : new Thickness(0, 6, 0, 0),
                                Child = systemTitle
                            };
                            ImportControlContainer.Children.Add(border);
                            first = false;
                        }

                    }

                    // Each detail control binds to its wrapper, and the control stays in the panel
                    // even if the collection is cleared below.
                    ImportControlContainer.Children.Add(new AssemblyImportDetail() { DataContext = wrapper });
                    ImportAssemblies.Add(wrapper);
                }

                // When overwriting is off and every pair matches, clearing leaves nothing to
                // import. CanContinueImport then returns false, and the CollectionChanged event
                // resets IsOnlyBuildDateChanged.
                if (!overwriteExisting)
                {
                    // If everything's identical, just clear the list
                    if (!ImportAssemblies.Any(a => a.AssembliesDiffer))
                    {
                        ImportAssemblies.Clear();
                    }
                }

            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        public DeviceDefinition EnableExistingDefinition { get; set; }

        /// <summary>
        /// Asks the proxy which device keys reference the existing assembly's name, keeps each
        /// channel that has at least one of those devices, and joins the channel names. A lookup
        /// failure is logged with the existing assembly name and the exception chain, and the
        /// unknown-description text is returned instead.
        /// </summary>
        private static string GetUsedByString(IEnumerable<Channel> channels, IDeviceUIParams deviceUiParams, AssemblyFile existingAssembly, IProxyHost proxy)
        {
            if (existingAssembly == null)
            {
                return LocalizationResources.NotPresent;
            }
            List<Channel> UsedByChannels = new List<Channel>();

            try
            {
                var usedByPluginIds = proxy.GetDevicesReferencedByAssemblyName(deviceUiParams.DeviceKey, existingAssembly.AssemblyNameString);
                foreach (var channel in channels)
                {
                    if (channel.Devices.Any(d => usedByPluginIds.Any(pluginId => pluginId == d.DeviceKey)))
                    {
                        UsedByChannels.Add(channel);
                    }
                }
            }
            catch (Exception ex)
            {
                sLogger.ErrorFormat(
                    5340,
                    "GetUsedByString: Plugin {0}, Channel {1}",
                    existingAssembly.AssemblyNameString,
                    ex.GetExceptionChain(false));
                return LocalizationResources.DeviceComponentDescriptionUnknown;
            }
            return UsedByChannels.Select(a => a.Name).Stringify();
        }

        public SafeTracker<AssemblyImportWrapper> ImportAssemblies
        {
            get
            {
                if (mImportAssemblies == null)
                {
                    // The collection is bound to this window's Dispatcher, and the handler is
                    // attached only once because creation happens only once.
                    mImportAssemblies = new SafeTracker<AssemblyImportWrapper>(Dispatcher);
                    mImportAssemblies.CollectionChanged += OnImportAssembliesChanged;
                }

                return mImportAssemblies;
            }
        }

        public ICommand ContinueImport
        {
            get
            {
                if (mContinueImport == null)
                {
                    // CanContinueImport is passed in so the button's enabled state follows the
                    // collection count.
                    mContinueImport = new RelayCommand(OnContinueImportExecute, CanContinueImport);
                }

                return mContinueImport;
            }
        }

        private void CancelImport(object sender, RoutedEventArgs e)
        {
            Close();
        }

        public bool IsOnlyBuildDateChanged
        {
            get { return mIsOnlyBuildDateChanged; }
            // PropertyChanged is raised only on a real change, so recomputing on every collection
            // change causes no redundant notifications.
            set
            {
                if (mIsOnlyBuildDateChanged != value)
                {
                    mIsOnlyBuildDateChanged = value;
                    RaisePropertyChanged("IsOnlyBuildDateChanged");
                }
            }
        }

        private void OnImportAssembliesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // True when some pair has the same full assembly name but a different build date, i.e.
            // the same name and version rebuilt. A missing date on one side also counts as
            // different.
            IsOnlyBuildDateChanged = mImportAssemblies.Any(a => a.ExistingAssembly != null
                                                               && a.ExistingAssembly.AssemblyNameString == a.ImportingAssembly.AssemblyNameString
                                                               && a.IsBuildDateDifferent);
        }

        private void OnContinueImportExecute(Object parameter)
        {
            // Setting DialogResult to true lets the caller that showed the dialog tell a confirmed
            // import from CancelImport, which only closes it.
            DialogResult = true;
            Close();
        }

        private bool CanContinueImport(Object parameter)
        {
            return ImportAssemblies.Count > 0;
        }
    }

    /// <summary>
    /// Holds one existing/importing pair for a detail control. The flags are plain properties that
    /// raise no change notifications, so the values set during inspection are what bindings read.
    /// </summary>
    public class AssemblyImportWrapper : NotifyBase
    {
        private AssemblyFile _ExistingAssembly;
        private AssemblyFile _ImportingAssembly;
        private bool _OverwritesExisting;
        private bool _Reboot;
        private string _UsedBy;
        private bool _Warn;
        private bool _AlreadyExists;

        public AssemblyImportWrapper(AssemblyFile existing, AssemblyFile importing)
        {
            ExistingAssembly = existing;
            ImportingAssembly = importing;
        }

        public AssemblyFile ExistingAssembly
        {
            get { return _ExistingAssembly; }
            private set { _ExistingAssembly = value; }
        }

        public AssemblyFile ImportingAssembly
        {
            get { return _ImportingAssembly; }
            private set { _ImportingAssembly = value; }
        }

        public bool OverwritesExisting
        {
            get { return _OverwritesExisting; }
            set { _OverwritesExisting = value; }
        }

        public bool Reboot
        {
            get { return _Reboot; }
            set { _Reboot = value; }
        }

        public string UsedBy
        {
            get { return _UsedBy; }
            set { _UsedBy = value; }
        }

        public bool Warn
        {
            get { return _Warn; }
            set { _Warn = value; }
        }

        public bool AlreadyExists
        {
            get { return _AlreadyExists; }
            set { _AlreadyExists = value; }
        }

        #region Comparison Properties

        public bool IsDifferent
        {
            get { return !ImportingAssembly.Matches(ExistingAssembly); }
        }

        /// <summary>
        /// A missing file on either side counts as a difference, so a brand-new assembly always
        /// keeps the list non-empty when overwriting is off.
        /// </summary>
        public bool AssembliesDiffer
        {
            get
            {
                if (ExistingAssembly != null && ImportingAssembly != null)
                {
                    return !ExistingAssembly.Matches(ImportingAssembly);
                }

                return true;
            }
        }

        public bool IsAssemblyVersionDifferent
        {
            get
            {
                // With no existing file this reports a difference instead of dereferencing null;
                // the same holds for the file-version check below.
                return ExistingAssembly == null || ExistingAssembly.AssemblyVersion != ImportingAssembly.AssemblyVersion;
            }
        }
        public bool IsFileVersionDifferent
        {
            get
            {
                return ExistingAssembly == null || ExistingAssembly.FileVersion != ImportingAssembly.FileVersion;
            }
        }
        /// <summary>
        /// If both dates are missing, this returns false. If only one is present, or there is no
        /// existing file at all, it returns true. If both are present, they are compared directly.
        /// For example, dates of 10:00 and 10:05 give true.
        /// </summary>
        public bool IsBuildDateDifferent
        {
            get
            {
                if (ExistingAssembly != null)
                {
                    var existingDate = ExistingAssembly.BuildDateTime;
                    var importingDate = ImportingAssembly.BuildDateTime;
                    if (existingDate.HasValue == importingDate.HasValue)
                    {
                        if (existingDate.HasValue)
                        {
                            return existingDate.Value != importingDate.Value;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    return true;
                }
                return true;
            }
        }

        public string ExistingAssemblyVersion
        {
            get
            {
                if (ExistingAssembly != null)
                {
                    return ExistingAssembly.AssemblyName.Version.ToString();
                }

                return LocalizationResources.NotPresent;
            }
        }

        public string ExistingFileVersion
        {
            get
            {
                if (ExistingAssembly != null)
                {
                    return ExistingAssembly.FileVersion;
                }

                return LocalizationResources.NotPresent;
            }
        }

        public string ExistingAssemblyBuildDate
        {
            get
            {
                if (ExistingAssembly != null && ExistingAssembly.BuildDateTime.HasValue)
                {
                    // Formatted with the installed UI culture, so the text follows the machine's
                    // language rather than the current thread culture.
                    return ExistingAssembly.BuildDateTime.Value.ToString(System.Globalization.CultureInfo.InstalledUICulture);
                }

                return LocalizationResources.NotPresent;
            }
        }
        #endregion
    }
}
