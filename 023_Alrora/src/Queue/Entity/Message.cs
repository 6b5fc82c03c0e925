using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Alrora.Queue.Entity
{
    /// <summary>
    /// One queued message of a device; its content is in MessageData (table Message).
    /// </summary>
    [DataContract(IsReference = true)]
    [Serializable]
    public partial class Message : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        private long _messageId;
        private short _externalDeviceId;
        private long _messageDataId;
        private string _queueTypeCode;
        private Guid? _correlationKey;
        private bool _hasProcessingHistory;
        private string _sourceUri;
        private string _messageType;
        private string _messageIdentifier;
        private DateTime? _messageDateTime;
        private string _patientId;
        private string _accountNumber;
        private string _examId;
        private string _keywords;
        private int _messageSize;
        private int _attachmentSize;
        private DateTime _createdDateTime;
        private DateTime _modifiedDateTime;
        private ExternalDevice _externalDevice;
        private MessageData _messageData;
        private ObservableCollection<ProcessingHistory> _processingHistories = new ObservableCollection<ProcessingHistory>();

        [DataMember]
        public long MessageId
        {
            get { return _messageId; }
            set
            {
                if (value == _messageId) return;
                _messageId = value;
                OnPropertyChanged("MessageId");
            }
        }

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
        public long MessageDataId
        {
            get { return _messageDataId; }
            set
            {
                if (value == _messageDataId) return;
                _messageDataId = value;
                OnPropertyChanged("MessageDataId");
            }
        }

        [DataMember]
        public string QueueTypeCode
        {
            get { return _queueTypeCode; }
            set
            {
                if (value == _queueTypeCode) return;
                _queueTypeCode = value;
                OnPropertyChanged("QueueTypeCode");
            }
        }

        [DataMember]
        public Guid? CorrelationKey
        {
            get { return _correlationKey; }
            set
            {
                if (value == _correlationKey) return;
                _correlationKey = value;
                OnPropertyChanged("CorrelationKey");
            }
        }

        [DataMember]
        public bool HasProcessingHistory
        {
            get { return _hasProcessingHistory; }
            set
            {
                if (value == _hasProcessingHistory) return;
                _hasProcessingHistory = value;
                OnPropertyChanged("HasProcessingHistory");
            }
        }

        [DataMember]
        public string SourceUri
        {
            get { return _sourceUri; }
            set
            {
                if (value == _sourceUri) return;
                _sourceUri = value;
                OnPropertyChanged("SourceUri");
            }
        }

        [DataMember]
        public string MessageType
        {
            get { return _messageType; }
            set
            {
                if (value == _messageType) return;
                _messageType = value;
                OnPropertyChanged("MessageType");
            }
        }

        [DataMember]
        public string MessageIdentifier
        {
            get { return _messageIdentifier; }
            set
            {
                if (value == _messageIdentifier) return;
                _messageIdentifier = value;
                OnPropertyChanged("MessageIdentifier");
            }
        }

        [DataMember]
        public DateTime? MessageDateTime
        {
            get { return _messageDateTime; }
            set
            {
                if (value == _messageDateTime) return;
                _messageDateTime = value;
                OnPropertyChanged("MessageDateTime");
            }
        }

        [DataMember]
        public string PatientId
        {
            get { return _patientId; }
            set
            {
                if (value == _patientId) return;
                _patientId = value;
                OnPropertyChanged("PatientId");
            }
        }

        [DataMember]
        public string AccountNumber
        {
            get { return _accountNumber; }
            set
            {
                if (value == _accountNumber) return;
                _accountNumber = value;
                OnPropertyChanged("AccountNumber");
            }
        }

        [DataMember]
        public string ExamId
        {
            get { return _examId; }
            set
            {
                if (value == _examId) return;
                _examId = value;
                OnPropertyChanged("ExamId");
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
        public int MessageSize
        {
            get { return _messageSize; }
            set
            {
                if (value == _messageSize) return;
                _messageSize = value;
                OnPropertyChanged("MessageSize");
            }
        }

        [DataMember]
        public int AttachmentSize
        {
            get { return _attachmentSize; }
            set
            {
                if (value == _attachmentSize) return;
                _attachmentSize = value;
                OnPropertyChanged("AttachmentSize");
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
        public virtual ExternalDevice ExternalDevice
        {
            get { return _externalDevice; }
            set
            {
                if (ReferenceEquals(value, _externalDevice)) return;
                _externalDevice = value;
                OnPropertyChanged("ExternalDevice");
            }
        }

        [DataMember]
        public virtual MessageData MessageData
        {
            get { return _messageData; }
            set
            {
                if (ReferenceEquals(value, _messageData)) return;
                _messageData = value;
                OnPropertyChanged("MessageData");
            }
        }

        [DataMember]
        public virtual ObservableCollection<ProcessingHistory> ProcessingHistories
        {
            get { return _processingHistories; }
            set
            {
                if (ReferenceEquals(value, _processingHistories)) return;
                _processingHistories = value;
                OnPropertyChanged("ProcessingHistories");
            }
        }
    }
}
