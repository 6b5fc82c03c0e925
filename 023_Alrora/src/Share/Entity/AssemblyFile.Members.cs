using System.Collections.Generic;
using System.Runtime.Serialization;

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
    }
}
