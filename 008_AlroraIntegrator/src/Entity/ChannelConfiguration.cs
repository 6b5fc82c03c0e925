using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Alrora.Integrator.Entity
{
    /// <summary>
    /// One saved version of a channel: the exported channel as bytes.
    /// </summary>
    [Serializable]
    [DataContract(IsReference = true)]
    public class ChannelConfiguration : INotifyPropertyChanged
    {
        private System.Guid _channelConfigurationKey;
        private System.Guid _channelKey;
        private byte[] _channelBytes;
        private string _description;
        private bool _isDeleted;
        private System.DateTime? _exportedModifiedDateTime;
        private string _createdByUser;
        private System.DateTime _createdDateTime;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        [DataMember]
        public System.Guid ChannelConfigurationKey
        {
            get { return _channelConfigurationKey; }
            set
            {
                if (_channelConfigurationKey != value)
                {
                    _channelConfigurationKey = value;
                    OnPropertyChanged("ChannelConfigurationKey");
                }
            }
        }

        [DataMember]
        public System.Guid ChannelKey
        {
            get { return _channelKey; }
            set
            {
                if (_channelKey != value)
                {
                    _channelKey = value;
                    OnPropertyChanged("ChannelKey");
                }
            }
        }

        [DataMember]
        public byte[] ChannelBytes
        {
            get { return _channelBytes; }
            set
            {
                if (_channelBytes != value)
                {
                    _channelBytes = value;
                    OnPropertyChanged("ChannelBytes");
                }
            }
        }

        [DataMember]
        public string Description
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    _description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        [DataMember]
        public bool IsDeleted
        {
            get { return _isDeleted; }
            set
            {
                if (_isDeleted != value)
                {
                    _isDeleted = value;
                    OnPropertyChanged("IsDeleted");
                }
            }
        }

        [DataMember]
        public System.DateTime? ExportedModifiedDateTime
        {
            get { return _exportedModifiedDateTime; }
            set
            {
                if (_exportedModifiedDateTime != value)
                {
                    _exportedModifiedDateTime = value;
                    OnPropertyChanged("ExportedModifiedDateTime");
                }
            }
        }

        [DataMember]
        public string CreatedByUser
        {
            get { return _createdByUser; }
            set
            {
                if (_createdByUser != value)
                {
                    _createdByUser = value;
                    OnPropertyChanged("CreatedByUser");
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
    }
}
