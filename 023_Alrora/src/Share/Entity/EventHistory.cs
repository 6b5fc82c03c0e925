using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Alrora.Share.Entity
{
    /// <summary>
    /// One logged event of a server, channel or device (table EventHistory).
    /// </summary>
    [DataContract(IsReference = true)]
    [Serializable]
    public partial class EventHistory : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        private int _eventHistoryId;
        private Guid? _applicationServerKey;
        private Guid? _channelKey;
        private Guid? _deviceKey;
        private int _eventId;
        private int _eventSeverityId;
        private string _event;
        private DateTime _createdDateTime;
        private int _eventCount;

        [DataMember]
        public int EventHistoryId
        {
            get { return _eventHistoryId; }
            set
            {
                if (value == _eventHistoryId) return;
                _eventHistoryId = value;
                OnPropertyChanged("EventHistoryId");
            }
        }

        [DataMember]
        public Guid? ApplicationServerKey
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
        public Guid? ChannelKey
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
        public Guid? DeviceKey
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
        public int EventId
        {
            get { return _eventId; }
            set
            {
                if (value == _eventId) return;
                _eventId = value;
                OnPropertyChanged("EventId");
            }
        }

        [DataMember]
        public int EventSeverityId
        {
            get { return _eventSeverityId; }
            set
            {
                if (value == _eventSeverityId) return;
                _eventSeverityId = value;
                OnPropertyChanged("EventSeverityId");
            }
        }

        [DataMember]
        public string Event
        {
            get { return _event; }
            set
            {
                if (value == _event) return;
                _event = value;
                OnPropertyChanged("Event");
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
        public int EventCount
        {
            get { return _eventCount; }
            set
            {
                if (value == _eventCount) return;
                _eventCount = value;
                OnPropertyChanged("EventCount");
            }
        }
    }
}
