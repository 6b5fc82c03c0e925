using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Alrora.Share.Entity
{
    /// <summary>
    /// One device of a channel: an instance of a plug-in with its stored configuration (table Device).
    /// </summary>
    [DataContract(IsReference = true)]
    [Serializable]
    public partial class Device : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        private Guid _deviceKey;
        private Guid _channelKey;
        private Guid _pluginKey;
        private string _name;
        private int _sequence;
        private byte[] _configurationBytes;
        private int _configurationVersion;
        private DateTime _configurationModifiedDateTime;
        private int _attachmentCount;
        private string _status;
        private string _keywords;
        private bool _isDeleted;
        private bool _isPaused;
        private byte[] _rowversion;
        private DateTime _createdDateTime;
        private DateTime _modifiedDateTime;
        private Channel _channel;
        private Plugin _plugin;
        private ObservableCollection<AssemblyFile> _assemblyFiles = new ObservableCollection<AssemblyFile>();
        private ObservableCollection<Attachment> _attachments = new ObservableCollection<Attachment>();

        [DataMember]
        public Guid DeviceKey
        {
            get { return _deviceKey; }
            set
            {
                if (value == _deviceKey) return;
                _deviceKey = value;
                OnPropertyChanged("DeviceKey");
            }
        }

        [DataMember]
        public Guid ChannelKey
        {
            get { return _channelKey; }
            set
            {
                if (value == _channelKey) return;
                _channelKey = value;
                OnPropertyChanged("ChannelKey");
            }
        }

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
        public string Name
        {
            get { return _name; }
            set
            {
                if (value == _name) return;
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        [DataMember]
        public int Sequence
        {
            get { return _sequence; }
            set
            {
                if (value == _sequence) return;
                _sequence = value;
                OnPropertyChanged("Sequence");
            }
        }

        [DataMember]
        public byte[] ConfigurationBytes
        {
            get { return _configurationBytes; }
            set
            {
                if (ReferenceEquals(value, _configurationBytes)) return;
                _configurationBytes = value;
                OnPropertyChanged("ConfigurationBytes");
            }
        }

        [DataMember]
        public int ConfigurationVersion
        {
            get { return _configurationVersion; }
            set
            {
                if (value == _configurationVersion) return;
                _configurationVersion = value;
                OnPropertyChanged("ConfigurationVersion");
            }
        }

        [DataMember]
        public DateTime ConfigurationModifiedDateTime
        {
            get { return _configurationModifiedDateTime; }
            set
            {
                if (value == _configurationModifiedDateTime) return;
                _configurationModifiedDateTime = value;
                OnPropertyChanged("ConfigurationModifiedDateTime");
            }
        }

        [DataMember]
        public int AttachmentCount
        {
            get { return _attachmentCount; }
            set
            {
                if (value == _attachmentCount) return;
                _attachmentCount = value;
                OnPropertyChanged("AttachmentCount");
            }
        }

        [DataMember]
        public string Status
        {
            get { return _status; }
            set
            {
                if (value == _status) return;
                _status = value;
                OnPropertyChanged("Status");
            }
        }

        [DataMember]
        public string Keywords
        {
            get { return _keywords; }
            set
            {
                if (value == _keywords) return;
                _keywords = value;
                OnPropertyChanged("Keywords");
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
        public bool IsPaused
        {
            get { return _isPaused; }
            set
            {
                if (value == _isPaused) return;
                _isPaused = value;
                OnPropertyChanged("IsPaused");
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
        public virtual Channel Channel
        {
            get { return _channel; }
            set
            {
                if (ReferenceEquals(value, _channel)) return;
                _channel = value;
                OnPropertyChanged("Channel");
            }
        }

        [DataMember]
        public virtual Plugin Plugin
        {
            get { return _plugin; }
            set
            {
                if (ReferenceEquals(value, _plugin)) return;
                _plugin = value;
                OnPropertyChanged("Plugin");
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

        [DataMember]
        public virtual ObservableCollection<Attachment> Attachments
        {
            get { return _attachments; }
            set
            {
                if (ReferenceEquals(value, _attachments)) return;
                _attachments = value;
                OnPropertyChanged("Attachments");
            }
        }
    }
}
