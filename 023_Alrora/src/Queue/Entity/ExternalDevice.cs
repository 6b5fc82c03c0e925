using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Alrora.Queue.Entity
{
    /// <summary>
    /// A device known to the queue database by its device and channel keys (table ExternalDevice).
    /// </summary>
    [DataContract(IsReference = true)]
    [Serializable]
    public partial class ExternalDevice : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        private short _externalDeviceId;
        private Guid _deviceKey;
        private Guid _channelKey;
        private int? _messageRetentionInDays;
        private bool _isDeleted;
        private DateTime _createdDateTime;
        private DateTime _modifiedDateTime;
        private ObservableCollection<Message> _messages = new ObservableCollection<Message>();

        [DataMember]
        public short ExternalDeviceId
        {
            get { return _externalDeviceId; }
            set
            {
                if (value == _externalDeviceId) return;
                _externalDeviceId = value;
                OnPropertyChanged("ExternalDeviceId");
            }
        }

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
        public int? MessageRetentionInDays
        {
            get { return _messageRetentionInDays; }
            set
            {
                if (value == _messageRetentionInDays) return;
                _messageRetentionInDays = value;
                OnPropertyChanged("MessageRetentionInDays");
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
        public virtual ObservableCollection<Message> Messages
        {
            get { return _messages; }
            set
            {
                if (ReferenceEquals(value, _messages)) return;
                _messages = value;
                OnPropertyChanged("Messages");
            }
        }
    }
}
