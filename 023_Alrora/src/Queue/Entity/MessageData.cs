/*
 * Holds a message payload as a data contract entity whose setters report changes. Each setter
 * compares the new value with its backing field and, only when they differ, stores it and calls
 * OnPropertyChanged with the property name, which raises PropertyChanged. The payload is an opaque
 * byte array with a plugin class name, a storage format byte and a creation time, and Messages
 * gathers the messages sharing it. IsReference makes the serializer write a shared object once and
 * refer back to it, so graphs whose objects point at each other can be serialized.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.ComponentModel;
namespace Alrora.Queue.Entity
{
	/// <summary>
	/// Contains the contents of a message. There is a one-to-many relationship between 
	/// message data and the messages belonging to this data (because in a fork of is the 
	/// time there can be many messages linked to the same data)
	/// </summary>
	// ReSharper disable DoNotCallOverridableMethodsInConstructor
    [Serializable()]
    [DataContract(IsReference = true)]
    public class MessageData : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the handler first means a subscriber removed on another thread after the
            // null check cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private long _messageDataId;
        [DataMember]
        public long MessageDataId
        {
            get
            {
                return _messageDataId;
            }
            set
            {
                // Assigning the current value again raises nothing; every setter in this class
                // uses the same guard.
                if (value != _messageDataId)
                {
                    _messageDataId = value;
                    OnPropertyChanged("MessageDataId");
                }
            }
        }

        private string _pluginClassName;
        [DataMember]
        public string PluginClassName
        {
            get
            {
                return _pluginClassName;
            }
            set
            {
                if (value != _pluginClassName)
                {
                    _pluginClassName = value;
                    OnPropertyChanged("PluginClassName");
                }
            }
        }

        private byte _dataStorageFormat;
        [DataMember]
        public byte DataStorageFormat
        {
            get
            {
                return _dataStorageFormat;
            }
            set
            {
                if (value != _dataStorageFormat)
                {
                    _dataStorageFormat = value;
                    OnPropertyChanged("DataStorageFormat");
                }
            }
        }

        private byte[] _messageDataBytes;
        [DataMember]
        public byte[] MessageDataBytes
        {
            get
            {
                return _messageDataBytes;
            }
            set
            {
                // Arrays compare by reference: a new array with identical bytes still raises the
                // event, while editing bytes inside the current array raises nothing.
                if (value != _messageDataBytes)
                {
                    _messageDataBytes = value;
                    OnPropertyChanged("MessageDataBytes");
                }
            }
        }

        private DateTime _createdDateTime;
        [DataMember]
        public DateTime CreatedDateTime
        {
            get
            {
                return _createdDateTime;
            }
            set
            {
                if (value != _createdDateTime)
                {
                    _createdDateTime = value;
                    OnPropertyChanged("CreatedDateTime");
                }
            }
        }

        /// <summary>
        /// New instances start with an empty collection; the data contract serializer skips field
        /// initializers, so a deserialized instance holds only what the data supplied.
        /// </summary>
        private ObservableCollection<Message> _messages = new ObservableCollection<Message>();
        [DataMember]
        public virtual ObservableCollection<Message> Messages
        {
            get
            {
                return _messages;
            }
            set
            {
                // Adding or removing messages fires the collection's own CollectionChanged event,
                // not this PropertyChanged.
                if (value != _messages)
                {
                    _messages = value;
                    OnPropertyChanged("Messages");
                }
            }
        }
    }
    // ReSharper restore DoNotCallOverridableMethodsInConstructor
}
