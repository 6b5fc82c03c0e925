using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Alrora.Core;

namespace Alrora.Share.Entity
{
    public partial class AssemblyFile
    {
        private List<Plugin> m_DeviceDefinitions;

        /// <summary>The device definitions a scan found in this assembly.</summary>
        public List<Plugin> DeviceDefinitions
        {
            get { return m_DeviceDefinitions ?? (m_DeviceDefinitions = new List<Plugin>()); }
        }

        /// <summary>The assembly name of the plug-in this file belongs to.</summary>
        [DataMember]
        public string PluginAssemblyName { get; set; }

        /// <summary>The plug-in class (or assembly) this reference was added for.</summary>
        [DataMember]
        public string DeviceDefinitionPluginClassName { get; set; }

        /// <summary>
        /// Points each reference made for a device plug-in (DeviceDefinitionPluginClassName holds its
        /// class or assembly name) at the newest plug-in installed on the device's server, so a custom
        /// device whose plug-in was re-imported compiles against the new version. Throws when a
        /// referenced plug-in is not on the server.
        /// </summary>
        public static void UpdateDeviceReferences(IEnumerable<AssemblyFile> references, Guid deviceKey)
        {
            var deviceReferences = references.Where(r => !string.IsNullOrEmpty(r.DeviceDefinitionPluginClassName)).ToList();
            if (deviceReferences.Count == 0)
                return;

            var plugins = ServiceProvider.GetInstance<Share.IProxyHost>().GetPlugins(deviceKey)
                .Where(p => !p.IsDeleted && !string.IsNullOrEmpty(p.AssemblyNameString)).OrderByDescending(p => p.CreatedDateTime).ToList();
            foreach (var reference in deviceReferences)
            {
                var plugin = plugins.FirstOrDefault(p => p.PluginClassName == reference.DeviceDefinitionPluginClassName)
                             ?? plugins.FirstOrDefault(p => p.AssemblyName.Name == reference.DeviceDefinitionPluginClassName);
                if (plugin == null)
                    throw new InvalidOperationException(string.Format("The device plug-in {0} referenced by this device is not installed on the server.", reference.DeviceDefinitionPluginClassName));

                if (reference.AssemblyNameString != plugin.AssemblyNameString)
                    reference.Update(plugin.AssemblyName);
                reference.PluginKey = plugin.PluginKey;
            }
        }
    }
}
