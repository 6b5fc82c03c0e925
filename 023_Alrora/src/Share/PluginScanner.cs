using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Alrora.Core;
using Alrora.Share.Entity;

namespace Alrora.Share
{
    /// <summary>
    /// Reads plug-in assemblies: every assembly becomes an AssemblyFile, and every device class in
    /// them (an IDevice with DevicePluginAttribute) a DeviceDefinition. Problems are collected in the
    /// result's Errors instead of thrown.
    /// </summary>
    public class PluginScanner : MarshalByRefObject
    {
        private static readonly Type DeviceInterface = typeof(IDevice);
        private AssemblyResolverCallback m_ResolveCallback;

        /// <summary>
        /// In the scanner's application domain, assemblies that do not resolve otherwise are looked
        /// up through the callback (a path of a cached copy) and loaded from there.
        /// </summary>
        public void SetAssemblyResolveCallback(AssemblyResolverCallback callback)
        {
            if (m_ResolveCallback == null)
                AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
            m_ResolveCallback = callback;
        }

        /// <summary>
        /// The categories of a plug-in's configuration factory and its device image as PNG bytes
        /// (null when it has none).
        /// </summary>
        public Tuple<string[], byte[]> GetPluginCategoriesAndIcon(string assemblyNameString, string userInterfaceTypeName)
        {
            var assembly = Assembly.Load(new AssemblyName(assemblyNameString));
            var factoryType = assembly.GetType(userInterfaceTypeName, false) ?? Serialization.ResolveType(userInterfaceTypeName);
            var factory = (IConfigurationFactory)Activator.CreateInstance(factoryType);
            byte[] icon = null;
            var image = factory.DeviceImage;
            if (image != null)
            {
                var encoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
                encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(image));
                using (var stream = new MemoryStream())
                {
                    encoder.Save(stream);
                    icon = stream.ToArray();
                }
            }
            return Tuple.Create(factory.Categories, icon);
        }

        public override object InitializeLifetimeService()
        {
            // Lives as long as the application domain that hosts it.
            return null;
        }

        private Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            var path = m_ResolveCallback == null ? null : m_ResolveCallback.Resolve(new AssemblyResolveEventArgs(args.Name));
            return string.IsNullOrEmpty(path) ? null : Assembly.LoadFrom(path);
        }

        /// <param name="assemblyPaths">The assembly files to read.</param>
        /// <param name="includeFileBytes">Whether the AssemblyFiles carry the file contents.</param>
        /// <param name="runInSeparateAppDomain">Accepted for callers; the scan runs in this domain.</param>
        /// <param name="debug">Log each type found.</param>
        /// <param name="preScan">Only definitions are wanted; no file contents are read.</param>
        public static PluginScannerResult GetPlugins(List<string> assemblyPaths, bool includeFileBytes = true, bool runInSeparateAppDomain = false, bool debug = false, bool preScan = false)
        {
            var result = new PluginScannerResult();
            if (assemblyPaths.Count > 0)
                result.AssemblyDirectory = Path.GetDirectoryName(assemblyPaths[0]);

            foreach (var path in assemblyPaths.Where(p => p.EndsWith(".dll", StringComparison.OrdinalIgnoreCase) || p.EndsWith(".exe", StringComparison.OrdinalIgnoreCase)))
            {
                try
                {
                    if (!preScan)
                        result.AssemblyFiles.Add(AssemblyFile.CreateFrom(path, includeFileBytes));

                    var assembly = Assembly.LoadFrom(path);
                    Type[] types;
                    try
                    {
                        types = assembly.GetTypes();
                    }
                    catch (ReflectionTypeLoadException ex)
                    {
                        types = ex.Types.Where(t => t != null).ToArray();
                        result.Errors.AddRange(ex.LoaderExceptions.Select(e => string.Format("{0}: {1}", path, e.Message)));
                    }

                    foreach (var type in types.Where(t => t.IsClass && !t.IsAbstract && DeviceInterface.IsAssignableFrom(t)
                                                          && t.IsDefined(typeof(DevicePluginAttribute), true)))
                    {
                        var definition = DeviceDefinition.GetDefinition(type);
                        definition.FileName = path;
                        result.Definitions.Add(definition);
                        if (debug)
                            Logger.LogManager.GetLogger(typeof(PluginScanner)).DebugFormat("Plug-in {0} found in {1}", type.FullName, path);
                    }
                }
                catch (Exception ex)
                {
                    result.Errors.Add(string.Format("{0}: {1}", path, ex.GetExceptionChain(false)));
                }
            }
            return result;
        }

        public static Task<PluginScannerResult> GetPluginsAsync(List<string> assemblyPaths, bool includeFileBytes = true)
        {
            return Task.Run(() => GetPlugins(assemblyPaths, includeFileBytes));
        }

        /// <summary>The given assembly names with CodeBase set to where each assembly loads from.</summary>
        public static List<AssemblyName> GetAssemblyPaths(IEnumerable<AssemblyName> assemblyNames)
        {
            var result = new List<AssemblyName>();
            foreach (var name in assemblyNames)
            {
                try
                {
                    var assembly = Assembly.Load(name);
                    result.Add(new AssemblyName(assembly.FullName) { CodeBase = assembly.Location });
                }
                catch (Exception)
                {
                    // Names that do not load keep no path and are left out.
                }
            }
            return result;
        }
    }
}
