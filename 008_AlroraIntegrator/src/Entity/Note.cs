/*
 * Holds a note's data as a serializable data contract that reports its own changes. Each property
 * setter compares the incoming value with its backing field and, only when they differ, stores it
 * and calls OnPropertyChanged with the property's name, so listeners see one event per real
 * change. IsReference on the contract makes the serializer write shared objects once and link
 * later uses by reference, which keeps the RemoteAgent navigation member from being duplicated or
 * looping when it points back into the graph.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace Alrora.Integrator.Entity
{
    [Serializable]
    [DataContract(IsReference = true)]
    public class Note : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event only when at least one handler is attached. Being virtual, a derived
        /// class can override it to see every change raised by the setters.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                // The event args carry only the name, so a handler reads the new value back
                // through that property.
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region Private Field Variable

        /// <summary>
        /// Backing fields; the setters below are the only code that writes them, and assigning
        /// these fields directly would skip the change event.
        /// </summary>
        private Guid _noteKey;
        private Guid _remoteAgentKey;
        private string _text;
        private bool _isDeleted;
        private string _createdBy;
        private string _modifiedBy;
        private DateTime _createdDateTime;
        private DateTime _modifiedDateTime;
        private RemoteAgent _remoteAgent;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the [NoteKey].
        /// </summary>
        /// <value>The [NoteKey].</value>
        [DataMember]
        public Guid NoteKey
        {
            get { return _noteKey; }
            set
            {
                // Guid compares by value, so setting the same key again raises nothing.
                if (value != _noteKey)
                {
                    _noteKey = value;
                    OnPropertyChanged("NoteKey");
                }
            }
        }

        /// <summary>
        /// Gets or sets the [RemoteAgentKey].
        /// </summary>
        /// <value>The [RemoteAgentKey].</value>
        [DataMember]
        public Guid RemoteAgentKey
        {
            get { return _remoteAgentKey; }
            set
            {
                if (value != _remoteAgentKey)
                {
                    _remoteAgentKey = value;
                    OnPropertyChanged("RemoteAgentKey");
                }
            }
        }

        /// <summary>
        /// Gets or sets the [Text].
        /// </summary>
        /// <value>The [Text].</value>
        [DataMember]
        public string Text
        {
            get { return _text; }
            set
            {
                // String != compares contents ordinally, so assigning equal text held in another
                // instance raises nothing, while changing null to an empty string does raise.
                if (value != _text)
                {
                    _text = value;
                    OnPropertyChanged("Text");
                }
            }
        }

        /// <summary>
        /// Gets or sets the [IsDeleted].
        /// </summary>
        /// <value>The [IsDeleted].</value>
        [DataMember]
        public bool IsDeleted
        {
            get { return _isDeleted; }
            set
            {
                // A bool only raises when it actually flips.
                if (value != _isDeleted)
                {
                    _isDeleted = value;
                    OnPropertyChanged("IsDeleted");
                }
            }
        }

        /// <summary>
        /// Gets or sets the [CreatedBy].
        /// </summary>
        /// <value>The [CreatedBy].</value>
        [DataMember]
        public string CreatedBy
        {
            get { return _createdBy; }
            set
            {
                if (value != _createdBy)
                {
                    _createdBy = value;
                    OnPropertyChanged("CreatedBy");
                }
            }
        }

        /// <summary>
        /// Gets or sets the [ModifiedBy].
        /// </summary>
        /// <value>The [ModifiedBy].</value>
        [DataMember]
        public string ModifiedBy
        {
            get { return _modifiedBy; }
            set
            {
                if (value != _modifiedBy)
                {
                    _modifiedBy = value;
                    OnPropertyChanged("ModifiedBy");
                }
            }
        }

        /// <summary>
        /// Gets or sets the [CreatedDateTime].
        /// </summary>
        /// <value>The [CreatedDateTime].</value>
        [DataMember]
        public DateTime CreatedDateTime
        {
            get { return _createdDateTime; }
            set
            {
                // DateTime equality compares ticks and ignores Kind, so changing only the Kind of
                // an otherwise equal value stores nothing and raises nothing.
                if (value != _createdDateTime)
                {
                    _createdDateTime = value;
                    OnPropertyChanged("CreatedDateTime");
                }
            }
        }

        /// <summary>
        /// Gets or sets the [ModifiedDateTime].
        /// </summary>
        /// <value>The [ModifiedDateTime].</value>
        [DataMember]
        public DateTime ModifiedDateTime
        {
            get { return _modifiedDateTime; }
            set
            {
                if (value != _modifiedDateTime)
                {
                    _modifiedDateTime = value;
                    OnPropertyChanged("ModifiedDateTime");
                }
            }
        }

        #endregion

        #region Navigation Properties
        /// <summary>
        /// Serialized with the note; with IsReference the agent is written once and later uses
        /// point back to it.
        /// </summary>
        [DataMember]
        public virtual RemoteAgent RemoteAgent
        {
            get { return _remoteAgent; }
            set
            {
                // The object casts force a reference check, so a distinct instance with equal data
                // still counts as a change, whatever equality RemoteAgent defines.
                if ((object)value != (object)_remoteAgent)
                {
                    _remoteAgent = value;
                    OnPropertyChanged("RemoteAgent");
                }
            }
        }
        #endregion
    }
}
