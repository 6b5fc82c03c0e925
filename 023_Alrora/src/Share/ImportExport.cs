/*
 * Moves channel configurations between a running system and zip archives built with DotNetZip.
 * Export walks a channel's live devices in sequence order, writing each configuration and its
 * dependency files, and then the channel description, into an archive that the caller owns and
 * saves. Import runs the other way: ParseZipFile finds the channel descriptions and rebuilds
 * Channel objects through ExtractChannelFromFile, then ImportChannels resolves plugins, optionally
 * assigns new keys, saves through the channel service and pushes attachments and assemblies read
 * back from the archive. Each of the three export dependency steps has two forms, one that asks an
 * IChannelService for the file list and one that reads it from the in-memory Device, and all of
 * them use the AssemblyResolver singleton for local paths and caching.
 */
using Alrora.Share.Entity;
using Alrora.Share.Properties;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Alrora.Core;
using Alrora.Share.Logger;
using Ionic.Zip;

namespace Alrora.Share
{
    /// <summary>
    /// Writes channels into zip archives and reads them back. Each channel gets a folder holding a
    /// channel JSON file and one configuration entry per device. Next to it sit folders for each
    /// device's attachments and assemblies, and folders for plugin assemblies. Import matches these
    /// entries by the same sequence-and-display-name naming that export uses, so changes to either
    /// side must keep the names in step.
    /// </summary>
    public static class ImportExport
    {
        /// <summary>
        /// Shared logger used by the catch blocks and warnings throughout the class. It is a public
        /// static field, so other code can replace it, and every method here then logs through the
        /// replacement.
        /// </summary>
        public static Logger.Logger Logger = LogManager.GetLogger(nameof(ImportExport));

        /// <summary>
        /// Maps a plugin class name found in an archive to the class and assembly names to load
        /// instead. Keys compare case-insensitively. ExtractChannelFromFile looks up each exported
        /// device here before it builds the placeholder Plugin, so a match changes both the plugin
        /// the device binds to and the assembly string it records.
        /// </summary>
        private static readonly Dictionary<string, PluginRedirect> PluginRedirects = new Dictionary<string, PluginRedirect>(StringComparer.OrdinalIgnoreCase)
        {
            {
                "LegacyPluginClassName", new PluginRedirect
                {
                    PluginClassName = "RedirectedPluginClassName",
                    AssemblyName = "RedirectedPluginAssemblyName"
                }
            }
        };

        /// <summary>
        /// Cache for the entry assembly's version text, which is stamped into every exported
        /// channel description. It stays null until the connexexionVersion getter succeeds once.
        /// </summary>
        private static string _connexexionVersion;

        /// <summary>
        /// Cache for the exporting account in the form domain, backslash, user name. It is filled
        /// lazily by the exportedBy getter.
        /// </summary>
        private static string _exportedBy;

        /// <summary>
        /// Reads the entry assembly's version only on the first call and keeps it. If the read
        /// throws, for example because GetEntryAssembly returns null when there is no managed entry
        /// point, the error is logged and the cached value is returned. That value is null until a
        /// read succeeds, so a later export tries again.
        /// </summary>
        private static string connexexionVersion
        {
            get
            {
                try
                {
                    // The ??-assignment makes the reflection call run only while the cache is
                    // still null.
                    return _connexexionVersion = _connexexionVersion ?? System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString();
                }
                catch (Exception ex)
                {
                    // Export goes on after this. The ExportedChannel then carries whatever is
                    // cached, which is null on a first failure.
                    Logger.ErrorFormat(5598, Resources.msgfErrorExportingConfigutation,
                        ex.GetExceptionChain(false));
                    return _connexexionVersion;
                }
            }
        }

        private static string exportedBy
        {
            get
            {
                try
                {
                    // Environment.UserDomainName can throw on some systems, which is why this sits
                    // inside the try.
                    return _exportedBy = _exportedBy ?? Environment.UserDomainName + "\\" + Environment.UserName;
                }
                catch (Exception ex)
                {
                    Logger.ErrorFormat(5589, "Error determining the exporting user: {0}",
                        ex.GetExceptionChain(false));
                    return _exportedBy;
                }
            }
        }

        /// <summary>
        /// Writes one channel into a new archive at exportFilePath, with all device dependencies
        /// included. Every entry is built in memory by ExportChannelToFile, and only Save writes to
        /// disk, so an exception before Save leaves no file behind from this call.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "<Pending>")]
        public static async Task ExportChannelToFileForBackup(string serverName, Channel channel,
            string exportFilePath, IChannelService clientProxy)
        {
            using (ZipFile zf = new ZipFile())
            {
                // https://dotnetzip.codeplex.com/discussions/254450
                // the problem solved by setting zf.ParallelDeflateThreshold = -1. 
                // see http://dotnetzip.codeplex.com/wikipage?title=ParallelDeflateThreshold
                zf.ParallelDeflateThreshold = -1;

                // Counter 0 pads to "000", and true appends the channel's ModifiedDateTime to the
                // folder name. Backups taken after the channel changed therefore land in
                // differently named folders.
                await ExportChannelToFile(serverName, channel, zf, clientProxy, 0, true);
                // Save runs only after every entry has been added. The using block then disposes
                // the ZipFile.
                zf.Save(exportFilePath);
            }
        }

        /// <summary>
        /// Adds one channel to a caller-owned archive without saving it, so several channels can
        /// share an archive through distinct channelCounter values. Device problems are collected
        /// as text and returned, as an empty string when there are none. Failures outside the
        /// per-device dependency steps, such as building names or formatting a configuration, are
        /// logged and rethrown.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "<Pending>")]
        public static async Task<string> ExportChannelToFile(string serverName, Channel channel, ZipFile zipFile, IChannelService clientProxy, int channelCounter, bool writeChannelModifiedDate = false, bool excludeDevicesDependencies = false)
        {
            // Collects per-device messages. OnBeforeExport also receives this builder, so
            // configuration factories can add their own lines.
            StringBuilder errors = new StringBuilder();
            try
            {
                // Builds the channel folder name from three parts. The counter is zero-padded to
                // three digits, so 7 becomes "007". The channel name goes through CleanFileName.
                // When writeChannelModifiedDate is set, an underscore plus ModifiedDateTime
                // formatted as yyyyMMdd-HHmmss is added.
                string channelFileName = string.Format(Resources.msgfFileNameChannel, channelCounter.ToString(CultureInfo.InvariantCulture).PadLeft(3, '0'), channel.Name.CleanFileName(), (writeChannelModifiedDate ? "_" + channel.ModifiedDateTime.ToString("yyyyMMdd-HHmmss") : ""));
                // A server name becomes a parent folder, so exports from several servers can sit
                // side by side in one archive.
                if (!string.IsNullOrWhiteSpace(serverName))
                {
                    channelFileName = serverName.CleanFileName() + "\\" + channelFileName;
                }

                // Header data for the channel description. Its Devices list is filled in the loop
                // below, and the whole object is serialized only after the loop ends.
                ExportedChannel ret = new ExportedChannel
                {
                    ChannelKey = channel.ChannelKey,
                    MachineExportedFrom = Environment.MachineName,
                    ExportedBy = exportedBy,
                    ExportedDateTime = DateTime.Now,
                    AlroraVersion = connexexionVersion,
                    ConfigurationVersion = channel.ConfigurationVersion,
                    ConfigurationModifiedDateTime = channel.ConfigurationModifiedDateTime,
                    ChannelGroup = channel.GroupName,
                    Tab = channel.TabName,
                    Sequence = channel.Sequence,
                    CreatedDateTime = channel.CreatedDateTime,
                    ModifiedDateTime = channel.ModifiedDateTime
                };
                // The export sequence is renumbered from 0 over the non-deleted devices in their
                // stored order, so gaps and deleted devices leave no holes. Stored sequences 1, 3
                // (deleted) and 5 export as 0 and 1.
                int sequence = 0;

                foreach (Device device in channel.Devices.OrderBy(p => p.Sequence).Where(p=>!p.IsDeleted))
                {
                    List<ExportedDevice> devices = ret.Devices;
                    // A device without a Plugin falls back to its DeviceTypeName for both the
                    // class name and the assembly name.
                    ExportedDevice exported = new ExportedDevice
                    {
                        DeviceKey = device.DeviceKey,
                        PluginClassName = device.Plugin == null ? device.DeviceTypeName : device.Plugin.PluginClassName,
                        DeviceDisplayName = device.DeviceDisplayName,
                        AssemblyName = device.Plugin == null ? device.DeviceTypeName : device.Plugin.AssemblyQualifiedName,
                        Sequence = sequence++,
                        ConfigurationVersion = device.ConfigurationVersion,
                        ConfigurationModifiedDateTime = device.ConfigurationModifiedDateTime,
                        CreatedDateTime = device.CreatedDateTime,
                        ModifiedDateTime = device.ModifiedDateTime
                    };
                    // The FileName of the returned device record names this device's configuration
                    // entry inside the channel folder. The attachment and assembly folders built
                    // below reuse that name.
                    ExportedDevice expdevice = devices.AddWithReturn(exported);
                    string configFileName = String.Format(@"{0}\{1}", channelFileName, expdevice.FileName);
                    // DotNetZip refuses to add an entry whose name already exists. A stale entry
                    // from an earlier export into the same archive is therefore removed first.
                    if (zipFile.ContainsEntry(configFileName))
                    {
                        zipFile.RemoveEntry(configFileName);
                    }

                    // A device with no configuration gets no configuration entry. On import,
                    // ExtractChannelFromFile still adds such a device, just without configuration.
                    if (device.Configuration != null)
                    {
                        // Uses the device's existing factory, or asks the device to create one
                        // with a null plugin argument.
                        IConfigurationFactory cp = (device.DeviceConfigurationFactory ?? device
                            .CreateConfigurationFactory(null))
                            ;
                        if (cp != null)
                        {
                            // OnBeforeExport prepares the configuration for export and may append
                            // to errors. The JSON formatter gets int.MaxValue as its length limit
                            // and reports through truncated whether it cut the text.
                            zipFile.AddEntry(configFileName, JsonFormatter.FormatJson(cp.OnBeforeExport(device.Configuration, errors), out bool truncated, int.MaxValue));
                            if (truncated)
                            {
                                errors.AppendLine(string.Format("The configuration of device {0} was limited to {1} characters.", device.DeviceDisplayName, int.MaxValue));
                            }
                        }
                        else
                        {
                            // Without a factory, the configuration is not written. The device is
                            // reported, but its dependencies are still exported below.
                            errors.AppendLine(string.Format(Resources.msgfExportExceptionConfigurationNotFormatted, device.DeviceDisplayName));
                        }
                    }

                    // excludeDevicesDependencies skips only the plugin assemblies. Attachments and
                    // device assemblies are still written.
                    if (!excludeDevicesDependencies)
                    {
                        try
                        {
                            // With a proxy, the file lists come from the service. Without one, the
                            // local overload reads them from the Device object itself.
                            if (clientProxy != null)
                            {
                                await ExportPluginAssemblies(device, zipFile, clientProxy);
                            }
                            else
                            {
                                ExportPluginAssemblies(device, zipFile);
                            }
                        }
                        catch (Exception eException)
                        {
                            // Each dependency step has its own catch, so a failure is recorded for
                            // this device and the remaining steps and devices still run. The
                            // helper has already logged the error before rethrowing it.
                            errors.AppendLine(string.Format(Resources.msgfExportExceptionAddingDevicePlugin, device.DeviceDisplayName,
                                eException.GetExceptionChain(false)));
                        }
                    }

                    try
                    {
                        if (clientProxy != null)
                        {
                            await ExportDeviceAttachments(device, expdevice, channelFileName, zipFile, clientProxy);
                        }
                        else
                        {
                            ExportDeviceAttachments(device, expdevice, channelFileName, zipFile);
                        }
                    }
                    catch (Exception eException)
                    {
                        errors.AppendLine(string.Format(Resources.msgfExportExceptionAddingDeviceAttachments, device.DeviceDisplayName,
                            eException.GetExceptionChain(false)));
                    }

                    try
                    {
                        if (clientProxy != null)
                        {
                            await ExportDeviceAssemblies(device, expdevice, channelFileName, zipFile, clientProxy);
                        }
                        else
                        {
                            ExportDeviceAssemblies(device, expdevice, channelFileName, zipFile);
                        }
                    }
                    catch (Exception eException)
                    {
                        errors.AppendLine(string.Format(Resources.msgfExportExceptionAddingDeviceAssemblies, device.DeviceDisplayName,
                            eException.GetExceptionChain(false)));
                    }
                }

                // The channel description goes inside the channel folder, named with the cleaned
                // channel name and the .cgmz extension that ParseZipFile searches for. It is
                // written last, so it lists every device handled above.
                string channelFilePath = String.Format(@"{0}\{1}", channelFileName, channel.Name.CleanFileName() + @".cgmz");
                if (zipFile.ContainsEntry(channelFilePath))
                {
                    zipFile.RemoveEntry(channelFilePath);
                }
                zipFile.AddEntry(channelFilePath, Serialization.Serialize(ret, true));
            }
            catch (Exception eException)
            {
                Logger.ErrorFormat(5279, Resources.msgfErrorExportingConfigutation,
                    eException.GetExceptionChain(false));
                // The error is logged and rethrown. The caller's archive may still hold the
                // entries already added for earlier devices.
                throw;
            }
            return errors.ToString();
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "<Pending>")]
        private static async Task ExportPluginAssemblies(Device device, ZipFile zipFile, IChannelService clientProxy)
        {
            try
            {
                IList<AssemblyFile> deviceDependencies;
                if (clientProxy is IChannelServiceClient)
                {
                    deviceDependencies = await ((IChannelServiceClient)clientProxy).GetPluginAssemblyFilesAsync(device.Plugin.PluginKey, false);
                }
                else
                {
                    deviceDependencies = clientProxy.GetPluginAssemblyFiles(device.Plugin.PluginKey, false);
                }

                foreach (AssemblyFile dep in deviceDependencies)
                {
                    // The folder name depends only on the plugin, so devices that share a plugin
                    // write to the same folder and refresh the same entries.
                    string assemblyFilePath = String.Format(@"{0}-{1}", device.Plugin.AssemblyName.Name, device.Plugin.AssemblyVersion);
                    if (!zipFile.ContainsEntry(assemblyFilePath))
                    {
                        zipFile.AddDirectoryByName(assemblyFilePath);
                    }
                    string path = AssemblyResolver.Instance.GetAssemblyPath(dep.AssemblyName, true);
                    if (!string.IsNullOrEmpty(path))
                    {
                        string assemblyFileName = String.Format(@"{0}\{1}", assemblyFilePath, Path.GetFileName(path));
                        if (zipFile.ContainsEntry(assemblyFileName))
                        {
                            zipFile.RemoveEntry(assemblyFileName);
                        }
                        // AddFile places the file under the plugin folder with its own file name,
                        // which is the entry name removed just above.
                        zipFile.AddFile(path, assemblyFilePath);
                    }
                    else
                    {
                        Logger.ErrorFormat(5316, Resources.msgfExportTrueErrorNoAssemblyFound, dep);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.ErrorFormat(5280, Resources.msgfErrorExportingConfigutation,
                    e.GetExceptionChain(false));
                throw;
            }
        }

        /// <summary>
        /// Local form. It walks the plugin's AssemblyFiles already held by the Device and names the
        /// folder with the assembly name alone, without the version that the service form appends.
        /// A file with no local path is logged and skipped, and the loop continues.
        /// </summary>
        private static void ExportPluginAssemblies(Device device, ZipFile zipFile)
        {
            try
            {
                foreach (AssemblyFile dep in device.Plugin.AssemblyFiles)
                {
                    string assemblyFilePath = String.Format(@"{0}", device.Plugin.AssemblyName.Name);
                    if (!zipFile.ContainsEntry(assemblyFilePath))
                    {
                        zipFile.AddDirectoryByName(assemblyFilePath);
                    }

                    string path = AssemblyResolver.Instance.GetAssemblyPath(dep.AssemblyName, true);
                    if (string.IsNullOrEmpty(path))
                    {
                        Logger.ErrorFormat(5317, Resources.msgfExportTrueErrorNoAssemblyFound, dep.AssemblyName);
                        continue;
                    }

                    string assemblyFileName = String.Format(@"{0}\{1}", assemblyFilePath, Path.GetFileName(path));
                    if (zipFile.ContainsEntry(assemblyFileName))
                    {
                        zipFile.RemoveEntry(assemblyFileName);
                    }
                    zipFile.AddFile(path, assemblyFilePath);
                }
            }
            catch (Exception e)
            {
                Logger.ErrorFormat(5281, Resources.msgfErrorExportingConfigutation,
                    e.GetExceptionChain(false));
                throw;
            }
        }

        /// <summary>
        /// Gets the device's attachment hash keys from the service and writes each attachment into
        /// the device's dependency folder. The content comes from the local attachment cache when
        /// AssemblyResolver knows a file for the key; otherwise it is fetched through the proxy.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "<Pending>")]
        private static async Task ExportDeviceAttachments(Device device, ExportedDevice deviceExported, string deviceFilePath, ZipFile zipFile, IChannelService clientProxy)
        {
            try
            {
                IList<Guid> attachments;
                if (clientProxy is IChannelServiceClient)
                {
                    attachments = await ((IChannelServiceClient)clientProxy).GetDeviceAttachmentsAsync(
                          device.DeviceKey);
                }
                else
                {
                    attachments = clientProxy.GetDeviceAttachments(device.DeviceKey);
                }

                foreach (Guid hashKey in attachments)
                {
                    // An empty path means the attachment is not in the local cache, so it is
                    // fetched from the service instead.
                    string filePath = AssemblyResolver.Instance.GetAttachmentFile(hashKey);
                    Attachment attachment;
                    if (!string.IsNullOrEmpty(filePath))
                    {
                        attachment = new Attachment();
                        attachment.SetFromFile(filePath);
                    }
                    else
                    {
                        attachment = clientProxy.GetAttachment(hashKey);
                    }

                    // The folder sits next to the channel folder, not inside it: the channel
                    // folder name, a dash and the device's FileName. The import readers search for
                    // this same dash-and-FileName fragment.
                    string deviceDependencyFilePath = string.Format(@"{0}-{1}", deviceFilePath, deviceExported.FileName);
                    // DotNetZip stores entry names with forward slashes. Lookups and removals
                    // therefore use the forward-slash form, while additions may pass backslashes.
                    if (!zipFile.ContainsEntry(deviceDependencyFilePath.Replace("\\", "/")))
                    {
                        zipFile.AddDirectoryByName(deviceDependencyFilePath);
                    }

                    // Path.GetFileName drops any folder part of the attachment name. When two
                    // attachments share a bare name, the later one replaces the earlier through
                    // the removal below.
                    string deviceAttachmentFilePath = String.Format(@"{0}\{1}", deviceDependencyFilePath, Path.GetFileName(attachment.Name));
                    string deviceAttachmentFilePathForward = deviceAttachmentFilePath.Replace("\\", "/");
                    if (zipFile.ContainsEntry(deviceAttachmentFilePathForward))
                    {
                        zipFile.RemoveEntry(deviceAttachmentFilePathForward);
                    }

                    zipFile.AddEntry(deviceAttachmentFilePath, attachment.GetFileBytes());
                }
            }
            catch (Exception e)
            {
                Logger.ErrorFormat(5349, Resources.msgfErrorExportingConfigutation,
                    e.GetExceptionChain(false));
                throw;
            }
        }

        /// <summary>
        /// Local form. It writes the attachments already held in device.Attachments, using the same
        /// folder and replacement rules as the service form.
        /// </summary>
        private static void ExportDeviceAttachments(Device device, ExportedDevice deviceExported, string deviceFilePath, ZipFile zipFile)
        {
            try
            {
                foreach (Attachment attachment in device.Attachments)
                {
                    string deviceDependencyFilePath = string.Format(@"{0}-{1}", deviceFilePath, deviceExported.FileName);
                    if (!zipFile.ContainsEntry(deviceDependencyFilePath.Replace("\\", "/")))
                    {
                        zipFile.AddDirectoryByName(deviceDependencyFilePath);
                    }

                    string deviceAttachmentFilePath = String.Format(@"{0}\{1}", deviceDependencyFilePath, Path.GetFileName(attachment.Name));
                    string deviceAttachmentFilePathForward = deviceAttachmentFilePath.Replace("\\", "/");
                    if (zipFile.ContainsEntry(deviceAttachmentFilePathForward))
                    {
                        zipFile.RemoveEntry(deviceAttachmentFilePathForward);
                    }

                    zipFile.AddEntry(deviceAttachmentFilePath, attachment.GetFileBytes());
                }
            }
            catch (Exception e)
            {
                Logger.ErrorFormat(5350, Resources.msgfErrorExportingConfigutation,
                    e.GetExceptionChain(false));
                throw;
            }
        }

        /// <summary>
        /// Writes the device's own assembly files, as listed by the service, into the same
        /// per-device folder that holds its attachments. Each file is read from the path the
        /// resolver returns. When there is none, the path returned by CacheAssembly is read
        /// instead.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "<Pending>")]
        private static async Task ExportDeviceAssemblies(Device device, ExportedDevice deviceExported, string deviceFilePath, ZipFile zipFile, IChannelService clientProxy)
        {
            try
            {
                IList<AssemblyFile> assemblies;
                if (clientProxy is IChannelServiceClient)
                {
                    assemblies = await ((IChannelServiceClient)clientProxy).GetDeviceAssemblyFilesAsync(
                          device.DeviceKey, false);
                }
                else
                {
                    assemblies = clientProxy.GetDeviceAssemblyFiles(device.DeviceKey, false);
                }

                foreach (AssemblyFile dep in assemblies)
                {
                    string filePath = AssemblyResolver.Instance.GetAssemblyPath(dep.AssemblyName, false);
                    if (string.IsNullOrEmpty(filePath))
                    {
                        // CacheAssembly is handed the AssemblyFile from the service, and the path
                        // it returns is read just below.
                        filePath = AssemblyResolver.Instance.CacheAssembly(dep);
                    }

                    string deviceDependencyFilePath = string.Format(@"{0}-{1}", deviceFilePath, deviceExported.FileName);

                    if (!zipFile.ContainsEntry(deviceDependencyFilePath.Replace("\\", "/")))
                    {
                        zipFile.AddDirectoryByName(deviceDependencyFilePath);
                    }

                    string deviceAssemblyFilePath = String.Format(@"{0}\{1}", deviceDependencyFilePath, Path.GetFileName(filePath));
                    string deviceAssemblyFilePathB = deviceAssemblyFilePath.Replace("\\", "/");
                    if (zipFile.ContainsEntry(deviceAssemblyFilePathB))
                    {
                        zipFile.RemoveEntry(deviceAssemblyFilePathB);
                    }
                    // ReadAllBytes loads the whole file now, so the entry holds the bytes rather
                    // than a reference to the file.
                    zipFile.AddEntry(deviceAssemblyFilePath, File.ReadAllBytes(filePath));
                }
            }
            catch (Exception e)
            {
                Logger.ErrorFormat(5282, Resources.msgfErrorExportingConfigutation,
                    e.GetExceptionChain(false));
                throw;
            }
        }

        /// <summary>
        /// Local form over device.AssemblyFiles, with the same folder, naming and replacement rules
        /// as the service form.
        /// </summary>
        private static void ExportDeviceAssemblies(Device device, ExportedDevice deviceExported, string deviceFilePath, ZipFile zipFile)
        {
            try
            {
                foreach (AssemblyFile dep in device.AssemblyFiles)
                {
                    string filePath = AssemblyResolver.Instance.GetAssemblyPath(dep.AssemblyName, true);
                    if (string.IsNullOrEmpty(filePath))
                    {
                        filePath = AssemblyResolver.Instance.CacheAssembly(dep);
                    }

                    string deviceDependencyFilePath = string.Format(@"{0}-{1}", deviceFilePath, deviceExported.FileName);

                    if (!zipFile.ContainsEntry(deviceDependencyFilePath.Replace("\\", "/")))
                    {
                        zipFile.AddDirectoryByName(deviceDependencyFilePath);
                    }

                    string deviceAssemblyFilePath = String.Format(@"{0}\{1}", deviceDependencyFilePath, Path.GetFileName(filePath));
                    string deviceAssemblyFilePathB = deviceAssemblyFilePath.Replace("\\", "/");
                    if (zipFile.ContainsEntry(deviceAssemblyFilePathB))
                    {
                        zipFile.RemoveEntry(deviceAssemblyFilePathB);
                    }
                    zipFile.AddEntry(deviceAssemblyFilePath, File.ReadAllBytes(filePath));
                }
            }
            catch (Exception e)
            {
                Logger.ErrorFormat(5283, Resources.msgfErrorExportingConfigutation,
                    e.GetExceptionChain(false));
                throw;
            }
        }

        /// <summary>
        /// Returns the text of one entry from the channel description's folder, or an empty string
        /// when nothing matches. deviceName must have at least three characters, or Substring
        /// throws.
        /// </summary>
        public static string LoadDeviceConfigurationFromFile(string zipFilePath, string channelFilePath,
            string deviceName, string password)
        {
            using (ZipFile zipFile = ZipFile.Read(zipFilePath))
            {
                string channelFileDirectory = Path.GetDirectoryName(channelFilePath);
                // Entries are matched by a case-sensitive prefix of three characters, and the
                // first match in archive order wins. With deviceName "002 Pump", the first file in
                // the folder whose name starts with "002" is returned.
                string startWith = deviceName.Substring(0, 3);
                // Both sides go through Path.GetDirectoryName, so the folder names are compared in
                // the same normalized form.
                ZipEntry entry = zipFile.FirstOrDefault(a =>
                    Path.GetFileName(a.FileName) != null && Path.GetDirectoryName(a.FileName) == channelFileDirectory && Path.GetFileName(a.FileName).StartsWith(startWith));
                if (entry != null)
                {
                    if (!string.IsNullOrEmpty(password))
                    {
                        // The password is set on this entry alone, just before extraction.
                        entry.Password = password;
                    }

                    using (MemoryStream ms = new MemoryStream())
                    {
                        entry.Extract(ms);
                        ms.Position = 0;
                        // StreamReader detects a byte-order mark and otherwise reads UTF-8.
                        StreamReader sr = new StreamReader(ms);
                        return sr.ReadToEnd();
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Opens the archive, rebuilds the channel with its plugins resolved, and closes the
        /// archive before returning.
        /// </summary>
        public static Channel ExtractChannelFromFile(ref StringBuilder errors, string zipFilePath,
            string channelFilePath, List<Plugin> plugins, string password)
        {
            using (ZipFile zipFile = ZipFile.Read(zipFilePath))
            {
                return ExtractChannelFromFile(ref errors, zipFile, channelFilePath, plugins, password);
            }
        }

        /// <summary>
        /// Rebuilds the channel, then binds each device to a plugin from the supplied list. If even
        /// the NullDevice plugin is missing for an unknown class, an exception carrying every error
        /// collected so far is thrown.
        /// </summary>
        public static Channel ExtractChannelFromFile(ref StringBuilder errors, ZipFile zipFile,
            string channelFilePath, List<Plugin> plugins, string password)
        {
            if (errors == null)
            {
                errors = new StringBuilder();
            }

            // The devices come back with placeholder Plugin objects that hold only the class and
            // assembly names from the archive.
            Channel channel = ExtractChannelFromFile(ref errors, zipFile, channelFilePath, password);
            foreach (Device device in channel.Devices)
            {
                Plugin plugin = plugins.FirstOrDefault(a => a.AssemblyQualifiedName == device.Plugin.AssemblyQualifiedName);
                if (plugin == null)
                {
                    // Second choice is the highest-version plugin with a case-insensitively equal
                    // class name, as ordered by PluginVersionComparer. When nothing matches, the
                    // class name is added to errors and the device falls back to NullDevice.
                    plugin = plugins.OrderByDescending(p => p, new PluginVersionComparer()).FirstOrDefault(a => string.Compare(a.PluginClassName, device.Plugin.PluginClassName, StringComparison.InvariantCultureIgnoreCase) == 0);
                }

                if (plugin == null)
                {
                    errors.AppendFormat(Resources.msgfExportExceptionDeviceNotFound, device.Plugin.PluginClassName);
                    plugin = plugins.FirstOrDefault(a => string.Compare(a.PluginClassName, typeof(NullDevice).FullName, StringComparison.OrdinalIgnoreCase) == 0);
                    if (plugin == null)
                    {
                        throw new Exception(errors.ToString());
                    }
                }

                // Both the object and its key are set. ImportChannels later treats an empty key as
                // a plugin that still has to be imported from the archive.
                device.Plugin = plugin;
                device.PluginKey = plugin.PluginKey;
            }

            return channel;
        }

        /// <summary>
        /// Reads the channel description named channelFilePath, compared case-insensitively, and
        /// builds a Channel with one Device per exported device, loading each configuration from
        /// the same folder. Returns null when the entry is missing. When a password is given, it is
        /// applied to each entry before that entry is extracted.
        /// </summary>
        public static Channel ExtractChannelFromFile(ref StringBuilder errors, ZipFile zipFile,
            string channelFilePath, string password)
        {
            if (errors == null)
            {
                errors = new StringBuilder();
            }

            ZipEntry entry = zipFile.FirstOrDefault(a => string.Compare(a.FileName, channelFilePath, StringComparison.OrdinalIgnoreCase) == 0);
            if (entry == null)
            {
                return null;
            }

            if (!string.IsNullOrEmpty(password))
            {
                entry.Password = password;
            }

            using (MemoryStream ms = new MemoryStream())
            {
                entry.Extract(ms);
                ms.Position = 0;
                StreamReader sr = new StreamReader(ms);
                ExportedChannel exportedChannel = Serialization.Deserialize<ExportedChannel>(sr.ReadToEnd());
                Channel channel = new Channel
                {
                    ChannelKey = exportedChannel.ChannelKey == Guid.Empty ? Guid.NewGuid() : exportedChannel.ChannelKey,
                    TabName = exportedChannel.Tab,
                    GroupName = exportedChannel.ChannelGroup,
                    Name = Path.GetFileNameWithoutExtension(channelFilePath),
                    Devices = new System.Collections.ObjectModel.ObservableCollection<Device>(),
                    Sequence = exportedChannel.Sequence,
                    CreatedDateTime = exportedChannel.CreatedDateTime,
                    ModifiedDateTime = exportedChannel.ModifiedDateTime,
                    ConfigurationVersion = exportedChannel.ConfigurationVersion,
                    ConfigurationModifiedDateTime = exportedChannel.ConfigurationModifiedDateTime
                };

                foreach (ExportedDevice sd in exportedChannel.Devices)
                {
                    // DeviceDisplayName becomes Name. Device CreatedDateTime and ModifiedDateTime
                    // are not taken from the archive here; ImportChannels later copies them from
                    // the saved channel.
                    Device d = new Device
                    {
                        DeviceKey = sd.DeviceKey,
                        Name = sd.DeviceDisplayName,
                        Sequence = sd.Sequence,
                        ChannelKey = channel.ChannelKey,
                        Channel = channel,
                        ConfigurationVersion = sd.ConfigurationVersion,
                        ConfigurationModifiedDateTime = sd.ConfigurationModifiedDateTime,
                    };

                    // The class name is kept as stored in the archive, before any redirect,
                    // because devicedFilePath below is matched against that stored form.
                    string pluginClassName = sd.PluginClassName;
                    // The redirect overwrites the exported record itself, so the class name and
                    // the assembly string below both use the redirected values.
                    if (PluginRedirects.TryGetValue(sd.PluginClassName, out PluginRedirect redirect))
                    {
                        sd.PluginClassName = redirect.PluginClassName;
                        sd.AssemblyName = redirect.AssemblyName;
                    }

                    d.Plugin = new Plugin { PluginClassName = sd.PluginClassName };

                    try
                    {
                        // TypeName parses the stored assembly-qualified string, and the plugin
                        // keeps only the assembly's full name. If parsing throws, the raw stored
                        // string is used as it is.
                        TypeName typeName = new TypeName(sd.AssemblyName);
                        d.Plugin.AssemblyNameString = typeName.AssemblyName.FullName;
                    }
                    catch
                    {
                        d.Plugin.AssemblyNameString = sd.AssemblyName;
                    }


                    // The configuration entry is looked up in the description's folder, ignoring
                    // case, and the first match wins. It matches by name without extension against
                    // the three-digit sequence, a dash and the stored class name (sequence 2 with
                    // class "Pump" gives "002-Pump"), or by full name against the record's
                    // FileName.
                    string devicedFilePath = string.Format(@"{0}-{1}", sd.Sequence.ToString(CultureInfo.InvariantCulture).PadLeft(3, '0'), pluginClassName);
                    string modelFilePath = Path.GetDirectoryName(entry.FileName);

                    ZipEntry deviceEntry = zipFile.FirstOrDefault(a => string.Compare(Path.GetDirectoryName(a.FileName), modelFilePath, StringComparison.OrdinalIgnoreCase) == 0 && (string.Compare(devicedFilePath, Path.GetFileNameWithoutExtension(a.FileName), StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(sd.FileName, Path.GetFileName(a.FileName), StringComparison.OrdinalIgnoreCase) == 0));
                    // A device with no configuration entry is still added, with no configuration.
                    if (deviceEntry == null)
                    {
                        channel.Devices.Add(d);
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(password))
                        {
                            deviceEntry.Password = password;
                        }

                        using (MemoryStream ms2 = new MemoryStream())
                        {
                            try
                            {
                                deviceEntry.Extract(ms2);
                                ms2.Position = 0;
                                StreamReader sr2 = new StreamReader(ms2);
                                string json = sr2.ReadToEnd();
                                d.Configuration = json;
                                channel.Devices.Add(d);
                            }
                            catch (Exception e)
                            {
                                // If extraction fails, for example on a wrong password, the
                                // exception is stored on the device and the device is not added to
                                // the channel.
                                d.Error = e;
                            }
                        }
                    }
                }

                return channel;
            }
        }

        /// <summary>
        /// Performs the same lookup and decryption as ExtractChannelFromFile but returns the
        /// deserialized description itself. It builds no Channel and reads no device
        /// configurations, and it returns null when the entry is missing.
        /// </summary>
        public static ExportedChannel ExtractExportChannelFromFile(ref StringBuilder errors, ZipFile zipFile,
            string channelFilePath, string password)
        {
            if (errors == null)
            {
                errors = new StringBuilder();
            }

            ZipEntry entry = zipFile.FirstOrDefault(a => string.Compare(a.FileName, channelFilePath, StringComparison.OrdinalIgnoreCase) == 0);
            if (entry == null)
            {
                return null;
            }

            if (!string.IsNullOrEmpty(password))
            {
                entry.Password = password;
            }

            using (MemoryStream ms = new MemoryStream())
            {
                entry.Extract(ms);
                ms.Position = 0;
                StreamReader sr = new StreamReader(ms);
                return Serialization.Deserialize<ExportedChannel>(sr.ReadToEnd());
            }
        }

        /// <summary>
        /// Saves channels already read from the archive and returns those that were saved. For each
        /// channel it imports missing user plugins from the archive, optionally replaces channel
        /// and device keys, resolves plugins and factories, and saves a clone. It then copies
        /// server values back and pushes each device's attachments and assemblies. When keys were
        /// replaced, a second pass lets each factory remap references through the old-to-new key
        /// map, and any channel that changed is saved again.
        /// </summary>
        public static async Task<List<Channel>> ImportChannels(string zipFilePath, string password,
            List<Channel> channels, List<Plugin> deviceDefinitions, IChannelService saveService, bool displayErrors, bool updateChannelsIfExist, bool replaceKeys)
        {
            List<Channel> ret = new List<Channel>();
            // An empty list returns at once, without opening the archive.
            if (!channels.Any())
            {
                return ret;
            }

            // When the service also implements IChannelServiceClient, its async methods are used
            // throughout. Otherwise the synchronous IChannelService calls are used.
            IChannelServiceClient clientProxy = saveService as IChannelServiceClient;

            // Maps each old key to its new key, for every channel and device across all channels,
            // and is filled only when replaceKeys is set. Because it spans channels, a
            // configuration that refers to a device in another imported channel can also be
            // remapped. Dictionary.Add throws on a key seen twice, which ends the import.
            Dictionary<Guid, Guid> updatedDeviceKeys = new Dictionary<Guid, Guid>();

            // Import all the device plugins

            foreach (Channel impChannel in channels)
            {
                // Set when a device cannot be bound to a plugin. The channel is then neither saved
                // nor returned.
                bool saveDeviceDetected = false;
                IList<Plugin> importedPlugins = null;

                // Try to import the dependencies of the devices or make sure they are already imported.
                foreach (Device device in impChannel.Devices.Where(p => p.Plugin.IsUserPlugin))
                {
                    // An empty key on the placeholder plugin means the system does not have this
                    // plugin. User-plugin devices whose plugin has a key are left as they are.
                    if (device.Plugin.PluginKey == Guid.Empty)
                    {
                        // Reads the plugin assemblies with the archive password. importedPlugins
                        // collects the results of every device handled, and the loop below looks up
                        // plugins in that set.
                        List<AssemblyFile> deps = ImportExport.ImportDeviceAssemblies(impChannel, device, zipFilePath, password);
                        if (clientProxy != null)
                        {
                            // Results are concatenated, so a plugin shipped with several devices
                            // may appear more than once. The lookup below takes the first
                            // class-name match.
                            importedPlugins = (importedPlugins ?? new List<Plugin>()).Concat(await clientProxy.ImportPluginsAsync(deps)).ToList();
                        }
                        else
                        {
                            importedPlugins = (importedPlugins ?? new List<Plugin>()).Concat(saveService.ImportPlugins(deps)).ToList();
                        }
                    }
                }

                // Assign keys
                Guid newChannelKey = Guid.NewGuid();
                // A new key is generated on every pass but applied only with replaceKeys. The
                // channel then stops carrying the key stored in the archive.
                if (replaceKeys)
                {
                    updatedDeviceKeys.Add(impChannel.ChannelKey, newChannelKey);
                    impChannel.ChannelKey = newChannelKey;
                }

                // The 1-based position of the current device, used only in the missing-plugin
                // message.
                int devicecount = 0;

                foreach (Device device in impChannel.Devices)
                {
                    devicecount++;
                    if (replaceKeys)
                    {
                        Guid newDeviceKey = Guid.NewGuid();
                        updatedDeviceKeys.Add(device.DeviceKey, newDeviceKey);
                        device.DeviceKey = newDeviceKey;
                        // Each device is re-pointed to the new channel key together with its own
                        // new key.
                        device.ChannelKey = newChannelKey;
                    }

                    // WE DONT NEED TO CALL AFTER IMPORT HERE
                    string config = device.Configuration;
                    // Binding to an imported plugin replaces device.Plugin, and the configuration
                    // read from the archive is written back afterwards so it is kept. If no
                    // imported plugin has the class name, Plugin becomes null and the check below
                    // stops the channel.
                    if (device.PluginKey == Guid.Empty && importedPlugins != null)
                    {
                        device.Plugin = importedPlugins.FirstOrDefault(p => p.PluginClassName == device.Plugin.PluginClassName);
                        device.Configuration = config;
                    }

                    // The break ends the device loop. The remaining devices are not processed, and
                    // the channel is skipped below.
                    if (device.Plugin == null)
                    {
                        string error = String.Format(Resources.msgfImportDevicesErrorCustomDevicePluginDeleted,
                            device.DeviceTypeName, device.PluginKey, devicecount);
                        Logger.Warn(5590, error);

                        if (displayErrors)
                        {
                            MessageDialog.ShowFormat("", true, MessageDialogStyle.Ok, error + Resources.msgImportDevicesErrorCustomDevicePluginDeletedCrashRisk);
                        }

                        saveDeviceDetected = true;
                        break;
                    }

                    // Ensure we always have a factory
                    if (device.DeviceConfigurationFactory == null)
                    {
                        // The factory is built from the resolved plugin, and it is also stored on
                        // the plugin when the plugin has no factory of its own.
                        device.DeviceConfigurationFactory = device.CreateConfigurationFactory(device.Plugin);
                        device.Plugin.Factory = device.Plugin.Factory ?? device.DeviceConfigurationFactory;
                    }

                    if (device.DeviceConfigurationFactory != null && device.DeviceConfigurationFactory.Keywords != null)
                    {
                        // Keywords are flattened into one space-separated string on the device.
                        device.Keywords = device.DeviceConfigurationFactory.Keywords.Stringify(" ");
                    }
                }

                // We successfully imported all the devices in the channel and we succeeded in replacing all the keys.. Now save the channel
                if (!saveDeviceDetected)
                {
                    // Clone it so we dont change the original
                    Channel saveChannel = Serialization.Clone(impChannel);
                    // The service receives the clone. Values the rest of the import needs from the
                    // server are copied back from the response, not read from the request.
                    SaveChannelRequest request = new SaveChannelRequest(saveChannel)
                    {
                        UpdateChannelIfExists = updateChannelsIfExist
                    };

                    SaveChannelResponse saveResponse;
                    if (clientProxy != null)
                    {
                        saveResponse = await clientProxy.SaveChannelAsync(request);
                    }
                    else
                    {
                        saveResponse = saveService.SaveChannel(request);
                    }

                    // Copy changed properties from server returned channel to the imported channel
                    Channel sc = saveResponse.Channel;
                    // The row version, group key, configuration version and modified time are
                    // copied back from the server, because the second pass below may save
                    // impChannel again.
                    impChannel.Rowversion = sc.Rowversion;
                    impChannel.ChannelGroupKey = sc.ChannelGroupKey;
                    ret.Add(impChannel);
                    impChannel.ConfigurationVersion = sc.ConfigurationVersion;
                    impChannel.ModifiedDateTime = sc.ModifiedDateTime;
                    // Devices are matched by key. The server's CreatedDateTime is copied, and a
                    // ModifiedDateTime left at MinValue falls back to CreatedDateTime.
                    foreach (Device device in impChannel.Devices.ToList())
                    {
                        Device sd = sc.Devices.FirstOrDefault(p => p.DeviceKey == device.DeviceKey);
                        if (sd != null)
                        {
                            device.CreatedDateTime = sd.CreatedDateTime;
                            device.ModifiedDateTime = sd.ModifiedDateTime == DateTime.MinValue
                                ? sd.CreatedDateTime
                                : sd.ModifiedDateTime;
                        }
                    }

                    // Now do the persisting of the devices configuration and attachments and assemblies
                    foreach (Device device in impChannel.Devices)
                    {
                        // Import Assemblies for device if not already imported.
                        try
                        {

                            // First try to import the attachments
                            List<Attachment> importedAttachments = await ImportExport.ImportDeviceAttachments(impChannel,
                                device, zipFilePath, password, saveService);
                            // Attachments are linked to the device by hash key, and only when the
                            // archive held files for it.
                            if (importedAttachments.Count > 0)
                            {
                                if (clientProxy != null)
                                {
                                    await clientProxy.UpdateDeviceAttachmentsAsync(device.DeviceKey,
                                        importedAttachments.Select(a => a.AttachmentHashKey).ToList());
                                }
                                else
                                {
                                    saveService.UpdateDeviceAttachments(device.DeviceKey,
                                        importedAttachments.Select(a => a.AttachmentHashKey).ToList());
                                }

                            }

                            // Every device's folder is read again for DLLs, whatever its plugin
                            // type, and any DLLs found are saved as the device's own assembly
                            // files.
                            List<AssemblyFile> deviceAssemblies = ImportExport.ImportDeviceAssemblies(impChannel,
                                device,
                                zipFilePath, password);

                            if (deviceAssemblies.Count > 0)
                            {
                                if (clientProxy != null)
                                {
                                    await clientProxy.SaveDeviceAssemblyFilesAsync(device.DeviceKey, deviceAssemblies);
                                }
                                else
                                {
                                    saveService.SaveDeviceAssemblyFiles(device.DeviceKey, deviceAssemblies);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // These are not critical errors if they fail.
                            Logger.WarnFormat(5513, Resources.msgfImportExceptionImportingAttachment,
                                e.GetExceptionChain(false));
                        }
                    }
                }
            }

            // Without new keys there is nothing to remap, so the second pass is skipped.
            if (!replaceKeys)
            {
                return ret;
            }

            // Now check for any Devices that have implemented IUpgradeable.OnImport
            // and save the configuration.
            try
            {
                // A single try covers the whole pass. An exception logs a warning and leaves the
                // remaining channels unprocessed, but ret is still returned.
                foreach (Channel chan in ret)
                {
                    bool wasModified = false;
                    // A pending TempChannelName that differs from Name replaces it and forces a
                    // save.
                    if (chan.TempChannelName != null && string.Compare(chan.TempChannelName, chan.Name, StringComparison.Ordinal) != 0)
                    {
                        chan.Name = chan.TempChannelName;
                        wasModified = true;
                    }

                    foreach (Device dev in chan.Devices)
                    {
                        if (dev.DeviceConfigurationFactory == null)
                        {
                            dev.DeviceConfigurationFactory = dev.CreateConfigurationFactory(dev.Plugin);
                            dev.Plugin.Factory = dev.Plugin.Factory ?? dev.DeviceConfigurationFactory;
                        }

                        if (dev.DeviceConfigurationFactory != null)
                        {
                            // The stored configuration text is loaded into the factory only while
                            // the device has no configuration object, so OnAfterImport works on
                            // what was imported.
                            if (dev.DeviceConfiguration == null)
                            {
                                dev.DeviceConfigurationFactory.LoadConfiguration(dev.Configuration);
                            }

                            // OnAfterImport receives the old-to-new key map for every imported
                            // channel and device. When it reports a change, the factory's updated
                            // configuration replaces the stored text and the channel is marked for
                            // saving.
                            if (dev.DeviceConfigurationFactory.OnAfterImport(updatedDeviceKeys))
                            {
                                dev.Configuration = dev.DeviceConfigurationFactory.GetConfiguration();
                                wasModified = true;
                            }
                        }

                        if (dev.DeviceConfigurationFactory != null && dev.DeviceConfigurationFactory.Keywords != null)
                        {
                            dev.Keywords = dev.DeviceConfigurationFactory.Keywords.Stringify(" ");
                        }
                    }

                    // A channel in which nothing changed is not saved a second time.
                    if (!wasModified)
                    {
                        continue;
                    }

                    SaveChannelRequest request = new SaveChannelRequest(chan);
                    SaveChannelResponse saveResponse;
                    if (clientProxy != null)
                    {
                        saveResponse = await clientProxy.SaveChannelAsync(request);
                    }
                    else
                    {
                        saveResponse = saveService.SaveChannel(request);
                    }

                    Channel sc = saveResponse.Channel;
                    // Only the new configuration version is copied back from this second save.
                    chan.ConfigurationVersion = sc.ConfigurationVersion;
                }
            }
            catch (Exception ex)
            {
                Logger.WarnFormat(5513, Resources.ExportedChannelErrorUpdatingAfterImport,
                    ex.GetExceptionChain(false));
            }

            return ret;
        }

        /// <summary>
        /// Reads every file in the device's folder of the archive and saves each one to the service
        /// unless an attachment with the same hash key already exists. Each file is also cached
        /// locally, and all of them are returned in archive order. The archive is opened on every
        /// call, with the password set for all of its entries.
        /// </summary>
        public static async Task<List<Attachment>> ImportDeviceAttachments(Channel channel, Device device, string file,
            string password, IChannelService proxy)
        {
            List<Attachment> ret = new List<Attachment>();
            using (ZipFile zipFile = ZipFile.Read(@file))
            {
                if (!string.IsNullOrEmpty(password))
                {
                    zipFile.Password = password;
                }

                // Files are matched by substring: the path must contain the channel name and
                // "-<device file name>/". That is the folder layout written at export, where
                // device 2 "ADT" of channel "Line" gives "000_Line-002 ADT.device/".
                IEnumerable<ZipEntry> attachmentEntries = zipFile.Entries.Where(a => (!a.IsDirectory) && a.FileName.Contains(channel.Name) && a.FileName.Contains($@"-{new ExportedDevice { Sequence = device.Sequence, DeviceDisplayName = device.DeviceDisplayName }.FileName}/"));
                foreach (ZipEntry entry in attachmentEntries)
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        entry.Extract(ms);
                        ms.Position = 0;
                        Attachment attachment = new Attachment();
                        // SetFromStream takes the bare file name. The existence check below uses
                        // the attachment's hash key.
                        attachment.SetFromStream(Path.GetFileName(entry.FileName), ms);

                        IChannelServiceClient client = proxy as IChannelServiceClient;
                        if (client != null)
                        {
                            // An attachment already stored under this hash key is not uploaded
                            // again, but it is still returned, so the device gets linked to it.
                            if (await client.HasAttachmentAsync(attachment.AttachmentHashKey) == false)
                            {
                                await client.SaveAttachmentAsync(attachment);
                            }
                        }
                        else
                        {
                            if (!proxy.HasAttachment(attachment.AttachmentHashKey))
                            {
                                proxy.SaveAttachment(attachment);
                            }
                        }


                        // The attachment is cached locally whether or not it was uploaded.
                        AssemblyResolver.Instance.CacheAttachment(attachment);
                        ret.Add(attachment);
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Extracts the DLLs of one device's folder into the system temp folder, builds an
        /// AssemblyFile from each, caches it through AssemblyResolver and returns the list. The
        /// list is empty when the folder holds no DLLs.
        /// </summary>
        public static List<AssemblyFile> ImportDeviceAssemblies(Channel channel, Device device, string file,
            string password)
        {
            List<AssemblyFile> ret = new List<AssemblyFile>();
            using (ZipFile zipFile = ZipFile.Read(@file))
            {
                if (!string.IsNullOrEmpty(password))
                {
                    zipFile.Password = password;
                }

                // Device assemblies share their folder with the device's attachments, so only the
                // DLLs in it are read as assemblies.
                IEnumerable<ZipEntry> assemblyEntries =
                    zipFile.Entries.Where(a => (!a.IsDirectory) && a.FileName.EndsWith(@".dll", StringComparison.OrdinalIgnoreCase) &&
                        a.FileName.Contains(channel.Name) &&
                        a.FileName.Contains($@"-{new ExportedDevice { Sequence = device.Sequence, DeviceDisplayName = device.DeviceDisplayName }.FileName}/"));

                foreach (ZipEntry entry in assemblyEntries)
                {
                    // Files go straight into the temp root under their own names, replace any file
                    // of the same name there, and are not deleted afterwards.
                    string tempDirect = Path.GetTempPath();
                    string assemblyFileName = Path.GetFileName(entry.FileName);
                    if (assemblyFileName == null)
                    {
                        continue;
                    }

                    string assemblyFileFullPath = Path.Combine(tempDirect, assemblyFileName);
                    using (FileStream ms = new FileStream(assemblyFileFullPath, FileMode.Create, FileAccess.Write))
                    {
                        entry.Extract(ms);
                    }

                    // The true argument is passed through to AssemblyFile.CreateFrom, as the other
                    // overload also does.
                    AssemblyFile assemblyFile = AssemblyFile.CreateFrom(assemblyFileFullPath, true);
                    ret.Add(assemblyFile);
                    AssemblyResolver.Instance.CacheAssembly(assemblyFile);
                }
            }

            return ret;
        }

        /// <summary>
        /// Groups the archive's DLLs by folder and calls action once for each folder that holds at
        /// least one DLL. Folders come from the directory entries; when the archive has none, they
        /// come from the parent paths of its entries. An archive with neither is logged and
        /// ignored.
        /// </summary>
        public static void ImportDeviceAssemblies(Action<List<AssemblyFile>> action, string file, string password)
        {
            using (ZipFile zipFile = ZipFile.Read(@file))
            {
                if (!string.IsNullOrEmpty(password))
                {
                    zipFile.Password = password;
                }

                IEnumerable<string> directoryEntries =
                    zipFile.Entries.Where(a => a.IsDirectory).Select(a => a.FileName);

                List<string> dirs = directoryEntries.ToList();
                // Archives written without explicit directory entries still carry folder paths in
                // their file names, and each such path is collected once.
                if (!dirs.Any())
                {
                    foreach (ZipEntry entry in zipFile.Entries)
                    {
                        string dir = Path.GetDirectoryName(entry.FileName);
                        if (!string.IsNullOrWhiteSpace(dir) && !dirs.Contains(dir))
                        {
                            dirs.Add(dir);
                        }
                    }
                }

                if (!dirs.Any())
                {
                    Logger.ErrorFormat(5697, Resources.msgfImportExceptionPluginAssemblyNotFound, file);
                    return;
                }

                foreach (string dir in dirs)
                {
                    // StartsWith matches by prefix, so a parent folder's batch also includes the
                    // DLLs in its subfolders. The .dll test here is case-sensitive.
                    List<ZipEntry> entries = zipFile.Entries.Where(a => (!a.IsDirectory) && a.FileName.StartsWith(dir) && a.FileName.EndsWith(@".dll"))
                        .ToList();

                    if (!entries.Any(a => a.FileName.EndsWith(@".dll")))
                    {
                        continue;
                    }

                    // Each batch gets its own GUID-named temp folder, so same-named DLLs from
                    // different archive folders do not overwrite each other.
                    string tempDirect = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
                    Directory.CreateDirectory(tempDirect);

                    List<AssemblyFile> ret = new List<AssemblyFile>();
                    foreach (ZipEntry entry in entries)
                    {
                        string assemblyFileName = Path.GetFileName(entry.FileName);
                        string assemblyFileFullPath = Path.Combine(tempDirect, assemblyFileName);

                        using (FileStream ms = new FileStream(assemblyFileFullPath, FileMode.Create, FileAccess.Write))
                        {
                            entry.Extract(ms);
                        }

                        AssemblyFile assemblyFile = AssemblyFile.CreateFrom(assemblyFileFullPath, true);
                        ret.Add(assemblyFile);
                        AssemblyResolver.Instance.CacheAssembly(assemblyFile);
                    }

                    if (ret.Count > 0)
                    {
                        // action runs while the extracted files still exist, and they are deleted
                        // right after it returns, so it must finish with them before returning.
                        action(ret);
                    }

                    // The recursive delete removes the batch's whole temp folder. The cached
                    // copies made through AssemblyResolver are what remain.
                    Directory.Delete(tempDirect, true);
                }
            }
        }

        // Read the zip file and import the file names and auto configure transferred state.
        // Supports scanning for .cgmz
        public static IEnumerable<Channel> ParseZipFile(ref StringBuilder errors, string zipFilePath, string password, List<Plugin> deviceDefinitions)
        {
            // Throws when the file does not exist. Otherwise each .cgmz entry becomes a Channel
            // with plugins bound from deviceDefinitions, and entries that fail are listed in
            // errors and skipped.
            if (errors == null)
            {
                errors = new StringBuilder();
            }

            if (!File.Exists(zipFilePath))
            {
                throw new Exception(string.Format(Resources.msgfExceptionInvalidZippedEquipmentConfigurationFile, zipFilePath));
            }

            List<Channel> ret = new List<Channel>();
            using (ZipFile zipFile = ZipFile.Read(@zipFilePath))
            {
                // Channels with Sequence 0 and no CreatedDateTime get 1, 2, 3 in archive order.
                // With entries A (sequence 0, no date), B (sequence 5) and C (sequence 0, no
                // date), A gets 1 and C gets 2, and the result is A, C, B.
                int counter = 0;
                foreach (ZipEntry entry in zipFile.Where(a => a.FileName.EndsWith(".cgmz", StringComparison.InvariantCultureIgnoreCase)))
                {
                    try
                    {
                        Channel channel = ExtractChannelFromFile(ref errors, zipFile, entry.FileName, deviceDefinitions,
                            password);
                        // A zero sequence paired with a set creation time is kept as 0, so such a
                        // channel sorts ahead of the renumbered ones.
                        if (channel.Sequence == 0 && channel.CreatedDateTime == DateTime.MinValue)
                        {
                            channel.Sequence = ++counter;
                        }
                        ret.Add(channel);
                    }
                    catch (Exception ex)
                    {
                        errors.AppendFormat(Resources.msgfExceptionLoadingZippedEquipmentConfigurationFile, entry,
                            ex.Message);
                    }
                }
            }

            // Ties on Sequence are broken by CreatedDateTime.
            return ret.OrderBy(a => a.Sequence).ThenBy(a=>a.CreatedDateTime).ToList();
        }

        /// <summary>
        /// Lists channel descriptions without building Channel objects or resolving plugins,
        /// passing no password. A missing file throws, and failing entries are listed in errors.
        /// Results are sorted like the other overload, but nothing is renumbered.
        /// </summary>
        public static IEnumerable<ExportedChannel> ParseZipFile(ref StringBuilder errors, string zipFilePath)
        {
            if (errors == null)
            {
                errors = new StringBuilder();
            }

            if (!File.Exists(zipFilePath))
            {
                throw new Exception(string.Format(Resources.msgfExceptionInvalidZippedEquipmentConfigurationFile, zipFilePath));
            }

            List<ExportedChannel> ret = new List<ExportedChannel>();
            using (ZipFile zipFile = ZipFile.Read(@zipFilePath))
            {
                IEnumerable<ZipEntry> scanFiles = zipFile.Where(a =>
                    a.FileName.EndsWith(".cgmz", StringComparison.InvariantCultureIgnoreCase));
                foreach (ZipEntry entry in scanFiles)
                {
                    try
                    {
                        ExportedChannel exportedChannel = ExtractExportChannelFromFile(ref errors, zipFile,
                            entry.FileName,
                            string.Empty);
                        // The name is taken from the entry's file name, the same way
                        // ExtractChannelFromFile names channels.
                        exportedChannel.Name = Path.GetFileNameWithoutExtension(entry.FileName);

                        ret.Add(exportedChannel);
                    }
                    catch (Exception ex)
                    {
                        errors.AppendFormat(Resources.msgfExceptionLoadingZippedEquipmentConfigurationFile, entry,
                            ex.Message);
                    }
                }
            }

            return ret.OrderBy(a => a.Sequence).ThenBy(a => a.CreatedDateTime).ToList();
        }

        /// <summary>
        /// Extracts the DLLs stored under "$defs\" into a new temp tree and scans each resulting
        /// folder for plugins, giving one PluginScannerResult per folder. rootExtractPath returns
        /// the root of that tree, so the caller can use or remove the files afterwards.
        /// </summary>
        public static List<PluginScannerResult> ParseCustomDevices(string zipFilePath, string password, out string rootExtractPath)
        {
            // The folder name is borrowed from a temp file. Path.GetTempFileName creates that
            // empty file on disk, and only its name without extension is reused here.
            rootExtractPath = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(Path.GetTempFileName()));
            List<PluginScannerResult> ret = new List<PluginScannerResult>();
            List<string> dirList = new List<string>();
            using (ZipFile zipFile = ZipFile.Read(@zipFilePath))
            {
                if (!string.IsNullOrWhiteSpace(password))
                {
                    zipFile.Password = password;
                }

                // The .dll ending and the literal "$defs\" prefix are both tested
                // case-insensitively.
                foreach (ZipEntry entry in zipFile.Where(a =>
                    a.FileName.EndsWith(@".dll", StringComparison.InvariantCultureIgnoreCase) && a.FileName.StartsWith(@"$defs\", StringComparison.InvariantCultureIgnoreCase)))
                {
                    string subDir = Path.GetDirectoryName(entry.FileName);
                    if (subDir == null)
                    {
                        continue;
                    }

                    // The first 11 characters of the entry's folder are dropped, and the rest
                    // becomes the subfolder under rootExtractPath.
                    string newDir = subDir.Substring(11);
                    string fullDir = Path.Combine(rootExtractPath, newDir);
                    // An entry whose folder resolves outside rootExtractPath, for example through
                    // ".." parts, is skipped without an error.
                    if (!IsWithinDirectory(rootExtractPath, fullDir))
                    {
                        continue;
                    }

                    if (!Directory.Exists(fullDir))
                    {
                        Directory.CreateDirectory(fullDir);
                    }

                    // Each folder is recorded once, so it is scanned once even when it holds
                    // several DLLs.
                    if (dirList.All(a => string.Compare(a, fullDir, StringComparison.InvariantCultureIgnoreCase) != 0))
                    {
                        dirList.Add(fullDir);
                    }

                    string fileOnly = Path.GetFileName(entry.FileName);
                    if (fileOnly == null)
                    {
                        continue;
                    }

                    // FileMode.Create replaces an existing file of the same name.
                    using (FileStream ms = new FileStream(Path.Combine(fullDir, fileOnly), FileMode.Create, FileAccess.Write))
                    {
                        entry.Extract(ms);
                    }
                }
            }

            // Scanning runs after the archive is closed and covers every file in each recorded
            // folder.
            dirList.ForEach(a =>
            {
                ret.Add(PluginScanner.GetPlugins(Directory.GetFiles(a).ToList(), true, true, false, false));
            });
            return ret;
        }

        /// <summary>
        /// Tests whether path is baseDirectory itself or lies beneath it, after both are made
        /// absolute and stripped of trailing separators. The comparison ignores case and requires a
        /// separator after the base. With base "C:\T\x", "C:\T\x\a" is inside, but "C:\T\x2" is
        /// not.
        /// </summary>
        private static bool IsWithinDirectory(string baseDirectory, string path)
        {
            string basePath = Path.GetFullPath(baseDirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string fullPath = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            return string.Equals(fullPath, basePath, StringComparison.OrdinalIgnoreCase)
                || fullPath.StartsWith(basePath + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Replacement class and assembly names for one PluginRedirects entry. On import,
        /// AssemblyName is parsed as an assembly-qualified type string, or used as it is if parsing
        /// fails.
        /// </summary>
        private class PluginRedirect
        {
            public string PluginClassName { get; set; }

            public string AssemblyName { get; set; }
        }
    }
}
