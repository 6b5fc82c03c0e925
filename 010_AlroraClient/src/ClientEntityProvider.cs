/*
 * Serves plug-in assembly files to callers and caches the result per requested name, so each name
 * is resolved only once for the life of the provider. On a cache miss, it finds the calling
 * device's view model, picks the first plug-in on that device's server whose class name matches,
 * and asks the server's channel service for that plug-in's files. If no plug-in matches, an empty
 * list is stored instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Alrora.Share;
using Alrora.Share.Entity;

namespace Alrora.Client
{
    public class ClientEntityProvider : IEntityProvider
    {
        private readonly MainWindowVm m_Vm;
        /// <summary>
        /// Keys compare ignoring case, so "Foo" and "foo" share one entry. Entries are never
        /// removed.
        /// </summary>
        private readonly Dictionary<string, IList<AssemblyFile>> m_Dictionary = new Dictionary<string, IList<AssemblyFile>>(StringComparer.OrdinalIgnoreCase);

        public ClientEntityProvider(MainWindowVm vm)
        {
            m_Vm = vm;
        }

        public IList<AssemblyFile> GetPluginAssemblyFiles(string assemblyNameString, Guid? callingDeviceKey)
        {
            IList<AssemblyFile> result;
            // The lock also covers the remote fetch, so concurrent callers for any name wait here
            // rather than fetching the same files twice.
            lock (m_Dictionary)
            {
                if (!m_Dictionary.TryGetValue(assemblyNameString, out result))
                {
                    result = this.GetPluginAssemblyFilesInternal(assemblyNameString, callingDeviceKey);
                    m_Dictionary.Add(assemblyNameString, result);
                }
            }
            // The cached list is shared by every caller, so each call gets a read-only wrapper
            // over it.
            return new ReadOnlyCollection<AssemblyFile>(result);
        }

        private IList<AssemblyFile> GetPluginAssemblyFilesInternal(string pluginClassName, Guid? callingDeviceKey)
        {
            // This throws before anything is added to the cache, so a later call that supplies a
            // key can still fill the entry.
            if (!callingDeviceKey.HasValue)
            {
                string error = "Please provide the key of the calling device in the callingDeviceKey parameter.";
                throw new Exception(error);
            }

            DeviceVm deviceVm = m_Vm.FindDeviceVm(callingDeviceKey.Value);
            // The contract looks plug-in files up by plug-in key: the server's plug-in of that class.
            var plugin = deviceVm.Channel.Server.Plugins.FirstOrDefault(p => p.PluginClassName == pluginClassName);
            // This empty list is cached too, so a plug-in added to the server later stays
            // invisible under this name.
            if (plugin == null)
                return new List<AssemblyFile>();
            return ((IChannelService)deviceVm.Channel.Server.Proxy).GetPluginAssemblyFiles(plugin.PluginKey, false);
        }




    }
}
