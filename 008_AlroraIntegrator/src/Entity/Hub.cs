using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Alrora.Integrator.Entity
{
    /// <summary>
    /// A hub of the data center that remote agents connect to. The management screens edit it
    /// through IEditableObject: BeginEdit keeps a snapshot that CancelEdit restores.
    /// </summary>
    [Serializable]
    [DataContract(IsReference = true)]
    public class Hub : INotifyPropertyChanged, IEditableObject
    {
        /// <summary>
        /// The key of the pseudo hub that stands for every hub in filters.
        /// </summary>
        public static readonly Guid AllHubKey = new Guid("ffffffff-ffff-ffff-ffff-ffffffffffff");

        private System.Guid _hubKey;
        private string _hostname;
        private string _internalUri;
        private string _externalUri;
        private int _hubSecurityType;
        private string _certificateName;
        private string _certificateIssuer;
        private System.DateTime? _certificateExpiryDate;
        private int? _certificateKeyLength;
        private string _lastError;
        private System.DateTime _createdDateTime;
        private System.DateTime _modifiedDateTime;
        [NonSerialized]
        private Hub _snapshot;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        [DataMember]
        public System.Guid HubKey
        {
            get { return _hubKey; }
            set
            {
                if (_hubKey != value)
                {
                    _hubKey = value;
                    OnPropertyChanged("HubKey");
                }
            }
        }

        [DataMember]
        public string Hostname
        {
            get { return _hostname; }
            set
            {
                if (_hostname != value)
                {
                    _hostname = value;
                    OnPropertyChanged("Hostname");
                }
            }
        }

        [DataMember]
        public string InternalUri
        {
            get { return _internalUri; }
            set
            {
                if (_internalUri != value)
                {
                    _internalUri = value;
                    OnPropertyChanged("InternalUri");
                }
            }
        }

        [DataMember]
        public string ExternalUri
        {
            get { return _externalUri; }
            set
            {
                if (_externalUri != value)
                {
                    _externalUri = value;
                    OnPropertyChanged("ExternalUri");
                }
            }
        }

        [DataMember]
        public int HubSecurityType
        {
            get { return _hubSecurityType; }
            set
            {
                if (_hubSecurityType != value)
                {
                    _hubSecurityType = value;
                    OnPropertyChanged("HubSecurityType");
                }
            }
        }

        [DataMember]
        public string CertificateName
        {
            get { return _certificateName; }
            set
            {
                if (_certificateName != value)
                {
                    _certificateName = value;
                    OnPropertyChanged("CertificateName");
                }
            }
        }

        [DataMember]
        public string CertificateIssuer
        {
            get { return _certificateIssuer; }
            set
            {
                if (_certificateIssuer != value)
                {
                    _certificateIssuer = value;
                    OnPropertyChanged("CertificateIssuer");
                }
            }
        }

        [DataMember]
        public System.DateTime? CertificateExpiryDate
        {
            get { return _certificateExpiryDate; }
            set
            {
                if (_certificateExpiryDate != value)
                {
                    _certificateExpiryDate = value;
                    OnPropertyChanged("CertificateExpiryDate");
                }
            }
        }

        [DataMember]
        public int? CertificateKeyLength
        {
            get { return _certificateKeyLength; }
            set
            {
                if (_certificateKeyLength != value)
                {
                    _certificateKeyLength = value;
                    OnPropertyChanged("CertificateKeyLength");
                }
            }
        }

        [DataMember]
        public string LastError
        {
            get { return _lastError; }
            set
            {
                if (_lastError != value)
                {
                    _lastError = value;
                    OnPropertyChanged("LastError");
                }
            }
        }

        [DataMember]
        public System.DateTime CreatedDateTime
        {
            get { return _createdDateTime; }
            set
            {
                if (_createdDateTime != value)
                {
                    _createdDateTime = value;
                    OnPropertyChanged("CreatedDateTime");
                }
            }
        }

        [DataMember]
        public System.DateTime ModifiedDateTime
        {
            get { return _modifiedDateTime; }
            set
            {
                if (_modifiedDateTime != value)
                {
                    _modifiedDateTime = value;
                    OnPropertyChanged("ModifiedDateTime");
                }
            }
        }

        public bool IsAllHub
        {
            get { return HubKey == AllHubKey; }
        }

        public string DisplayName
        {
            get { return Hostname; }
        }

        public bool HasSnapshot
        {
            get { return _snapshot != null; }
        }

        /// <summary>
        /// True while an edit is open and a value differs from the snapshot.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                return _snapshot != null && (Hostname != _snapshot.Hostname || InternalUri != _snapshot.InternalUri
                    || ExternalUri != _snapshot.ExternalUri || HubSecurityType != _snapshot.HubSecurityType);
            }
        }

        public void BeginEdit()
        {
            _snapshot = (Hub)MemberwiseClone();
        }

        public void EndEdit()
        {
            _snapshot = null;
        }

        public void CancelEdit()
        {
            if (_snapshot == null)
                return;
            Hostname = _snapshot.Hostname;
            InternalUri = _snapshot.InternalUri;
            ExternalUri = _snapshot.ExternalUri;
            HubSecurityType = _snapshot.HubSecurityType;
            _snapshot = null;
        }
    }
}
