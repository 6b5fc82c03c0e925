using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Alrora.Integrator.Entity
{
    /// <summary>
    /// A contact person of a remote agent's site. Only one contact of an agent is primary:
    /// setting IsPrimaryContact clears it on the agent's other contacts.
    /// </summary>
    [Serializable]
    [DataContract(IsReference = true)]
    public class Contact : INotifyPropertyChanged, IEditableObject
    {
        private System.Guid _contactKey;
        private System.Guid _remoteAgentKey;
        private bool _isPrimaryContact;
        private string _firstName;
        private string _lastName;
        private string _emailAddress;
        private string _note;
        private System.DateTime _createdDateTime;
        private System.DateTime _modifiedDateTime;
        private RemoteAgent _remoteAgent;
        [NonSerialized]
        private Contact _snapshot;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        [DataMember]
        public System.Guid ContactKey
        {
            get { return _contactKey; }
            set
            {
                if (_contactKey != value)
                {
                    _contactKey = value;
                    OnPropertyChanged("ContactKey");
                }
            }
        }

        [DataMember]
        public System.Guid RemoteAgentKey
        {
            get { return _remoteAgentKey; }
            set
            {
                if (_remoteAgentKey != value)
                {
                    _remoteAgentKey = value;
                    OnPropertyChanged("RemoteAgentKey");
                }
            }
        }

        [DataMember]
        public string FirstName
        {
            get { return _firstName; }
            set
            {
                if (_firstName != value)
                {
                    _firstName = value;
                    OnPropertyChanged("FirstName");
                }
            }
        }

        [DataMember]
        public string LastName
        {
            get { return _lastName; }
            set
            {
                if (_lastName != value)
                {
                    _lastName = value;
                    OnPropertyChanged("LastName");
                }
            }
        }

        [DataMember]
        public string EmailAddress
        {
            get { return _emailAddress; }
            set
            {
                if (_emailAddress != value)
                {
                    _emailAddress = value;
                    OnPropertyChanged("EmailAddress");
                }
            }
        }

        [DataMember]
        public string Note
        {
            get { return _note; }
            set
            {
                if (_note != value)
                {
                    _note = value;
                    OnPropertyChanged("Note");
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

        [DataMember]
        public bool IsPrimaryContact
        {
            get { return _isPrimaryContact; }
            set
            {
                if (_isPrimaryContact != value)
                {
                    _isPrimaryContact = value;
                    OnPropertyChanged("IsPrimaryContact");
                    if (value && RemoteAgent != null)
                    {
                        foreach (var other in RemoteAgent.Contacts)
                        {
                            if (other != this)
                                other.IsPrimaryContact = false;
                        }
                    }
                }
            }
        }

        [DataMember]
        public virtual RemoteAgent RemoteAgent
        {
            get { return _remoteAgent; }
            set
            {
                if (_remoteAgent != value)
                {
                    _remoteAgent = value;
                    OnPropertyChanged("RemoteAgent");
                }
            }
        }

        public void BeginEdit()
        {
            _snapshot = (Contact)MemberwiseClone();
        }

        public void EndEdit()
        {
            _snapshot = null;
        }

        public void CancelEdit()
        {
            if (_snapshot == null)
                return;
            FirstName = _snapshot.FirstName;
            LastName = _snapshot.LastName;
            EmailAddress = _snapshot.EmailAddress;
            Note = _snapshot.Note;
            IsPrimaryContact = _snapshot.IsPrimaryContact;
            _snapshot = null;
        }
    }
}
