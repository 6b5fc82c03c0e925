using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Alrora.Share.Entity
{
    /// <summary>
    /// A server of the cluster that runs channel groups (table ApplicationServer).
    /// </summary>
    [DataContract(IsReference = true)]
    [Serializable]
    public partial class ApplicationServer : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        private Guid _applicationServerKey;
        private Guid _clusterKey;
        private string _machineName;
        private int _servicePort;
        private string _serviceUser;
        private bool _isOwner;
        private bool _isDisabled;
        private DateTime? _lastTimeOwnershipTaken;
        private DateTime? _lastHeartBeatDateTime;
        private DateTime? _lastStartedDateTime;
        private string _description;
        private Guid? _noteKey;
        private string _alroraVersion;
        private byte[] _machineStatistics;
        private byte[] _rowversion;
        private DateTime _createdDateTime;
        private DateTime _modifiedDateTime;
        private string _note;
        private ObservableCollection<ChannelGroup> _channelGroups = new ObservableCollection<ChannelGroup>();

        [DataMember]
        public Guid ApplicationServerKey
        {
            get { return _applicationServerKey; }
            set
            {
                if (value == _applicationServerKey) return;
                _applicationServerKey = value;
                OnPropertyChanged("ApplicationServerKey");
            }
        }

        [DataMember]
        public Guid ClusterKey
        {
            get { return _clusterKey; }
            set
            {
                if (value == _clusterKey) return;
                _clusterKey = value;
                OnPropertyChanged("ClusterKey");
            }
        }

        [DataMember]
        public string MachineName
        {
            get { return _machineName; }
            set
            {
                if (value == _machineName) return;
                _machineName = value;
                OnPropertyChanged("MachineName");
            }
        }

        [DataMember]
        public int ServicePort
        {
            get { return _servicePort; }
            set
            {
                if (value == _servicePort) return;
                _servicePort = value;
                OnPropertyChanged("ServicePort");
            }
        }

        [DataMember]
        public string ServiceUser
        {
            get { return _serviceUser; }
            set
            {
                if (value == _serviceUser) return;
                _serviceUser = value;
                OnPropertyChanged("ServiceUser");
            }
        }

        [DataMember]
        public bool IsOwner
        {
            get { return _isOwner; }
            set
            {
                if (value == _isOwner) return;
                _isOwner = value;
                OnPropertyChanged("IsOwner");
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
        public DateTime? LastTimeOwnershipTaken
        {
            get { return _lastTimeOwnershipTaken; }
            set
            {
                if (value == _lastTimeOwnershipTaken) return;
                _lastTimeOwnershipTaken = value;
                OnPropertyChanged("LastTimeOwnershipTaken");
            }
        }

        [DataMember]
        public DateTime? LastHeartBeatDateTime
        {
            get { return _lastHeartBeatDateTime; }
            set
            {
                if (value == _lastHeartBeatDateTime) return;
                _lastHeartBeatDateTime = value;
                OnPropertyChanged("LastHeartBeatDateTime");
            }
        }

        [DataMember]
        public DateTime? LastStartedDateTime
        {
            get { return _lastStartedDateTime; }
            set
            {
                if (value == _lastStartedDateTime) return;
                _lastStartedDateTime = value;
                OnPropertyChanged("LastStartedDateTime");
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
        public Guid? NoteKey
        {
            get { return _noteKey; }
            set
            {
                if (value == _noteKey) return;
                _noteKey = value;
                OnPropertyChanged("NoteKey");
            }
        }

        [DataMember]
        public string AlroraVersion
        {
            get { return _alroraVersion; }
            set
            {
                if (value == _alroraVersion) return;
                _alroraVersion = value;
                OnPropertyChanged("AlroraVersion");
            }
        }

        [DataMember]
        public byte[] MachineStatistics
        {
            get { return _machineStatistics; }
            set
            {
                if (ReferenceEquals(value, _machineStatistics)) return;
                _machineStatistics = value;
                OnPropertyChanged("MachineStatistics");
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
        public string Note
        {
            get { return _note; }
            set
            {
                if (value == _note) return;
                _note = value;
                OnPropertyChanged("Note");
            }
        }

        [DataMember]
        public virtual ObservableCollection<ChannelGroup> ChannelGroups
        {
            get { return _channelGroups; }
            set
            {
                if (ReferenceEquals(value, _channelGroups)) return;
                _channelGroups = value;
                OnPropertyChanged("ChannelGroups");
            }
        }
    }
}
