/*
 * Describes a device plugin type as a bindable, data-contract-serializable entity. The static
 * GetDefinition builds a new instance by reading the DevicePluginAttribute on a type, and
 * UpdateFrom later merges another definition's values into an existing one. Identity rests solely
 * on PluginKey, which Equals and GetHashCode both use. Setters raise PropertyChanged only when the
 * value actually changes. The assembly lookups and collections are created lazily on first access
 * and then cached in private fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Alrora.Core;
using System.ComponentModel;
using Alrora.Share.Entity;
using System.Runtime.Serialization;

namespace Alrora.Share.Entity
{
    /// <summary>
    /// IsReference keeps shared references intact when serialized, so one definition reached
    /// through several paths is written only once.
    /// </summary>
    [DataContract(IsReference = true)]
    [Serializable]
    public class DeviceDefinition : Plugin, INotifyPropertyChanged
    {
        private ObservableCollection<Device> _devices = new ObservableCollection<Device>();

        public DeviceDefinition()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #region Public Properties

        [DataMember]
        public bool IsCustomDevice
        {
            get { return _isCustomDevice; }
            set
            {
                // An unchanged value returns early, so bindings are not notified needlessly.
                if (value == _isCustomDevice) return;
                _isCustomDevice = value;
                OnPropertyChanged("IsCustomDevice");
            }
        }

        [DataMember]
        public virtual ObservableCollection<Device> Devices
        {
            get { return _devices; }
            set
            {
                // This resolves to the static object.Equals, so assigning the same collection
                // instance again raises no notification.
                if (Equals(value, _devices)) return;
                _devices = value;
                OnPropertyChanged("Devices");
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Exposes the inherited integer Flags as the typed enum; both accessors are plain casts,
        /// so any int round-trips unchanged.
        /// </summary>
        public DeviceDefinitionFlags DeviceDefinitionFlags
        {
            get { return (DeviceDefinitionFlags)Flags; }
            set { Flags = (int)value; }
        }

        public static DeviceDefinition GetDefinition(Type type)
        {
            DevicePluginAttribute attribute;
            return GetDefinition(out attribute, type);
        }

        /// <summary>
        /// The attribute is searched with inheritance enabled and the first match wins. A type
        /// without one throws rather than yielding a partial definition.
        /// </summary>
        public static DeviceDefinition GetDefinition(out DevicePluginAttribute attribute, Type type)
        {
            attribute = type.GetCustomAttributes(typeof(DevicePluginAttribute), true).Cast<DevicePluginAttribute>().FirstOrDefault();
            if (attribute == null)
            {
                throw new Exception(string.Format("Type {0} is not correctly or not defined as DevicePluginAttribute.", type.FullName));
            }

            // A single timestamp is used so that the created and modified times are equal for a
            // new definition. Each call generates a fresh PluginKey, so two definitions built from
            // the same type never compare equal.
            var utcNow = DateTime.UtcNow;
            var definition = new DeviceDefinition
            {
                CreatedDateTime = utcNow,
                ModifiedDateTime = utcNow,
                PluginKey = Guid.NewGuid()
            };
            // UpdatePlugin runs before the attribute-driven assignments below, so those values
            // take precedence over anything it wrote to the same properties.
            UpdatePlugin(definition, type);
            definition.InterfaceName = m_IDeviceType;
            definition.DisplayName = attribute.DisplayName;
            definition.Description = attribute.Description;
            definition.DeviceDefinitionFlags = attribute.DeviceDefinitionFlags;
            if (attribute.InDataType != null) definition.InDataTypeName = attribute.InDataType.FullName;
            if (attribute.OutDataType != null) definition.OutDataTypeName = attribute.OutDataType.FullName;
            // A type that declares no factory falls back to the NullDeviceConfigurationFactory
            // type name.
            definition.UserInterfaceTypeName = attribute.UserInterfaceFactory != null
                ? attribute.UserInterfaceFactory.FullName
                : typeof(NullDeviceConfigurationFactory).FullName;

            return definition;
        }

        #endregion
        #region Public Members

        public IConfigurationFactory Factory
        {
            get { return m_Factory; }
            set
            {
                if (m_Factory == value) return;
                m_Factory = value;
                OnPropertyChanged("Factory");
            }
        }

        /// <summary>
        /// Returns true if the base merge or any of the five fields compared here differed.
        /// Devices, Factory and IsCustomDevice are not merged by this method.
        /// </summary>
        public bool UpdateFrom(DeviceDefinition rhs)
        {
            var bChanged = base.UpdateFrom(rhs);

            if (Flags != rhs.Flags)
            {
                bChanged = true;
                Flags = rhs.Flags;
            }

            if (UserInterfaceTypeName != rhs.UserInterfaceTypeName)
            {
                bChanged = true;
                UserInterfaceTypeName = rhs.UserInterfaceTypeName;
            }

            if (InDataTypeName != rhs.InDataTypeName)
            {
                bChanged = true;
                InDataTypeName = rhs.InDataTypeName;
            }

            if (OutDataTypeName != rhs.OutDataTypeName)
            {
                bChanged = true;
                OutDataTypeName = rhs.OutDataTypeName;
            }

            if (IsDisabled != rhs.IsDisabled)
            {
                bChanged = true;
                IsDisabled = rhs.IsDisabled;
            }

            return bChanged;
        }

        public override bool Equals(object obj)
        {
            // Matches any DeviceDefinition with an equal PluginKey, regardless of its other
            // content.
            return (obj is DeviceDefinition) && (Equals(PluginKey, ((DeviceDefinition)obj).PluginKey));
        }

        public bool Equals(DeviceDefinition other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return other.PluginKey.Equals(PluginKey);
        }

        public override int GetHashCode()
        {
            // Hashing on PluginKey keeps hash codes consistent with Equals for use in sets and
            // dictionaries.
            return PluginKey.GetHashCode();
        }

        public AssemblyFile AssemblyFile
        {
            get
            {
                // The cache fills only when a match is found, so a failed lookup is repeated on
                // the next access.
                return m_AssemblyFile ?? (m_AssemblyFile = AssemblyFiles.FirstOrDefault(a => a.AssemblyNameString == AssemblyNameString));
            }
        }

        public ObservableCollection<EventPublicationAttributeWrapper> EventTopics
        {
            get
            {
                return m_EventTopics ?? (m_EventTopics = new ObservableCollection<EventPublicationAttributeWrapper>());
            }
        }

        public List<AssemblyFile> ReferencedAssemblies
        {
            get
            {
                return m_ReferencedAssemblies ?? (m_ReferencedAssemblies = new List<AssemblyFile>());
            }
        }

        public string InfoString
        {
            get
            {
                // Each missing piece is shown as "<null>" so that the summary text is always
                // produced.
                var assemblyVersion = AssemblyName == null ? "<null>" : AssemblyName.Version.ToString();
                var fileVersion = AssemblyFile == null ? "<null>" : AssemblyFile.FileVersion;
                var dt = AssemblyFile == null ? "<null>" : AssemblyFile.BuildDateTime.ToString();

                return string.Format("As: {0}, File: {1}, DC: {2}", assemblyVersion, fileVersion, dt);
            }
        }

        public override string ToString()
        {
            return string.Format("{0}; {1}", DisplayName, InfoString);
        }

        #endregion

        #region Private Members

        // ReSharper disable once InconsistentNaming
        private static readonly string m_IDeviceType = typeof(IDevice).FullName;
        /// <summary>
        /// Backing field for IsCustomDevice, which is declared here rather than beside the other
        /// fields at the top.
        /// </summary>
        private bool _isCustomDevice;

        private IConfigurationFactory m_Factory;
        private AssemblyFile m_AssemblyFile;
        private ObservableCollection<EventPublicationAttributeWrapper> m_EventTopics;
        private List<AssemblyFile> m_ReferencedAssemblies;

        #endregion
    }
}
