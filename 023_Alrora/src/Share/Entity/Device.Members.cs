using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using Alrora.Core;

namespace Alrora.Share.Entity
{
    public partial class Device : IEditableObject
    {
        [NonSerialized]
        private IConfigurationFactory m_DeviceConfigurationFactory;
        [NonSerialized]
        private INotifyPropertyChanged m_DeviceConfiguration;
        [NonSerialized]
        private ObservableCollection<EventPublicationAttributeWrapper> m_EventTopics;
        private Device m_OriginalObject;

        /// <summary>
        /// The device's configuration text, stored as UTF-8 in ConfigurationBytes (GZip-compressed
        /// bytes are read too).
        /// </summary>
        public string Configuration
        {
            get
            {
                var bytes = ConfigurationBytes;
                if (bytes == null)
                    return null;
                if (bytes.Length > 2 && bytes[0] == 0x1F && bytes[1] == 0x8B)
                {
                    using (var gzip = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress))
                    using (var reader = new StreamReader(gzip, Encoding.UTF8))
                        return reader.ReadToEnd();
                }
                return Encoding.UTF8.GetString(bytes);
            }
            set
            {
                ConfigurationBytes = value == null ? null : Encoding.UTF8.GetBytes(value);
                OnPropertyChanged("Configuration");
            }
        }

        /// <summary>Why the device could not be loaded, when it could not.</summary>
        public Exception Error { get; set; }

        /// <summary>The type name of a device that has no plug-in entity.</summary>
        [DataMember]
        public string DeviceTypeName { get; set; }

        /// <summary>The device's name, else its plug-in's display name, else its type name.</summary>
        public string DeviceDisplayName
        {
            get
            {
                if (!string.IsNullOrEmpty(Name))
                    return Name;
                if (Plugin != null && !string.IsNullOrEmpty(Plugin.DisplayName))
                    return Plugin.DisplayName;
                return Plugin != null ? Plugin.PluginClassName : DeviceTypeName;
            }
        }

        public IConfigurationFactory DeviceConfigurationFactory
        {
            get { return m_DeviceConfigurationFactory; }
            set
            {
                if (m_DeviceConfigurationFactory == value) return;
                m_DeviceConfigurationFactory = value;
                OnPropertyChanged("DeviceConfigurationFactory");
            }
        }

        /// <summary>The configuration object the factory loaded, when one was kept.</summary>
        public INotifyPropertyChanged DeviceConfiguration
        {
            get { return m_DeviceConfiguration; }
            set
            {
                if (m_DeviceConfiguration == value) return;
                m_DeviceConfiguration = value;
                OnPropertyChanged("DeviceConfiguration");
            }
        }

        public DeviceDefinition DeviceDefinition => Plugin as DeviceDefinition;

        // Held as object so the class loads where WPF is absent (the server under Mono).
        [NonSerialized]
        private object m_DeviceUi;
        private int? m_MessageRetentionInDays;

        /// <summary>The device's configuration UI, once loaded by the client.</summary>

        /// <summary>
        /// The device's configuration UI (a FrameworkElement), once loaded by the client. Typed
        /// object so that entities load and serialize where WPF is absent (the server under Mono).
        /// </summary>
        public object DeviceUi
        {
            get { return m_DeviceUi; }
            set
            {
                if (m_DeviceUi == value) return;
                m_DeviceUi = value;
                OnPropertyChanged("DeviceUi");
            }
        }

        /// <summary>How long the queue keeps this device's messages; null for the queue's default.</summary>
        [DataMember]
        public int? MessageRetentionInDays
        {
            get { return m_MessageRetentionInDays; }
            set
            {
                if (m_MessageRetentionInDays == value) return;
                m_MessageRetentionInDays = value;
                OnPropertyChanged("MessageRetentionInDays");
            }
        }

        /// <summary>True for devices that pass messages on without processing them (plug-in flag NonProcessingDevice).</summary>
        public bool IsNonProcessingDevice
        {
            get { return Plugin != null && (((DeviceDefinitionFlags)Plugin.Flags) & DeviceDefinitionFlags.NonProcessingDevice) != 0; }
        }

        /// <summary>A device slot with no plug-in chosen yet.</summary>
        public bool IsPlaceHolder
        {
            get { return Plugin == null && PluginKey == Guid.Empty; }
        }

        /// <summary>When the device was created and last changed (UTC times).</summary>
        public string DeviceInfo
        {
            get { return string.Format("Created {0:yyyy-MM-dd HH:mm:ss}, modified {1:yyyy-MM-dd HH:mm:ss}, configuration version {2} of {3:yyyy-MM-dd HH:mm:ss}", CreatedDateTime, ModifiedDateTime, ConfigurationVersion, ConfigurationModifiedDateTime); }
        }

        /// <summary>Forgets the found event topics, so FindDeviceEventTopics reads them again.</summary>
        public void ResetEventTopics()
        {
            EventTopics.Clear();
        }

        /// <summary>Clears the device's own name, so it shows its plug-in's name again.</summary>
        public void ResetName()
        {
            Name = null;
            OnPropertyChanged("DeviceDisplayName");
        }

        private const string QueueDevicePluginClassName = "Alrora.SystemDevice.QueueDevice.QueueDevice";

        /// <summary>True for the channel's queue devices (the system queue device plug-in).</summary>
        public bool IsQueueDevice
        {
            get { return Plugin != null && string.Equals(Plugin.PluginClassName, QueueDevicePluginClassName, StringComparison.Ordinal); }
        }

        /// <summary>The events this device publishes, for custom code to subscribe to.</summary>
        public ObservableCollection<EventPublicationAttributeWrapper> EventTopics
        {
            get { return m_EventTopics ?? (m_EventTopics = new ObservableCollection<EventPublicationAttributeWrapper>()); }
        }

        /// <summary>
        /// Creates the configuration factory named by the plug-in (its UserInterfaceTypeName); null
        /// when there is no plug-in or the type cannot be found.
        /// </summary>
        public IConfigurationFactory CreateConfigurationFactory(Plugin plugin = null)
        {
            plugin = plugin ?? Plugin;
            if (plugin == null || string.IsNullOrEmpty(plugin.UserInterfaceTypeName))
                return null;
            try
            {
                var type = Serialization.ResolveType(plugin.UserInterfaceTypeName);
                return Activator.CreateInstance(type) as IConfigurationFactory;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Fills EventTopics from the public events of the device's plug-in class that carry
        /// EventPublicationAttribute.
        /// </summary>
        public void FindDeviceEventTopics()
        {
            EventTopics.Clear();
            if (Plugin == null || string.IsNullOrEmpty(Plugin.PluginClassName))
                return;
            Type type;
            try
            {
                type = Serialization.ResolveType(Plugin.PluginClassName);
            }
            catch (TypeLoadException)
            {
                return;
            }
            foreach (var e in type.GetEvents())
            {
                foreach (var attribute in e.GetCustomAttributes<EventPublicationAttribute>(true))
                {
                    EventTopics.Add(new EventPublicationAttributeWrapper
                    {
                        Event = attribute,
                        PluginClassName = Plugin.PluginClassName,
                        AssemblyNameString = type.Assembly.FullName,
                        Parameters = e.GetAddMethod().GetParameters()
                    });
                }
            }
        }

        /// <summary>
        /// Copies the stored fields of another instance of this device; returns whether any
        /// changed. With a time, a change also sets ModifiedDateTime to it.
        /// </summary>
        public bool UpdateFrom(Device device, DateTime? modifiedDateTime = null)
        {
            if (device == null)
                return false;
            var changed = false;
            if (Name != device.Name) { Name = device.Name; changed = true; }
            if (Sequence != device.Sequence) { Sequence = device.Sequence; changed = true; }
            if (PluginKey != device.PluginKey) { PluginKey = device.PluginKey; changed = true; }
            if (ChannelKey != device.ChannelKey) { ChannelKey = device.ChannelKey; changed = true; }
            if (!SameBytes(ConfigurationBytes, device.ConfigurationBytes)) { ConfigurationBytes = device.ConfigurationBytes; changed = true; }
            if (ConfigurationVersion != device.ConfigurationVersion) { ConfigurationVersion = device.ConfigurationVersion; changed = true; }
            if (ConfigurationModifiedDateTime != device.ConfigurationModifiedDateTime) { ConfigurationModifiedDateTime = device.ConfigurationModifiedDateTime; changed = true; }
            if (Keywords != device.Keywords) { Keywords = device.Keywords; changed = true; }
            if (IsDeleted != device.IsDeleted) { IsDeleted = device.IsDeleted; changed = true; }
            if (IsPaused != device.IsPaused) { IsPaused = device.IsPaused; changed = true; }
            if (AttachmentCount != device.AttachmentCount) { AttachmentCount = device.AttachmentCount; changed = true; }
            if (device.Plugin != null) Plugin = device.Plugin;
            if (changed && modifiedDateTime.HasValue)
                ModifiedDateTime = modifiedDateTime.Value;
            return changed;
        }

        /// <summary>
        /// Takes the state a channel reports for this device (name, keywords, paused/deleted,
        /// status); returns whether any changed.
        /// </summary>
        public bool UpdateFrom(DeviceStateInfo deviceState)
        {
            if (deviceState == null)
                return false;
            var changed = false;
            if (deviceState.DeviceName != null && Name != deviceState.DeviceName) { Name = deviceState.DeviceName; changed = true; }
            if (Keywords != deviceState.Keywords) { Keywords = deviceState.Keywords; changed = true; }
            if (IsDeleted != deviceState.IsDeleted) { IsDeleted = deviceState.IsDeleted; changed = true; }
            if (IsPaused != deviceState.IsPaused) { IsPaused = deviceState.IsPaused; changed = true; }
            if (Status != deviceState.Status) { Status = deviceState.Status; changed = true; }
            return changed;
        }

        public void BeginEdit()
        {
            m_OriginalObject = new Device();
            m_OriginalObject.UpdateFrom(this);
        }

        public void CancelEdit()
        {
            UpdateFrom(m_OriginalObject);
            m_OriginalObject = null;
        }

        public void EndEdit()
        {
            m_OriginalObject = null;
        }

        private static bool SameBytes(byte[] a, byte[] b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (a == null || b == null) return false;
            return a.SequenceEqual(b);
        }
    }
}
