using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Alrora.Share.Entity
{
    /// <summary>
    /// Read-only view of a channel's requested and actual state (view ChannelStateView).
    /// </summary>
    [DataContract(IsReference = true)]
    [Serializable]
    public partial class ChannelStateView : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        private Guid _channelGroupKey;
        private Guid _channelKey;
        private string _channelName;
        private int _sequence;
        private int _configurationVersion;
        private string _requestedStateTypeCode;
        private string _actualStateTypeCode;
        private string _lastError;
        private bool _isDeleted;
        private int _flags;
        private string _lockUser;
        private DateTime? _lockDateTime;
        private byte[] _rowversion;

        [DataMember]
        public Guid ChannelGroupKey
        {
            get { return _channelGroupKey; }
            set
            {
                if (value == _channelGroupKey) return;
                _channelGroupKey = value;
                OnPropertyChanged("ChannelGroupKey");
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
        public string ChannelName
        {
            get { return _channelName; }
            set
            {
                if (value == _channelName) return;
                _channelName = value;
                OnPropertyChanged("ChannelName");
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
        public string RequestedStateTypeCode
        {
            get { return _requestedStateTypeCode; }
            set
            {
                if (value == _requestedStateTypeCode) return;
                _requestedStateTypeCode = value;
                OnPropertyChanged("RequestedStateTypeCode");
            }
        }

        [DataMember]
        public string ActualStateTypeCode
        {
            get { return _actualStateTypeCode; }
            set
            {
                if (value == _actualStateTypeCode) return;
                _actualStateTypeCode = value;
                OnPropertyChanged("ActualStateTypeCode");
            }
        }

        [DataMember]
        public string LastError
        {
            get { return _lastError; }
            set
            {
                if (value == _lastError) return;
                _lastError = value;
                OnPropertyChanged("LastError");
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
        public string LockUser
        {
            get { return _lockUser; }
            set
            {
                if (value == _lockUser) return;
                _lockUser = value;
                OnPropertyChanged("LockUser");
            }
        }

        [DataMember]
        public DateTime? LockDateTime
        {
            get { return _lockDateTime; }
            set
            {
                if (value == _lockDateTime) return;
                _lockDateTime = value;
                OnPropertyChanged("LockDateTime");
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
    }
}
