/*
 * Handles server-side actions that the client view model starts. It builds a diagnostics text and
 * copies channels between tabs through an exported file. It packages a plugin or a set of channels
 * for NuGet, reusing the last publish settings that were saved on the server under the "Nuget"
 * namespace. It also purges channels and tracks whether the administrator email settings are
 * complete. Finally, it reconciles the local Plugins and ApplicationServers collections with what
 * the server reports. Everything goes through the shared Proxy, and both export methods read and
 * write the same NuGet settings in ClientSettings.
 */
using Alrora.Client.DialogWindows;
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Entity;
using Alrora.SystemDevice;
using Alrora.SystemDevice.SystemSettings;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Reflection;

namespace Alrora.Client
{
    /// <summary>
    /// This class handles all the interaction between the server and the view.
    /// </summary>
    public partial class ServerVm : ViewModelBase
    {
        #region Properties

        /// <summary>
        /// Created the first time it is read and cached in m_EncryptionProvider, so every later
        /// read returns that same SymmetricEncryptionProvider instance.
        /// </summary>
        public IEncryption EncryptionProvider
        {
            get
            {
                return m_EncryptionProvider ?? (m_EncryptionProvider = new SymmetricEncryptionProvider());
            }
        }

        /// <summary>
        /// Gets the server diagnostic info and returns a string or displays a dialog
        /// with the information
        /// </summary>
        public async Task<string> GetServerDiagnosticsInfoAsync(bool showDialog)
        {
            try
            {
                // Version and build date come from the executing client assembly, while the server
                // half of the text comes from the proxy call below.
                var clientAssembly = Assembly.GetExecutingAssembly();
                var serverInfo = await Proxy.GetDiagnosticInformationAsync();
                string stateInfo = $"Client Version: {clientAssembly.GetName().Version}\n" +
                                   $"Build Date: {ExtractAssemblyBuildDate.GetBuildDateTime(clientAssembly)}\n\n" +
                                   $"{serverInfo}\n";

                // The dialog is optional, and the same text is returned either way, so callers can
                // log it or show it themselves.
                if (showDialog)
                {
                    MessageDialog.Show(stateInfo, "Server Info", false, MessageDialogStyle.Ok);
                }

                return stateInfo;
            }
            catch (Exception ex)
            {
                // A failing proxy call or formatting step returns the exception chain text as the
                // result instead of throwing, and no dialog is shown in that case.
                return ex.GetExceptionChain();
            }
        }
        #endregion

        /// <summary>
        /// Clone the channel to the specified destination tab.
        /// </summary>
        /// <param name="channelVm">Channel to clone.</param>
        /// <param name="targetTab">Destination tab.</param>
        /// <returns></returns>
        public async Task CloneChannel(ChannelVm channelVm, TabVm targetTab)
        {
			// export the channel
			var filePath = channelVm.ExportToFile(true).Result;

            // import it to the target tab
            await targetTab.PasteChannelsFromFile(filePath);
        }

        /// <summary>
        /// Clone the channel to the specified destination tab.
        /// </summary>
        /// <param name="channelVm">Channel to clone.</param>
        /// <param name="targetTab">Destination tab.</param>
        /// <returns></returns>
        public async Task CloneAndSaveChannelAsync(ChannelVm channelVm, TabVm targetTab)
        {
            // export the channel
            var filePath = await channelVm.ExportToFile(true);

            // import it to the target tab
            await targetTab.PasteChannelsFromFile(filePath);

            // delete file
            try
            {
                // The export file has served its purpose once the paste has finished. A failed
                // delete is ignored, so a locked or missing temp file does not turn a completed
                // clone into an error.
                File.Delete(filePath);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Display the device manager dialog
        /// </summary>
        public ICommand ShowDeviceManagerCommand => m_ShowDeviceManagerCommand ??
            (m_ShowDeviceManagerCommand = new RelayCommand(ShowDeviceManagerDialog,
            p => ConnectionManager.ConnectionState == ConnectionState.Connected));

        /// <summary>
        /// Displays the device manager dialog in the client
        /// </summary>
        void ShowDeviceManagerDialog(object p)
        {
            // create the dialog
            var devMgrDialog = new DeviceManagerDialog(this, (p as string))
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = Application.Current.MainWindow,
            };

            // show the dialog
            devMgrDialog.ShowDialog();
        }

        /// <summary>
        /// Display the package manager dialog
        /// </summary>
        public ICommand ShowPackageManagerCommand => m_ShowPackageManagerCommand ??
            (m_ShowPackageManagerCommand = new RelayCommand((p) => {ShowPackageManager(); },
            p => ConnectionManager.ConnectionState == ConnectionState.Connected));

        /// <summary>
        /// Displays the package manager dialog in the client
        /// </summary>
        public void ShowPackageManager()
        {
            // create the dialog
            var pkgMgrDialog = new PackageManagerDialog(this)
            {
                Owner = Application.Current.MainWindow,
            };

            // show the dialog
            pkgMgrDialog.ShowDialog();
        }

        /// <summary>
        /// Exports the plugin to a nuget package installs assembly
        /// and it's dependencies automatically.
        /// </summary>
        /// <param name="plugin">Plugin to export</param>
        /// <returns></returns>
        public async Task ExportDeviceToNugetAsync(Plugin plugin)
        {
            // Declared outside the try so the finally block can remove the temp manifest. It stays
            // null if the method fails or returns before the manifest is written, and then the
            // finally skips the delete.
            string manifestLocation = null;
            try
            {
                // Anything other than an explicit Yes (No, or closing the dialog) leaves before
                // any server call or file work.
                var show = MessageDialog.ShowFormat("Export Plugin", false, MessageDialogStyle.YesNo,
                    "Create package containing the following plugin:\n\n{0}\n", plugin.DisplayName);

                if (show != true)
                {
                    return;
                }

                // Settings from a previous publish of this plugin are stored on the server, keyed
                // by PluginKey in the "Nuget" namespace. A null result means no earlier package,
                // so the dialog is filled from assembly attributes instead.
                var nugetInfo = await Proxy.GetConfigurationAsync(plugin.PluginKey, "Nuget");
                BindableNugetPackage existingPackage = null;
                if (nugetInfo != null)
                {
                    existingPackage = nugetInfo.ConfigurationBytes.Deserialize<BindableNugetPackage>();
                }

                // Release notes text for a first-time package, naming the machine, the user, the
                // current time and the plugin display name.
                var devicesString = $"The following plugin(s) were exported from {Environment.MachineName} by {Environment.UserName} on {DateTime.Now}: {plugin.DisplayName}";
                var assembly = Assembly.LoadFile(AssemblyResolver.GetCachedFilePath(plugin.AssemblyName));
                var id = plugin.AssemblyName.Name;
                var version = plugin.AssemblyVersion;
                var summary = string.Empty;
                // Summary stays empty unless the assembly carries an AssemblyDescriptionAttribute,
                // in which case the first one found is used.
                var customAttributes = assembly.GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
                if (customAttributes.Length > 0)
                {
                    summary = ((AssemblyDescriptionAttribute)customAttributes[0]).Description;
                }

                var copyright = "©" + DateTime.Now.Year;
                var copyRightCustomAttributes = assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
                if (copyRightCustomAttributes.Length > 0)
                {
                    copyright = ((AssemblyCopyrightAttribute)copyRightCustomAttributes[0]).Copyright;
                }

                var owners = string.Empty;
                // Owners default to empty and take the assembly's company attribute when present.
                var ownerCustomAttributes = assembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
                if (ownerCustomAttributes.Length > 0)
                {
                    owners = ((AssemblyCompanyAttribute)ownerCustomAttributes[0]).Company;
                }

                // Tag values
                var tags = $"[Device], [Names: {plugin.DisplayName}], [Min:14.0.0.0], [Max:99.99.99.999], [License:]";

                // Destination folder and FTP user come from the last export of any plugin or
                // channel. With nothing saved yet, both start empty so the package dialog opens
                // blank.
                var nugetParams = ClientSettings.GetNugetSettings();
                if (nugetParams == null)
                {
                    nugetParams = new NugetSettings();
                    nugetParams.NugetDestinationFolder = string.Empty;
                    nugetParams.NugetFtpUser = string.Empty;
                }

                // The server lists every assembly file the plugin needs. Each one is resolved
                // locally through AssemblyResolver, and its Location is what goes into the
                // package, so the package holds the client's local copies.
                var deviceAssemblies = await Proxy.GetPluginAssemblyFilesAsync(plugin.PluginKey, false);
                var filesToPackage = deviceAssemblies.Select(a =>
                {
                    var assemblyInfo = AssemblyResolver.Instance.Resolve(a.AssemblyName);
                    return assemblyInfo.Location;
                }).ToList();

                // The manifest names all plugin classes in Plugins that share this plugin's
                // assembly name string, so one package covers every plugin class in that assembly.
                // It also lists all dependency assembly names and the plugin's own assembly name.
                var manifest = new PluginManifest
                {
                    PluginClassName = Plugins
                        .Where(p => p.AssemblyNameString == plugin.AssemblyNameString)
                        .Select(p => p.PluginClassName)
                        .ToList(),
                    AssemblyNameStrings = deviceAssemblies.Select(a => a.AssemblyNameString).ToList(),
                    PluginAssemblyNameString = plugin.AssemblyNameString
                };

                // write the manifest to a temp file
                manifestLocation = Path.Combine(Path.GetTempPath(), "manifest.json");
                // The manifest is written under the fixed name manifest.json in the temp folder
                // and appended to the file list, so it ships inside the package beside the
                // assemblies.
                File.WriteAllText(manifestLocation, Serialization.Serialize(manifest, true));

                // add the files to package
                filesToPackage.Add(manifestLocation);

                BindableNugetPackage devicePackage;
                if (existingPackage == null)
                {
                    devicePackage = PackageCreator.ShowCreatePackageDialog(
                                                    Environment.UserName,
                                                    copyright,
                                                    summary,
                                                    filesToPackage,
                                                    id,
                                                    owners,
                                                    "",
                                                    devicesString,
                                                    summary,
                                                    tags,
                                                    id,
                                                    version,
                                                    nugetParams.NugetDestinationFolder,
                                                    nugetParams.NugetFtpUser);
                }
                else
                {
                    // use the settings used during the last publish
                    devicePackage = PackageCreator.ShowCreatePackageDialog(
                                                    Environment.UserName,
                                                    existingPackage.Copyright,
                                                    existingPackage.Description,
                                                    filesToPackage,
                                                    existingPackage.Id,
                                                    existingPackage.Owners,
                                                    "",
                                                    existingPackage.ReleaseNotes,
                                                    existingPackage.Summary,
                                                    existingPackage.Tags,
                                                    existingPackage.Id,
                                                    version,
                                                    nugetParams.NugetDestinationFolder,
                                                    nugetParams.NugetFtpUser);
                }

                // A null result is how the package dialog reports a cancel. Nothing is saved on
                // the server or in client settings, and the finally block still removes the
                // manifest.
                if (devicePackage == null)
                {
                    // operation cancelled by user
                    return;
                }

                // The chosen package details are serialized and stored as UTF-8 bytes under the
                // same key and namespace that were read above, so the next export of this plugin
                // starts from them.
                var config = new Configuration { ConfigurationBytes = System.Text.Encoding.UTF8.GetBytes(devicePackage.Serialize()), ConfigurationKey = plugin.PluginKey, Namespace = "Nuget" };
                await Proxy.SaveConfigurationAsync(config);

                // Destination folder and user name are remembered locally, and the channel export
                // reads the same settings, so both kinds of export share the last used values.
                ClientSettings.SetNugetSettings(new NugetSettings
                {
                    NugetDestinationFolder = devicePackage.PackageDestination,
                    NugetFtpUser = devicePackage.Username
                });
            }
            catch (Exception ex)
            {
                // Any failure, including a deserialize, assembly load or proxy error, is shown to
                // the user with the full exception chain and not rethrown.
                MessageDialog.ShowFormat("Operation Failed", true, MessageDialogStyle.Ok, "Operation Failed: {0}", ex.GetExceptionChain());
            }
            finally
            {
                // Runs after success, cancel and failure alike, and an error while deleting the
                // manifest is ignored.
                if (!string.IsNullOrEmpty(manifestLocation))
                {
                    try
                    {
                        File.Delete(manifestLocation);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Exports the specified chananel(s) to a Nuget package and automatically
        /// includes any required dependencies.
        /// </summary>
        /// <param name="channels"></param>
        /// <returns></returns>
        public async Task ExportChannelsToNugetAsync(List<ChannelVm> channels)
        {
            // Every step below sits inside this try, so any exception ends in the failure dialog
            // and not in the caller.
            try
            {
                string destinationFile;
                // Set only when this method created destinationFile itself, so that the cleanup at
                // the end deletes temp files and never a file the user chose.
                bool isTempFile = false;

                // Check if any of the channels use user device(s)
                if (channels.Any(c => c.Devices.Any(d => d.DeviceEntity.Plugin.IsUserPlugin)))
                {
                    // User device(s) are being exported as config files only, any user
                    // device script files must be packaged as a nuget.

                    // ask where to place the file being exported first
                    var saveDialog = new ExportChannelsDialog(channels)
                    {
                        Owner = Application.Current.MainWindow
                    };

                    // Channels that use user plugins take this branch. The dialog supplies
                    // DestinationFile, and this method writes no zip here.
                    bool? show = saveDialog.ShowDialog();

                    // Cancelling the destination dialog ends the export before anything is read
                    // from or saved to the server.
                    if (show != true)
                    {
                        return;
                    }

                    destinationFile = saveDialog.DestinationFile;
                }
                else
                {
                    // Write exported channels to temporary file

                    // create temp file
                    isTempFile = true;
                    // Temp name is a random file name, then "_v14-", then today's date as
                    // yyyy-MM-dd, with the .eldetor extension. For example, a random part
                    // "k3x.q1z" yields "k3x.q1z_v14-<yyyy-MM-dd>.eldetor" in the temp folder.
                    destinationFile = Path.Combine(Path.GetTempPath(),
                        string.Format("{0}_v14-{1}.eldetor", Path.GetRandomFileName(), DateTime.Now.Date.ToString("yyyy-MM-dd")));

                    // create a zip with our export
                    using (var zf = new Ionic.Zip.ZipFile())
                    {
                        // Passed as the export index and post-incremented, so with three channels
                        // the calls receive 0, 1 and 2 and each entry is distinct within the one
                        // zip.
                        var counter = 0;
                        foreach (var channelToExport in channels)
                        {
                            // set a lot of info which wasn't already set
                            channelToExport.ChannelEntity.TabName = channelToExport.Tab.TabEntity.Name;
                            // Tab and group names are copied onto the channel entity before export
                            // so the exported data carries where the channel came from.
                            channelToExport.ChannelEntity.GroupName = channelToExport.Tab.Group.GroupEntity.Name;

                            // All channels are written into the same in-memory zip, which is saved
                            // to destinationFile only after the loop completes.
                            await ImportExport.ExportChannelToFile(this.ServerEntity.Name, channelToExport.ChannelEntity, zf, Proxy, counter++, false, false);
                        }

                        // save the zip with the temporary file name
                        zf.Save(destinationFile);
                    }
                }

                // From here both branches continue with one file path to package, either the temp
                // zip or the user-chosen file.
                var filePath = destinationFile;
                // The first channel anchors the stored package settings, so a multi-channel export
                // reads and saves them under that channel's key only. An empty list throws here
                // and ends in the failure dialog.
                var channel = channels.First();
                // Same "Nuget" configuration namespace as the plugin export, keyed by the channel
                // key.
                var nugetInfo = Proxy.GetConfiguration(channel.ChannelKey, "Nuget");
                BindableNugetPackage existingPackage = null;
                if (nugetInfo != null)
                {
                    existingPackage = nugetInfo.ConfigurationBytes.Deserialize<BindableNugetPackage>();
                }

                // Prompt the user for packaging details
                var nugetParams = ClientSettings.GetNugetSettings();
                // Without saved settings, the destination folder defaults to the folder of the
                // exported file, that is the temp folder or the user-chosen location.
                if (nugetParams == null)
                {
                    nugetParams = new NugetSettings();
                    nugetParams.NugetDestinationFolder = Path.GetDirectoryName(filePath);
                    nugetParams.NugetFtpUser = string.Empty;
                }

                BindableNugetPackage channelPackage;
                // For a first package, the title is the channel name and the version is today's
                // date as yy.MM.dd with ".1" appended. When an earlier package exists, every
                // stored field is reused, version included.
                if (existingPackage == null)
                {
                    // First-time release notes list every exported channel name, separated by
                    // comma and space.
                    var devicesString = $"The following channel(s) were exported from {Environment.MachineName} by {Environment.UserName} on {DateTime.Now}: {channels.Select(c => c.ChannelName).Stringify(", ")}";
                    var id = channel.ChannelEntity.Name.Trim().Replace(" ", ".");

                    // allow the user to set all the details
                    channelPackage = PackageCreator.ShowCreatePackageDialog(
                                                        Environment.UserName,
                                                        "©" + DateTime.Now.Year,
                                                        "",
                                                        new List<string>() { filePath },
                                                        id,
                                                        "",
                                                        "",
                                                        devicesString,
                                                        "",
                                                        "[Channel], [Min:0.0.0.0], [Max:99.99.99.999]",
                                                        channel.ChannelName,
                                                        DateTime.Now.ToString("yy.MM.dd") + ".1",
                                                        nugetParams.NugetDestinationFolder,
                                                        nugetParams.NugetFtpUser);
                }
                else
                {
                    // use the settings used during the last publish
                    channelPackage = PackageCreator.ShowCreatePackageDialog(
                                                            existingPackage.Authors,
                                                            existingPackage.Copyright,
                                                            existingPackage.Description,
                                                            new List<string>() { filePath },
                                                            existingPackage.Id,
                                                            existingPackage.Owners,
                                                            existingPackage.ProjectUrl,
                                                            existingPackage.ReleaseNotes,
                                                            existingPackage.Summary,
                                                            existingPackage.Tags,
                                                            existingPackage.Title,
                                                            existingPackage.Version,
                                                            nugetParams.NugetDestinationFolder,
                                                            nugetParams.NugetFtpUser);
                }

                // A null result means the user cancelled the package dialog, so nothing is saved.
                if (channelPackage == null)
                {
                    // operation cancelled by user
                    return;
                }

                // Stores the chosen package details on the server under the first channel's key,
                // for the next export of that channel.
                var config = new Configuration { ConfigurationBytes = System.Text.Encoding.UTF8.GetBytes(channelPackage.Serialize()), ConfigurationKey = channel.ChannelKey, Namespace = "Nuget" };
                await Proxy.SaveConfigurationAsync(config);

                // Shares the destination and user with later plugin and channel exports.
                ClientSettings.SetNugetSettings(new NugetSettings
                {
                    NugetDestinationFolder = channelPackage.PackageDestination,
                    NugetFtpUser = channelPackage.Username
                });

                // Delete the temporary file from disk
                try
                {
                    // This deletes the packaged file at destinationFile only when it is a temp
                    // file. Any failure is ignored.
                    if (isTempFile)
                    {
                        // Reached only after the settings are saved. The user-chosen file in the
                        // other branch is left in place, and a failed delete is ignored.
                        File.Delete(destinationFile);
                    }
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                // Failures from any step, including the zip export and server calls, end here with
                // the exception chain shown.
                MessageDialog.ShowFormat("Operation Failed", true, MessageDialogStyle.Ok, "Operation Failed: {0}", ex.GetExceptionChain());
            }
        }

        /// <summary>
        /// Purge the specified channel(s) to remove them completely from the bus.
        /// </summary>
        /// <param name="channelsToPurge">Channels to purge.</param>
        /// <returns></returns>
        public async Task PurgeChannelsAsync(List<ChannelVm> channelsToPurge)
        {
            // An empty list returns before First() below, which would throw.
            if (channelsToPurge.Count == 0)
            {
                return;
            }

            // Selection is suspended only on the first channel's tab, even when the channels span
            // several tabs.
            var tab = channelsToPurge.First().Tab;

            // Collects each affected tab once, so a tab is resequenced a single time however many
            // of its channels are purged.
            var tabsToResequence = new HashSet<TabVm>();

            tab.SuspendSelection();
            foreach (var channel in channelsToPurge)
            {
                // The channel is marked deleted and removed from its tab locally before the server
                // is asked. The view updates at once, but if the later server call fails, the
                // local state has already changed, which the error message at the end reflects.
                channel.ChannelEntity.IsDeleted = true;
                channel.ChannelStatistic.ChannelStatistic.IsDeleted = true;
                channel.Tab.Channels.Remove(channel);

                if (!tabsToResequence.Contains(channel.Tab))
                {
                    tabsToResequence.Add(channel.Tab);
                }
            }
            // Resequencing runs after all removals, so each tab renumbers its remaining channels
            // once.
            foreach (var t in tabsToResequence)
            {
                await t.SequenceChannelsAsync(true);
            }
            // Selection resumes only after resequencing, then moves to the first channel in that
            // tab that is not disabled, or null if every remaining channel is disabled or none
            // remain.
            tab.ResumeSelection();

            tab.SelectedChannel = tab.Channels.FirstOrDefault(c => !c.ChannelEntity.IsDisabled);

            try
            {
                // Group channel deletion by app servers, 
                // this is to find a client with access to their executiongroupkey
                var channelDeleteRequests = new Dictionary<Guid, List<Guid>>();
                // Builds one key list per ExecutionGroupKey. For example, channels c1 and c2 in
                // tabs with group A and c3 with group B give two requests: A with [c1, c2] and B
                // with [c3].
                foreach (var channel in channelsToPurge.ToList())
                {
                    // Find the group key and add it to the dictionary
                    Guid key = channel.Tab.TabEntity.ExecutionGroupKey;
                    if (!channelDeleteRequests.TryGetValue(key, out List<Guid> channelKeysForGroup))
                    {
                        // The first channel of a new group adds an empty list, and the returned
                        // pair's Value is that list, which then receives the channel key below.
                        channelKeysForGroup = channelDeleteRequests.AddWithReturn(new KeyValuePair<Guid, List<Guid>>(key, new List<Guid>())).Value;
                    }
                    channelKeysForGroup.Add(channel.ChannelKey);
                }

                // Send delete requests
                foreach (var channelDeleteRequest in channelDeleteRequests)
                {
                    // Once the application starts closing, groups not yet sent are skipped and the
                    // method ends quietly.
                    if (MainWindowVm.IsAppClosing)
                        return;

                    // One delete request per execution group, awaited one after another.
                    await Proxy.DeleteChannelsAsync(new ChannelDeleteRequest(channelDeleteRequest.Key, channelDeleteRequest.Value));
                }
            }
            catch (Exception ex)
            {
                // Local removal has already happened, so a failed request can leave the client out
                // of step with the server. The message therefore asks for a restart.
                DisplayErrorDialog($"Channel purge operation failed. Client restart is recommended to refresh the channel state. {ex.GetExceptionChain()}");
            }
        }

        #region System admin email settings

        /// <summary>
        /// Adding event listener for the system devices changed event
        /// </summary>
        void SetAdminEmailConfigState()
        {
            // Without a system channel there is no system device to watch, so EmailSettingsMissing
            // is left unchanged.
            if (SystemChannel == null)
                return;

            // The lookup runs through Dispatch and picks the device whose plugin class name equals
            // the full type name of SystemDevice.
            var systemdevice = Dispatch(() => SystemChannel.Devices.FirstOrDefault(d => d.DeviceEntity.Plugin.PluginClassName == typeof(SystemDevice.SystemSettings.SystemDevice).FullName));
            if (systemdevice == null)
                return;

            // if the system device's configuration has not been loaded yet, then trigger
            // a configuration load
            if (systemdevice.DeviceEntity.DeviceConfiguration == null)
            {
                // Loads the configuration on demand when it has not been loaded yet. It may still
                // be null afterwards, which is checked below.
                systemdevice.LoadDeviceConfiguration();
            }

            // get the system device configuration, if still not loaded, then exit
            var config = (SystemDeviceConfiguration)systemdevice.DeviceEntity.DeviceConfiguration;
            if (config == null)
                return;

            // listen for changes to the configuration 
            config.PropertyChanged += (o, e) => SystemDeviceConfigurationChanged(config);

            // check the current settings
            SystemDeviceConfigurationChanged(config);
        }

        /// <summary>
        /// Check the email settings whenever the system configuration is saved
        /// </summary>
        void SystemDeviceConfigurationChanged(SystemDeviceConfiguration config)
        {
            // An exception, for example from a null EmailConfig, is swallowed and leaves
            // EmailSettingsMissing at its previous value.
            try
            {
                // All four fields must contain non-whitespace text. For example, a set SMTP server
                // with a blank FromAddress still marks the settings as missing.
                if (!string.IsNullOrWhiteSpace(config.EmailConfig.AdministratorEmails) &&
                    !string.IsNullOrWhiteSpace(config.EmailConfig.Username) &&
                    !string.IsNullOrWhiteSpace(config.EmailConfig.SMTPServer) &&
                    !string.IsNullOrWhiteSpace(config.EmailConfig.FromAddress))
                {
                    EmailSettingsMissing = false;
                }
                else
                {
                    EmailSettingsMissing = true;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Always executable. The method itself returns early when the system channel or settings
        /// device is absent.
        /// </summary>
        public ICommand FocusSystemEmailSettingsCommand => m_FocusSystemEmailSettingsCommand ??
            (m_FocusSystemEmailSettingsCommand = new RelayCommand((p) => { FocusSystemEmailSettings(); }, (p) => { return true; }));

        /// <summary>
        /// Allow the user to access the system setting so that 
        /// email settings can be modified / added.
        /// </summary>
        void FocusSystemEmailSettings()
        {
            // Navigation needs both the system channel and its settings device, otherwise nothing
            // changes on screen.
            if (SystemChannel == null)
                return;

            if (SystemChannel.SystemSettingsDevice == null)
                return;

            // Switches the main window to the left bar and the configuration view, then selects
            // the second tab (index 1) of the system settings tabs.
            MainWindowVm.PrimarySelection = Client.PrimarySelection.LeftBar;
            MainWindowVm.SystemSelection = SystemSelection.Configuration;
            MainWindowVm.MainWindow.ConfigUi.SystemSettingsTabs.SelectedIndex = 1;
        }
        #endregion

        #region Recent errors

        /// <summary>
        /// Despite its name, the command opens the recent errors dialog and is always executable.
        /// </summary>
        public ICommand OpenLogFolderCommand => m_OpenLogFolderCommand ??
            (m_OpenLogFolderCommand = new RelayCommand((p) => { DisplayRecentErrors(); }, (p) => { return true; }));

        void DisplayRecentErrors()
        {
            // Shows the logger's last errors in a modal dialog centred on the main window.
            var recentErrorsDialog = new DialogWindows.ClientErrorDialog(ClientLogger.Instance.LastErrors)
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = MainWindowVm.MainWindow,
            };

            recentErrorsDialog.ShowDialog();
        }

        #endregion

        /// <summary>
        /// Synchronize the client plugins (and menu categories) 
        /// with the plugins on the server to allow loading the user controls 
        /// for shared plugins
        /// </summary>
        public async Task SyncPluginsAsync()
        {
            // Sync the server's plugins with the client plugins
            var remotePlugins = await Proxy.GetPluginsAsync(null);

            // Matches each server plugin by PluginKey. Known plugins are updated in place so
            // existing objects stay in the collection, and new ones are added and get their menu
            // categories registered.
            foreach (var remote in remotePlugins)
            {
                var existing = Plugins.FirstOrDefault(d => d.PluginKey == remote.PluginKey);
                if (existing != null)
                {
                    existing.UpdateFrom(remote);
                    continue;
                }

                Plugins.Add(remote);

                AddDefinitionCategories(remote);
            }

            // remove any plugins that are no longer shared by the server
            foreach (var removedPlugin in Plugins.ToList().Except(remotePlugins, (d1, d2) => d1.PluginKey == d2.PluginKey))
            {
                RemoveDefinitionCatagories(removedPlugin);
                Plugins.Remove(removedPlugin);
            }
        }

        /// <summary>
        /// Synchronize the client's application servers with the server, quick
        /// </summary>        
        private async Task SyncApplicationServersAsync()
        {
            // Same reconcile pattern as SyncPluginsAsync, matched by ApplicationServerKey.
            var remoteAppServers = await Proxy.GetApplicationServersAsync();

            foreach (var appServer in remoteAppServers)
            {
                var foundApplicationServer = ApplicationServers.FirstOrDefault(a => a.ApplicationServerKey == appServer.ApplicationServerKey);
                if (foundApplicationServer != null)
                {
                    foundApplicationServer.UpdateFrom(appServer, false);
                    continue;
                }
                else
                {
                    ApplicationServers.Add(appServer);
                }
            }

            // remove any application servers that are no longer reported by the server
            foreach (var removedAppServer in ApplicationServers.ToList().Except(remoteAppServers, (a1, a2) => a1.ApplicationServerKey == a2.ApplicationServerKey))
            {
                // The snapshot taken with ToList allows removal from ApplicationServers during the
                // loop, dropping servers whose key the server no longer reports.
                ApplicationServers.Remove(removedAppServer);
            }
        }
    }
}
