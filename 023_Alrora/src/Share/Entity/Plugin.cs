using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Alrora.Share.Entity
{
    /// <summary>
    /// A plug-in type found in an imported assembly (table Plugin); DeviceDefinition extends it for devices.
    /// </summary>
    [DataContract(IsReference = true)]
    [Serializable]
    public partial class Plugin : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        private Guid _pluginKey;
        private string _pluginClassName;
        private string _assemblyVersion;
        private string _displayName;
        private string _description;
        private string _fileVersion;
        private DateTime? _buildDateTime;
        private Guid? _assemblyHashKey;
        private string _assemblyNameString;
        private EPluginType _pluginType;
        private string _userInterfaceTypeName;
        private string _inDataTypeName;
        private string _outDataTypeName;
        private int _flags;
        private bool _isDisabled;
        private bool _isDeleted;
        private byte[] _rowversion;
        private DateTime _createdDateTime;
        private DateTime _modifiedDateTime;
        private ObservableCollection<AssemblyFile> _assemblyFiles = new ObservableCollection<AssemblyFile>();

        [DataMember]
        public Guid PluginKey
        {
            get { return _pluginKey; }
            set
            {
                if (value == _pluginKey) return;
                _pluginKey = value;
                OnPropertyChanged("PluginKey");
            }
        }

        [DataMember]
        public string PluginClassName
        {
            get { return _pluginClassName; }
            set
            {
                if (value == _pluginClassName) return;
                _pluginClassName = value;
                OnPropertyChanged("PluginClassName");
            }
        }

        [DataMember]
        public string AssemblyVersion
        {
            get { return _assemblyVersion; }
            set
            {
                if (value == _assemblyVersion) return;
                _assemblyVersion = value;
                OnPropertyChanged("AssemblyVersion");
            }
        }

        [DataMember]
        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                if (value == _displayName) return;
                _displayName = value;
                OnPropertyChanged("DisplayName");
            }
        }

        [DataMember]
        public string Description
        {
            get { return _description; }
            set
            {
                if (value == _description) return;
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        [DataMember]
        public string FileVersion
        {
            get { return _fileVersion; }
            set
            {
                if (value == _fileVersion) return;
                _fileVersion = value;
                OnPropertyChanged("FileVersion");
            }
        }

        [DataMember]
        public DateTime? BuildDateTime
        {
            get { return _buildDateTime; }
            set
            {
                if (value == _buildDateTime) return;
                _buildDateTime = value;
                OnPropertyChanged("BuildDateTime");
            }
        }

        [DataMember]
        public Guid? AssemblyHashKey
        {
            get { return _assemblyHashKey; }
            set
            {
                if (value == _assemblyHashKey) return;
                _assemblyHashKey = value;
                OnPropertyChanged("AssemblyHashKey");
            }
        }

        [DataMember]
        public string AssemblyNameString
        {
            get { return _assemblyNameString; }
            set
            {
                if (value == _assemblyNameString) return;
                _assemblyNameString = value;
                OnPropertyChanged("AssemblyNameString");
            }
        }

        [DataMember]
        public EPluginType PluginType
        {
            get { return _pluginType; }
            set
            {
                if (value == _pluginType) return;
                _pluginType = value;
                OnPropertyChanged("PluginType");
            }
        }

        [DataMember]
        public string UserInterfaceTypeName
        {
            get { return _userInterfaceTypeName; }
            set
            {
                if (value == _userInterfaceTypeName) return;
                _userInterfaceTypeName = value;
                OnPropertyChanged("UserInterfaceTypeName");
            }
        }

        [DataMember]
        public string InDataTypeName
        {
            get { return _inDataTypeName; }
            set
            {
                if (value == _inDataTypeName) return;
                _inDataTypeName = value;
                OnPropertyChanged("InDataTypeName");
            }
        }

        [DataMember]
        public string OutDataTypeName
        {
            get { return _outDataTypeName; }
            set
            {
                if (value == _outDataTypeName) return;
                _outDataTypeName = value;
                OnPropertyChanged("OutDataTypeName");
            }
        }

        [DataMember]
        public int Flags
        {
            get { return _flags; }
            set
            {
                if (value == _flags) return;
                _flags = value;
                OnPropertyChanged("Flags");
            }
        }

        [DataMember]
        public bool IsDisabled
        {
            get { return _isDisabled; }
            set
            {
                if (value == _isDisabled) return;
                _isDisabled = value;
                OnPropertyChanged("IsDisabled");
            }
        }

        [DataMember]
        public bool IsDeleted
        {
            get { return _isDeleted; }
            set
            {
                if (value == _isDeleted) return;
                _isDeleted = value;
                OnPropertyChanged("IsDeleted");
            }
        }

        [DataMember]
        public byte[] Rowversion
        {
            get { return _rowversion; }
            set
            {
                if (ReferenceEquals(value, _rowversion)) return;
                _rowversion = value;
                OnPropertyChanged("Rowversion");
            }
        }

        [DataMember]
        public DateTime CreatedDateTime
        {
            get { return _createdDateTime; }
            set
            {
                if (value == _createdDateTime) return;
                _createdDateTime = value;
                OnPropertyChanged("CreatedDateTime");
            }
        }

        [DataMember]
        public DateTime ModifiedDateTime
        {
            get { return _modifiedDateTime; }
            set
            {
                if (value == _modifiedDateTime) return;
                _modifiedDateTime = value;
                OnPropertyChanged("ModifiedDateTime");
            }
        }

        [DataMember]
        public virtual ObservableCollection<AssemblyFile> AssemblyFiles
        {
            get { return _assemblyFiles; }
            set
            {
                if (ReferenceEquals(value, _assemblyFiles)) return;
                _assemblyFiles = value;
                OnPropertyChanged("AssemblyFiles");
            }
        }
    }
}
