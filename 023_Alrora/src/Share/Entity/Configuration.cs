using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Alrora.Share.Entity
{
    /// <summary>
    /// A stored configuration blob, addressed by Namespace and ConfigurationKey (table Configuration).
    /// </summary>
    [DataContract(IsReference = true)]
    [Serializable]
    public partial class Configuration : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        private int _configurationId;
        private string _namespace;
        private Guid _configurationKey;
        private byte[] _configurationBytes;
        private byte[] _rowversion;
        private DateTime _createdDateTime;
        private DateTime _modifiedDateTime;

        [DataMember]
        public int ConfigurationId
        {
            get { return _configurationId; }
            set
            {
                if (value == _configurationId) return;
                _configurationId = value;
                OnPropertyChanged("ConfigurationId");
            }
        }

        [DataMember]
        public string Namespace
        {
            get { return _namespace; }
            set
            {
                if (value == _namespace) return;
                _namespace = value;
                OnPropertyChanged("Namespace");
            }
        }

        [DataMember]
        public Guid ConfigurationKey
        {
            get { return _configurationKey; }
            set
            {
                if (value == _configurationKey) return;
                _configurationKey = value;
                OnPropertyChanged("ConfigurationKey");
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
    }
}
