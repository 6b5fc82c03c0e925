/*
 * Stores plugin assemblies and plugin records in the database through Entity Framework and reads
 * them back. Lookups find assembly files by name and version, optionally leaving out their byte
 * payload. Importing writes assemblies to a temporary folder, scans them for plugin definitions,
 * saves the assembly rows, and then links them to new or updated plugin rows, optionally moving
 * devices to the new plugin version. Most public methods open their own short-lived AlroraContext;
 * GetLatestPlugin uses the caller's, and imports are serialized by a lock held on the instance.
 * Plugins are deleted softly, by setting IsDeleted, and only when they are user plugins that no
 * live device on a live channel uses.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Entity;
using Alrora.Share.Logger;
using Device = Alrora.Share.Entity.Device;
using Plugin = Alrora.Share.Entity.Plugin;

namespace Alrora.DataLayer
{
    public class PluginMethods
    {
        private static readonly ILogger Logger = LogManager.GetLogger("PluginMethods");

        public static readonly PluginMethods Instance = new PluginMethods();

        /// <summary>
        /// Selects every AssemblyFile column but puts null in place of CompressedFileBytes, so rows
        /// load without the file payload. Callers append JOIN or WHERE text after the trailing
        /// alias "a", so this string must keep ending with the table alias.
        /// </summary>
        private const string m_AssemblyTableNullCompressedBytes = @"SELECT a.AssemblyFileKey, a.Name, a.AssemblyVersion, a.AssemblyNameString, a.FileVersion, a.BuildDateTime, a.IsDevice, a.ProductName, a.CompanyName, a.Comments, a.CompressionTypeCode, null as CompressedFileBytes, a.CompressedSize, a.UncompressedSize, a.Rowversion, a.CreatedDateTime FROM AssemblyFile a";

        /// <summary>
        /// Held for the whole of ImportPlugins, so at most one import runs at a time on an
        /// instance.
        /// </summary>
        private readonly object m_SyncRoot = new object();

        protected PluginMethods()
        {
        }

        private AssemblyName FindClosestMatching(AlroraContext context, AssemblyName assemblyName)
        {
            List<string> versions = (from a in context.AssemblyFiles where a.Name == assemblyName.Name select a.AssemblyVersion).ToList();
            if (versions.Count == 0)
                return null;
            List<Version> assemblyVersions = new List<Version>(versions.Count);
            foreach (string s in versions)
            {
                try
                {
                    assemblyVersions.Add(new Version(s));
                }
                catch
                {
                    Logger.ErrorFormat(5193, "Could not interpret version string {0}", s);
                }
            }
            Version max = assemblyVersions.Max();
            AssemblyName closestMatching = (AssemblyName)assemblyName.Clone();
            closestMatching.Version = max;
            return closestMatching;
        }

        /// <summary>
        /// Looks up each full assembly name by exact name and version string. Names with no match
        /// are skipped, so the result can be shorter than the input, though it keeps the input
        /// order. Without file bytes, rows come through the null-bytes query and not through LINQ.
        /// </summary>
        public IList<AssemblyFile> GetAssemblyFiles(IList<string> assemblyNameStrings, bool includeFileBytes)
        {
            List<AssemblyFile> response = new List<AssemblyFile>();
            using (var context = new AlroraContext())
            {
                foreach (string assemblyNameString in assemblyNameStrings)
                {
                    AssemblyName assemblyName = new AssemblyName(assemblyNameString);
                    // A name given without a version is compared against the empty string, so it
                    // matches only rows whose stored AssemblyVersion is empty.
                    string version = assemblyName.Version == null ? string.Empty : assemblyName.Version.ToString();
                    AssemblyFile assemblyFile = includeFileBytes
                        ? (from a in context.AssemblyFiles where a.Name == assemblyName.Name && a.AssemblyVersion == version select a).FirstOrDefault()
                        : GetAssemblyFileNoData(context, assemblyName.Name, version);
                    
                    if (assemblyFile != null)
                    {
                        response.Add(assemblyFile);

                    }
                }
                return response;
            }
        }

        /// <summary>
        /// Returns the union of live devices on live channels that link to the assembly directly
        /// through DeviceAssemblyFile, or through their plugin's PluginAssemblyFile links. The
        /// second half compares the version against the plugin's AssemblyVersion. UNION removes
        /// device keys found both ways. The name string must carry a version, because
        /// Version.ToString is called on it.
        /// </summary>
        public List<Guid> GetDevicesReferencedByAssemblyName(string assemblyNameString)
        {
            AssemblyName assemblyName = new AssemblyName(assemblyNameString);

            using (var context = new AlroraContext())
            {
                return
                    context.Database.SqlQuery<Guid>(
                        @"select d.DeviceKey from AssemblyFile a
join DeviceAssemblyFile da on da.AssemblyFileKey = a.AssemblyFileKey
join Device d on da.DeviceKey = d.DeviceKey
join Channel c on c.ChannelKey = d.ChannelKey
where a.Name = {0} AND a.AssemblyVersion = {1} AND d.IsDeleted=0 AND c.IsDeleted = 0
union
select d.DeviceKey from AssemblyFile a
join PluginAssemblyFile pa on pa.AssemblyFileKey = a.AssemblyFileKey
join Plugin p on p.PluginKey = pa.PluginKey
join Plugin dd on dd.PluginKey = p.PluginKey
join Device d on d.PluginKey = dd.PluginKey
join Channel c on c.ChannelKey = d.ChannelKey
where a.Name = {0} AND p.AssemblyVersion = {1}
 AND d.IsDeleted=0 AND c.IsDeleted = 0",
                        assemblyName.Name, assemblyName.Version.ToString()).ToList();
            }
        }


        /// <summary>
        /// Searches server cache for requested assemblies
        /// </summary>
        /// <param name="assemblyNameString"></param>
        /// <param name="closestMatching"></param>
        /// <returns></returns>
        public AssemblyFile GetAssembly(string assemblyNameString, out AssemblyName closestMatching)
        {
            // Stays null whenever an exact match is returned.
            closestMatching = null;
            using (AlroraContext context = new AlroraContext())
            {
                AssemblyName assemblyName = new AssemblyName(assemblyNameString);
                string versionString = assemblyName.Version == null ? string.Empty : assemblyName.Version.ToString();
                AssemblyFile assemblyFile =
                    (from a in context.AssemblyFiles where a.Name == assemblyName.Name && a.AssemblyVersion == versionString select a).FirstOrDefault();

                if (assemblyFile != null)
                    return assemblyFile;

                // Only on a miss does the caller get a hint: the same name with the highest stored
                // version, or null when nothing by that name is stored.
                closestMatching = FindClosestMatching(context, assemblyName);
                return null;
            }
        }

        /// <summary>
        /// With bytes, the plugin's files come from the Plugins navigation filter; without bytes,
        /// they come from the untracked null-bytes SQL join.
        /// </summary>
        public List<AssemblyFile> GetPluginAssemblyFiles(Guid pluginKey, bool includeFileBytes)
        {
            using (var context = new AlroraContext())
            {
                if (includeFileBytes)
                    return (from a in context.AssemblyFiles where a.Plugins.Any(p => p.PluginKey == pluginKey) select a).ToList();
                return GetPluginAssemblyFilesNoData(context, pluginKey, false);
            }
        }

        /// <summary>
        /// Writes each assembly into a fresh random folder under the resolver's temp directory,
        /// scans the folder for plugin definitions, and saves the scanned assembly files. It then
        /// creates or updates one plugin row per definition and links it to exactly the assemblies
        /// of this import. It returns the plugin rows with their assembly collections emptied. The
        /// temp folder is removed on every path.
        /// </summary>
        public IList<Plugin> ImportPlugins(IList<AssemblyFile> assemblies, bool runInSeparateAppDomain,
            bool updateDevicesToThisVersion = false)
        {
            lock (m_SyncRoot)
            {
                Logger.Debug("Starting to import device definitions");
                DirectoryInfo tempDir = Directory.CreateDirectory(Path.Combine(AssemblyResolver.TempDirectory, Path.GetRandomFileName()));
                try
                {
                    List<string> filesToScan = new List<string>();

                    foreach (AssemblyFile assemblyFile in assemblies)
                    {
                        // Path.GetFileName strips any directory part, so every file lands directly
                        // in the temp folder. It returns null for a null name, which the check
                        // below then rejects.
                        assemblyFile.Path = Path.GetFileName(assemblyFile.FileName);
                        if (string.IsNullOrEmpty(assemblyFile.FileName))
                            throw new Exception("Attempt to import Assembly with no FileName");
                        if (assemblyFile.CompressedFileBytes == null)
                            throw new Exception(string.Format("Attempt to import Assembly {0} with no FileBytes", assemblyFile.FileName));
                        string path = Path.Combine(tempDir.FullName, assemblyFile.Path);

                        // Writes what GetFileBytes returns; files with the same file name
                        // overwrite one another in the folder.
                        File.WriteAllBytes(path, assemblyFile.GetFileBytes());
                        filesToScan.Add(path);
                    }
                    PluginScannerResult plugins = PluginScanner.GetPlugins(filesToScan, true, runInSeparateAppDomain, false, false);
                    // Scanner errors are reported only when no definition was found, numbered from
                    // 1 and separated by blank lines. When at least one definition exists, the
                    // errors are ignored.
                    if (plugins.Definitions.Count == 0 && plugins.Errors.Count > 0)
                    {
                        StringBuilder errors = new StringBuilder();
                        for (int i = 0; i < plugins.Errors.Count; i++)
                        {
                            string error = plugins.Errors[i];
                            errors.AppendFormat("({0}) Error {1}\n\n", i + 1, error);
                        }
                        throw new Exception(errors.ToString());
                    }
                    if (plugins.Definitions.Count == 0)
                        throw new Exception("No Plugin devices found in imported assemblies.");
                    Logger.Debug("ImportPlugins - storing device plugin");
                    // Saves the scanned assembly files first, in their own context. The returned
                    // entities are attached below, so linking them to plugins adds link rows
                    // instead of inserting the assemblies again.
                    List<AssemblyFile> newAssemblyFilesToImport = AddOrUpdatePluginAssemblyFiles(plugins.AssemblyFiles);
                    DateTime utcNow = DateTime.UtcNow;
                    var changedPlugins = new  List<Plugin>();

                    using (var context = new AlroraContext())
                    {
                        newAssemblyFilesToImport.ForEach(a => context.AssemblyFiles.Attach(a));

                        foreach (Plugin plugin in plugins.Definitions)
                        {
                            // Plugins are matched on class name and version together, so a new
                            // version of a known class produces a new plugin row and not an
                            // update.
                            Plugin dbPlugin = context.Plugins.Include(p => p.AssemblyFiles).FirstOrDefault(d => d.PluginClassName == plugin.PluginClassName && d.AssemblyVersion == plugin.AssemblyVersion);

                            if (dbPlugin == null)
                            {
                                dbPlugin = new Plugin
                                {
                                    PluginKey = Guid.NewGuid(),
                                    PluginClassName = plugin.PluginClassName,
                                    AssemblyVersion = plugin.AssemblyVersion,
                                    CreatedDateTime = utcNow,
                                    ModifiedDateTime = utcNow,
                                };
                                context.Plugins.Add(dbPlugin);
                            }
                            else
                            {
                                // For an existing plugin, links to assemblies outside this import
                                // are marked Deleted. Only the link is removed, not the assembly
                                // row. ToList copies the collection because changing the
                                // relationship state alters it during the loop.
                                foreach (AssemblyFile dbAssemblyFile in dbPlugin.AssemblyFiles.ToList())
                                {
                                    // Names compare case-insensitively and versions exactly; the
                                    // same rule is used when adding links below.
                                    if (!newAssemblyFilesToImport.Any(a => String.Compare(a.Name, dbAssemblyFile.Name, StringComparison.OrdinalIgnoreCase) == 0
                                            && a.AssemblyVersion == dbAssemblyFile.AssemblyVersion))
                                        context.ObjectContext.ObjectStateManager.ChangeRelationshipState(dbPlugin, dbAssemblyFile,
                                            p => p.AssemblyFiles, EntityState.Deleted);
                                }
                            }
                            dbPlugin.UpdateFrom(plugin);

                            // Adds each missing link, and ModifiedDateTime moves only when a link
                            // was actually added.
                            foreach (AssemblyFile assemblyFile in newAssemblyFilesToImport)
                            {
                                if (!dbPlugin.AssemblyFiles.Any(a => String.Compare(a.Name, assemblyFile.Name, StringComparison.OrdinalIgnoreCase) == 0
                                            && a.AssemblyVersion == assemblyFile.AssemblyVersion))
                                {
                                    dbPlugin.AssemblyFiles.Add(assemblyFile);
                                    dbPlugin.ModifiedDateTime = utcNow;
                                }
                            }
                            changedPlugins.Add(dbPlugin);
                        }

                        // The change summary leaves out ChangeTracking entities. Failures while
                        // summarizing are logged and swallowed, so debug logging can never stop
                        // the save.
                        if (Logger.IsDebugEnabled)
                        {
                            try
                            {
                                var modified = context.ObjectContext.ObjectStateManager.GetObjectStateEntries(EntityState.Modified |
                                                                EntityState.Added | EntityState.Deleted)
                                                        .Where(i => i.Entity != null &&
                                                                    ObjectContext.GetObjectType(i.Entity.GetType()) != typeof(ChangeTracking)).ToList();
                                Logger.DebugFormat("Plugins: {0}. Summary {1}", plugins.Definitions.Select(d => d.PluginClassName).Stringify(", "), modified.SummarizeChanges(true));
                            }
                            catch (Exception x)
                            {
                                Logger.ErrorFormat(5386, "Error summarizing Update Channel Changes {0}", x.GetExceptionChain(false));
                            }
                        }
                        // One save stores all plugin rows and link changes together; it must come
                        // before the raw updates below, which rely on the plugin keys being in the
                        // database.
                        context.SaveChanges();

                        if (updateDevicesToThisVersion)
                        {
                            // update devices to newest version
                            foreach (Plugin plugin in changedPlugins)
                            {
                                // Points every device whose current plugin has the same class name
                                // but a different key at this plugin. ExecuteSqlCommand runs at
                                // once, outside the change tracker.
                                context.Database.ExecuteSqlCommand(
                                    "UPDATE d SET d.PluginKey = {0} FROM Plugin p join Device d on d.PluginKey = p.PluginKey where p.pluginKey != {0} AND p.PluginClassName = {1}",
                                    plugin.PluginKey, plugin.PluginClassName);

                                // Raises ConfigurationVersion by one, with a server UTC timestamp,
                                // for each channel that has a device on this plugin.
                                context.Database.ExecuteSqlCommand(
                                    "UPDATE c SET c.ConfigurationVersion = c.ConfigurationVersion + 1, c.ConfigurationModifiedDateTime = SYSUTCDATETIME() FROM Channel c join Device d on d.ChannelKey= c.ChannelKey join Plugin p on p.PluginKey = d.PluginKey where p.pluginKey = {0}",
                                    plugin.PluginKey);
                            }
                        }
                    }
                    Logger.Debug("ImportPlugins - Finished storing device plugin");
                    // remove the assemblies because they are not necessary until the device is talking through a channel host or for reading or writing registry.
                    changedPlugins.ForEach(d => d.AssemblyFiles.Clear());
                    return changedPlugins;
                }
                catch (Exception x)
                {
                    // An exception with an inner exception is replaced by a plain Exception whose
                    // message is the inner exception's full ToString text, so the outer message
                    // and the exception type are lost. Others are rethrown unchanged.
                    if (x.InnerException != null)
                        throw new Exception(x.InnerException.ToString());
                    throw;
                }
                finally
                {
                    // If we used this dir for deviceplugins, other files could be locked because assemblies are asked to be used in separate app domain
                    Delete(tempDir);
                }
            }
        }

        /// <summary>
        /// For each scanned file, looks up the stored row by name and version without bytes. New
        /// files are added as clones, so the scanner's own objects stay untracked. When a stored
        /// row has a Rowversion and CollidesWith reports a clash, its content fields are
        /// overwritten from the scan and the file is passed to AssemblyResolver.RenameToOld.
        /// Otherwise the stored row, whose loaded bytes are null, is kept as it is; it stays
        /// attached as unchanged, so the null payload is not written back. The returned entities
        /// are the saved rows.
        /// </summary>
        private List<AssemblyFile> AddOrUpdatePluginAssemblyFiles(IEnumerable<AssemblyFile> assemblyFiles)
        {
            using (var context = new AlroraContext())
            {
                List<AssemblyFile> updated = new List<AssemblyFile>();
                foreach (AssemblyFile assemblyFile in assemblyFiles)
                {
                    AssemblyFile existingDbAssemblyFile = GetAssemblyFileNoData(context, assemblyFile.Name, assemblyFile.AssemblyVersion);

                    if (existingDbAssemblyFile == null)
                    {
                        existingDbAssemblyFile = assemblyFile.Clone();
                        context.AssemblyFiles.Add(existingDbAssemblyFile);
                    }
                    else
                    {
                        context.AssemblyFiles.Attach(existingDbAssemblyFile);
                    
                        if (existingDbAssemblyFile.Rowversion != null && existingDbAssemblyFile.CollidesWith(assemblyFile))
                        {
                            existingDbAssemblyFile.FileVersion = assemblyFile.FileVersion;
                            existingDbAssemblyFile.BuildDateTime = assemblyFile.BuildDateTime;
                            existingDbAssemblyFile.CompressedFileBytes = assemblyFile.CompressedFileBytes;
                            existingDbAssemblyFile.CompressionTypeCode = assemblyFile.CompressionTypeCode;
                            existingDbAssemblyFile.CreatedDateTime = assemblyFile.CreatedDateTime;
                            AssemblyResolver.RenameToOld(assemblyFile);
                            Logger.WarnFormat(5328, "{0}.{1} (FileVersion = {2}) is now current in the assembly cache",
                                assemblyFile.Name, assemblyFile.AssemblyVersion, assemblyFile.FileVersion);
                        }
                    }
                    updated.Add(existingDbAssemblyFile);
                }
                context.SaveChanges();
                return updated;
            }
        }

        /// <summary>
        /// Deletes the folder recursively and swallows any error, such as files still held by the
        /// scan, so cleanup never replaces the import's own result or exception.
        /// </summary>
        [DebuggerStepThrough]
        private void Delete(DirectoryInfo dir)
        {
            try
            {
                dir.Delete(true);
            }
            catch
            {}
        }

        /// <summary>
        /// Returns every assembly row linked to at least one device or plugin, without bytes and
        /// without change tracking.
        /// </summary>
        public List<AssemblyFile> GetReferencedAssemblyFiles()
        {
            using (var context = new AlroraContext())
            {
                return context.Database.SqlQuery<AssemblyFile>(m_AssemblyTableNullCompressedBytes +
                    @"
WHERE AssemblyFileKey in
(SELECT DISTINCT AssemblyFileKey
FROM(
SELECT DISTINCT(AssemblyFileKey) from DeviceAssemblyFile
UNION
SELECT DISTINCT(AssemblyFileKey) from PluginAssemblyFile) T1)").ToList();
            }
        }

        /// <summary>
        /// Deletes the rows linked to neither devices nor plugins, which is the complement of the
        /// set above, and returns the number of rows the statement affected.
        /// </summary>
        private int DeleteUnReferencedAssemblyFiles(AlroraContext context)
        {
            return context.Database.ExecuteSqlCommand(
                @"DELETE FROM AssemblyFile
WHERE AssemblyFileKey NOT in
(SELECT DISTINCT AssemblyFileKey
FROM(
SELECT DISTINCT(AssemblyFileKey) from DeviceAssemblyFile
UNION
SELECT DISTINCT(AssemblyFileKey) from PluginAssemblyFile) T1)");
        }

        /// <summary>
        /// When attachToContext is false, Database.SqlQuery returns untracked entities; when it is
        /// true, DbSet.SqlQuery returns entities the context tracks. Both load the byte column as
        /// null.
        /// </summary>
        private List<AssemblyFile> GetPluginAssemblyFilesNoData(AlroraContext context, Guid pluginKey, bool attachToContext)
        {
            if (attachToContext == false)
                return context.Database.SqlQuery<AssemblyFile>(m_AssemblyTableNullCompressedBytes + @"
JOIN PluginAssemblyFile pa on pa.AssemblyFileKey = a.AssemblyFileKey
WHERE pa.PluginKey = {0}", pluginKey).ToList();

            return context.AssemblyFiles.SqlQuery(m_AssemblyTableNullCompressedBytes + @"
JOIN PluginAssemblyFile pa on pa.AssemblyFileKey = a.AssemblyFileKey
WHERE pa.PluginKey = {0}", pluginKey).ToList();
        }

        /// <summary>
        /// Name and version are sent as parameters; the result is the first match, tracked by the
        /// context, or null.
        /// </summary>
        private AssemblyFile GetAssemblyFileNoData(AlroraContext context, string name, string version)
        {
            return
                context.AssemblyFiles.SqlQuery(
                    m_AssemblyTableNullCompressedBytes + @"
WHERE Name = {0} AND {1} = AssemblyVersion", name, version).FirstOrDefault();
        }

        // Assumes this was just inserted from a plugin scan.
        public Plugin GetOrCreatePlugin(Plugin plugin)
        {
            // Finds or creates a plugin row, copies the given plugin's data onto it with
            // UpdateFrom, and saves.
            using (var context = new AlroraContext())
            {
                // User plugins are matched by class name and version; the others by class name
                // alone, so a non-user class keeps one row across versions.
                Plugin dbPlugin = (plugin.IsUserPlugin ?
                    context.Plugins.FirstOrDefault(d => d.PluginClassName == plugin.PluginClassName && d.AssemblyVersion == plugin.AssemblyVersion)
                     : context.Plugins.FirstOrDefault(d => d.PluginClassName == plugin.PluginClassName));

                if (dbPlugin == null)
                {
                    DateTime utcNow = DateTime.UtcNow;
                    // Unlike in ImportPlugins, AssemblyVersion is not set in this initializer.
                    dbPlugin = new Plugin
                    {
                        PluginKey = Guid.NewGuid(),
                        PluginClassName = plugin.PluginClassName,
                        CreatedDateTime = utcNow,
                        ModifiedDateTime = utcNow,
                    };
                    context.Plugins.Add(dbPlugin);
                }
                dbPlugin.UpdateFrom(plugin);
                context.SaveChanges();
                return dbPlugin;
            }
        }


        /// <summary>
        /// Loads every row of the class, deleted ones included, then sorts in memory by
        /// AssemblyName.Version and takes the highest. Throws when no row exists; the result is
        /// tracked by the caller's context.
        /// </summary>
        public Plugin GetLatestPlugin(AlroraContext context, string pluginClassName)
        {
            Plugin plugin = context.Plugins.Where(d => d.PluginClassName == pluginClassName).ToList().OrderByDescending(p => p.AssemblyName.Version).FirstOrDefault();
            if (plugin == null)
                throw new Exception($"Plugin for {pluginClassName} not found");
            return plugin;
        }

        /// <summary>
        /// For each plugin to keep, soft-deletes the other non-deleted rows of the same class name,
        /// except those flagged ExcludeFromRemovalWhenUserAddsOrRemoves. A failure, for example a
        /// non-user or in-use row, is logged and ends that class's loop. Rows already deleted stay
        /// in the result, and the loop continues with the next class.
        /// </summary>
        public List<Plugin> RemoveUnusedPlugins(List<Plugin> restrictToPlugins)
        {
            List<Plugin> removed = new List<Plugin>();
            foreach (Plugin pluginToRemove in restrictToPlugins)
            {
                try
                {
                    using (var context = new AlroraContext())
                    {
                        foreach (Plugin plugin in context.Plugins.Where(d => d.PluginClassName == pluginToRemove.PluginClassName && d.PluginKey != pluginToRemove.PluginKey && ((d.PluginType & EPluginType.ExcludeFromRemovalWhenUserAddsOrRemoves) == 0) && !d.IsDeleted).ToList())
                        {
                            DeletePlugin(plugin.PluginKey);
                            removed.Add(plugin);
                        }
                    }
                }
                catch (Exception x)
                {
                    Logger.WarnFormat(5815, "Couldn't delete plugin '{0}' version {1}: {2}", pluginToRemove.PluginClassName, pluginToRemove.AssemblyVersion, x.GetExceptionChain(false));
                }
            }
            return removed;
        }

        // Only user added plugins can be deleted (then they can't be referenced by any physical devices)
        // Throws exeption if  
        //  1.  key doesn't exist 
        //  2.  if any physical devices are currently using the selected device.
        public Plugin DeletePlugin(Guid pluginKey)
        {
            Plugin plugin;
            using (var context = new AlroraContext())
            {
                plugin = context.Plugins.FirstOrDefault(d => d.PluginKey == pluginKey);
                if (plugin == null)
                    throw new Exception(string.Format("Could not delete device plugin (key = '{0}'), because it does not exist.", pluginKey));

                if (!plugin.IsUserPlugin)
                    throw new Exception(string.Format("Could not delete device plugin {0} (key = '{1}'), because it is not a user plugin.", plugin.PluginClassName, pluginKey));

                // Collects the names of channels with live devices on this plugin; the message
                // lists them one per line.
                List<string> channelNames = context.Devices.Where(d => d.PluginKey == pluginKey && !d.Channel.IsDeleted && !d.IsDeleted).Select(d => d.Channel.Name).ToList();
                if (channelNames.Count > 0)
                    throw new Exception(string.Format("Cannot delete definition because it is in use by the following channel(s):\n{0}", channelNames.Stringify("\n")));
                // The row is kept and only flagged, so lookups that filter on IsDeleted stop
                // returning it.
                plugin.IsDeleted = true;
                plugin.ModifiedDateTime = DateTime.UtcNow;
                context.SaveChanges();
                return plugin;
            }
        }

        /// <summary>
        /// Sets IsDisabled to the opposite of visible and saves; ModifiedDateTime is left
        /// unchanged. Throws when the key does not exist.
        /// </summary>
        public Plugin ChangePluginVisibility(Guid pluginKey, bool visible)
        {
            using (var context = new AlroraContext())
            {
                Plugin plugin = context.Plugins.FirstOrDefault(d => d.PluginKey == pluginKey); 

                if (plugin == null)
                    throw new Exception(string.Format("Could not change device definition (key = '{0}') visibility, because it does not exist.", pluginKey));

                plugin.IsDisabled = !visible;
                context.SaveChanges();
                return plugin;
            }
        }

        /// <summary>
        /// Returns rows that have the AlroraPlugin flag set, deleted ones included.
        /// </summary>
        public List<Plugin> GetAlroraPlugins()
        {
            using (var context = new AlroraContext())
            {
                return context.Plugins.Where(p => (p.PluginType & EPluginType.AlroraPlugin) == EPluginType.AlroraPlugin).ToList();
            }
        }

        /// <summary>
        /// A null or empty name returns every non-deleted plugin; otherwise, the non-deleted rows
        /// of that exact class name.
        /// </summary>
        public List<Plugin> GetPlugins(string pluginName = null)
        {
            using (var context = new AlroraContext())
            {
                return !String.IsNullOrEmpty(pluginName) ? context.Plugins.Where(p => p.PluginClassName == pluginName && ! p.IsDeleted).ToList() : context.Plugins.Where(p=>!p.IsDeleted).ToList();
            }
        }

        /// <summary>
        /// Accepts a single file, or a folder whose top-level files end in .eldetor or .zip in any
        /// case, or in ".nupkg" compared case-sensitively. A folder with no such files returns
        /// silently; a missing path throws.
        /// </summary>
        public void InstallPluginsFromFile(string targetPath, bool updateDevicesToThisVersion)
        {
            List<string> paths;
            if (File.Exists(targetPath))
            {
                paths = new List<string> {targetPath};
            }
            else if (Directory.Exists(targetPath))
            {
                paths = Directory.GetFiles(targetPath).Where(f => f.EndsWith(".eldetor", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".zip", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".nupkg")).ToList();
                if (!paths.Any())
                    return;
            }
            else
                throw new Exception(string.Format("File or Folder not found: {0}", targetPath));

            foreach (string path in paths)
            {

                // Imports each package separately, with ImportPlugins as the callback running the
                // scan in a separate app domain.
                ImportExport.ImportDeviceAssemblies(a => PluginMethods.Instance.ImportPlugins(a, true, updateDevicesToThisVersion), path, null);
            }
        }
    }
}
