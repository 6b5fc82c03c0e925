using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.Serialization;
using Alrora.Core;

namespace Alrora.Share.Entity
{
    public partial class Plugin
    {
        [NonSerialized]
        private IConfigurationFactory m_Factory;
        private bool m_IsImporting;
        private bool m_IsAssemblyFilePaneExpanded;
        private string m_UsedBy;
        private bool m_IsChecked;
        // Held as object so the class loads where WPF is absent (the server under Mono).
        [NonSerialized]
        private object m_DeviceImage;

        /// <summary>Whether the plug-in is ticked in an import list.</summary>
        public bool IsChecked
        {
            get { return m_IsChecked; }
            set
            {
                if (m_IsChecked == value) return;
                m_IsChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        /// <summary>The icon shown for the plug-in in the device palette.</summary>

        /// <summary>
        /// The icon shown for the plug-in in the device palette (a BitmapImage). Typed object so
        /// that entities load and serialize where WPF is absent (the server under Mono).
        /// </summary>
        public object DeviceImage
        {
            get { return m_DeviceImage; }
            set
            {
                if (m_DeviceImage == value) return;
                m_DeviceImage = value;
                OnPropertyChanged("DeviceImage");
            }
        }

        public DeviceDefinitionFlags DeviceDefinitionFlags
        {
            get { return (DeviceDefinitionFlags)Flags; }
            set { Flags = (int)value; }
        }

        /// <summary>A new instance of the plug-in's configuration factory (its UserInterfaceTypeName); null when it cannot be created.</summary>
        public IConfigurationFactory CreatePluginDeviceConfigurationFactory()
        {
            return new Device { Plugin = this }.CreateConfigurationFactory(this);
        }

        /// <summary>The assembly file the plug-in was scanned from.</summary>
        public string FileName { get; set; }

        /// <summary>The names of the channels using this plug-in, for display.</summary>
        public string UsedBy
        {
            get { return m_UsedBy; }
            set
            {
                if (m_UsedBy == value) return;
                m_UsedBy = value;
                OnPropertyChanged("UsedBy");
            }
        }

        /// <summary>The interface the plug-in class implements (e.g. IDevice), as a full type name.</summary>
        [DataMember]
        public string InterfaceName { get; set; }

        /// <summary>The configuration factory of the plug-in, once created.</summary>
        public IConfigurationFactory Factory
        {
            get { return m_Factory; }
            set { m_Factory = value; }
        }

        /// <summary>The plug-in class as an assembly-qualified type name.</summary>
        public string AssemblyQualifiedName
        {
            get { return string.IsNullOrEmpty(AssemblyNameString) ? PluginClassName : PluginClassName + ", " + AssemblyNameString; }
        }

        /// <summary>The plug-in assembly's version (from AssemblyVersion); null when unknown.</summary>
        public Version Version
        {
            get
            {
                Version version;
                return Version.TryParse(AssemblyVersion ?? string.Empty, out version) ? version : null;
            }
        }

        public AssemblyName AssemblyName
        {
            get { return string.IsNullOrEmpty(AssemblyNameString) ? null : new AssemblyName(AssemblyNameString); }
        }

        /// <summary>True for plug-ins added by users, not shipped with the product.</summary>
        public bool IsUserPlugin
        {
            get { return (PluginType & EPluginType.AlroraPlugin) == 0; }
        }

        public bool IsImporting
        {
            get { return m_IsImporting; }
            set
            {
                if (m_IsImporting == value) return;
                m_IsImporting = value;
                OnPropertyChanged("IsImporting");
            }
        }

        public bool IsAssemblyFilePaneExpanded
        {
            get { return m_IsAssemblyFilePaneExpanded; }
            set
            {
                if (m_IsAssemblyFilePaneExpanded == value) return;
                m_IsAssemblyFilePaneExpanded = value;
                OnPropertyChanged("IsAssemblyFilePaneExpanded");
            }
        }

        /// <summary>A new plug-in entity describing the given class.</summary>
        public static Plugin GetPlugin(Type type)
        {
            var utcNow = DateTime.UtcNow;
            var plugin = new Plugin { PluginKey = Guid.NewGuid(), CreatedDateTime = utcNow, ModifiedDateTime = utcNow };
            UpdatePlugin(plugin, type);
            return plugin;
        }

        /// <summary>Fills the class, assembly and version fields of a plug-in from its class.</summary>
        protected static void UpdatePlugin(Plugin plugin, Type type)
        {
            var assembly = type.Assembly;
            var name = assembly.GetName();
            plugin.PluginClassName = type.FullName;
            plugin.AssemblyNameString = name.FullName;
            plugin.AssemblyVersion = name.Version == null ? null : name.Version.ToString();
            plugin.DisplayName = plugin.DisplayName ?? type.Name;
            if (!string.IsNullOrEmpty(assembly.Location))
            {
                plugin.FileVersion = FileVersionInfo.GetVersionInfo(assembly.Location).FileVersion;
                try
                {
                    plugin.BuildDateTime = assembly.Location.GetBuildDateTime();
                }
                catch (Exception)
                {
                    plugin.BuildDateTime = null;
                }
            }
        }

        /// <summary>Copies the descriptive fields of another version of this plug-in; returns whether any changed.</summary>
        public bool UpdateFrom(Plugin rhs)
        {
            var changed = false;
            if (PluginClassName != rhs.PluginClassName) { PluginClassName = rhs.PluginClassName; changed = true; }
            if (AssemblyNameString != rhs.AssemblyNameString) { AssemblyNameString = rhs.AssemblyNameString; changed = true; }
            if (AssemblyVersion != rhs.AssemblyVersion) { AssemblyVersion = rhs.AssemblyVersion; changed = true; }
            if (FileVersion != rhs.FileVersion) { FileVersion = rhs.FileVersion; changed = true; }
            if (BuildDateTime != rhs.BuildDateTime) { BuildDateTime = rhs.BuildDateTime; changed = true; }
            if (DisplayName != rhs.DisplayName) { DisplayName = rhs.DisplayName; changed = true; }
            if (Description != rhs.Description) { Description = rhs.Description; changed = true; }
            if (AssemblyHashKey != rhs.AssemblyHashKey) { AssemblyHashKey = rhs.AssemblyHashKey; changed = true; }
            if (PluginType != rhs.PluginType) { PluginType = rhs.PluginType; changed = true; }
            return changed;
        }
    }
}
