using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Alrora.Share.Entity
{
    /// <summary>
    /// A note kept on a channel group, repository or attachment (table Note).
    /// </summary>
    [DataContract(IsReference = true)]
    [Serializable]
    public partial class Note : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        private Guid _noteKey;
        private string _data;
        private Guid? _attachmentKey;
        private string _createdBy;
        private string _modifiedBy;
        private DateTime _createdDateTime;
        private DateTime _modifiedDateTime;
        private Attachment _attachment;

        [DataMember]
        public Guid NoteKey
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
        public string Data
        {
            get { return _data; }
            set
            {
                if (value == _data) return;
                _data = value;
                OnPropertyChanged("Data");
            }
        }

        [DataMember]
        public Guid? AttachmentKey
        {
            get { return _attachmentKey; }
            set
            {
                if (value == _attachmentKey) return;
                _attachmentKey = value;
                OnPropertyChanged("AttachmentKey");
            }
        }

        [DataMember]
        public string CreatedBy
        {
            get { return _createdBy; }
            set
            {
                if (value == _createdBy) return;
                _createdBy = value;
                OnPropertyChanged("CreatedBy");
            }
        }

        [DataMember]
        public string ModifiedBy
        {
            get { return _modifiedBy; }
            set
            {
                if (value == _modifiedBy) return;
                _modifiedBy = value;
                OnPropertyChanged("ModifiedBy");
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
        public virtual Attachment Attachment
        {
            get { return _attachment; }
            set
            {
                if (ReferenceEquals(value, _attachment)) return;
                _attachment = value;
                OnPropertyChanged("Attachment");
            }
        }
    }
}
