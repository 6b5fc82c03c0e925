using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using Alrora.Core;

namespace Alrora.Integrator.Entity
{
    /// <summary>
    /// Alert contains the entity information for Alert entity.
    /// </summary>
    [Serializable]
    [DataContract(IsReference = true)]
    public class Alert : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Listeners are told only when a setter really changes a value, since each setter
            // compares before assigning. Reading the event into a local first would close the gap
            // where the last handler is removed between the check and the call.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region Private Field Variable

        private long _alertId;
        private Guid _remoteAgentKey;
        private Guid? _channelKey;
        private Guid? _deviceKey;
        private int _eventSeverity;
        private int _eventId;
        private string _alertText;
        private DateTime _eventDateTime;
        private DateTime _createdDateTime;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the AlertId.
        /// </summary>
        /// <value>The AlertId.</value>
        [DataMember]
        public long AlertId
        {
            get { return _alertId; }
            set
            {
                if (value != _alertId)
                {
                    _alertId = value;
                    OnPropertyChanged("AlertId");
                }
            }
        }

        /// <summary>
        /// Gets or sets the RemoteAgentKey.
        /// </summary>
        /// <value>The RemoteAgentKey.</value>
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
        /// Gets or sets the ChannelKey.
        /// </summary>
        /// <value>The ChannelKey.</value>
        [DataMember]
        public Guid? ChannelKey
        {
            get { return _channelKey; }
            set
            {
                // Nullable comparison counts null as equal to null and a value as different from
                // null, so clearing a key that is already empty raises nothing.
                if (value != _channelKey)
                {
                    _channelKey = value;
                    OnPropertyChanged("ChannelKey");
                }
            }
        }

        /// <summary>
        /// Gets or sets the DeviceKey.
        /// </summary>
        /// <value>The DeviceKey.</value>
        [DataMember]
        public Guid? DeviceKey
        {
            get { return _deviceKey; }
            set
            {
                if (value != _deviceKey)
                {
                    _deviceKey = value;
                    OnPropertyChanged("DeviceKey");
                }
            }
        }

        /// <summary>
        /// Gets or sets the EventSeverity.
        /// </summary>
        /// <value>The EventSeverity.</value>
        [DataMember]
        public int EventSeverity
        {
            get { return _eventSeverity; }
            set
            {
                if (value != _eventSeverity)
                {
                    _eventSeverity = value;
                    OnPropertyChanged("EventSeverity");
                }
            }
        }

        /// <summary>
        /// Gets or sets the EventId.
        /// </summary>
        /// <value>The EventId.</value>
        [DataMember]
        public int EventId
        {
            get { return _eventId; }
            set
            {
                if (value != _eventId)
                {
                    _eventId = value;
                    OnPropertyChanged("EventId");
                }
            }
        }

        /// <summary>
        /// Gets or sets the AlertText.
        /// </summary>
        /// <value>The AlertText.</value>
        [DataMember]
        public string AlertText
        {
            get { return _alertText; }
            set
            {
                // String inequality compares contents, so setting an equal string held in a
                // different instance raises no notification.
                if (value != _alertText)
                {
                    _alertText = value;
                    OnPropertyChanged("AlertText");
                }
            }
        }

        /// <summary>
        /// Gets or sets the EventDateTime.
        /// </summary>
        /// <value>The EventDateTime.</value>
        [DataMember]
        public DateTime EventDateTime
        {
            get { return _eventDateTime; }
            set
            {
                if (value != _eventDateTime)
                {
                    _eventDateTime = value;
                    OnPropertyChanged("EventDateTime");
                }
            }
        }

        /// <summary>
        /// Gets or sets the CreatedDateTime.
        /// </summary>
        /// <value>The CreatedDateTime.</value>
        [DataMember]
        public DateTime CreatedDateTime
        {
            get { return _createdDateTime; }
            set
            {
                if (value != _createdDateTime)
                {
                    _createdDateTime = value;
                    OnPropertyChanged("CreatedDateTime");
                }
            }
        }

        public DateTime LocalCreatedDateTime
        {
            // The value is CreatedDateTime converted with ToLocalTime. A
            // value of Unspecified kind is treated as UTC, while a Local one is returned
            // unchanged. This property has no DataMember, so clients work it out again from the
            // CreatedDateTime they receive.
            get { return CreatedDateTime.ToLocalTime(); }
        }

        public string EventSnippet
        {
            // The text is cut to 250 characters by Truncate, then every CRLF pair is removed so
            // the preview fits on one line. Because the pairs are removed after truncation, the
            // result can be shorter than 250, and a lone CR or LF stays in place. A null AlertText
            // fails here unless Truncate accepts null.
            get { return AlertText.Truncate(250, true).Replace("\r\n", ""); }
        }

        #endregion

        #region Navigation Properties

        /// <summary>
        /// This property has no DataMember, so with the DataContractSerializer it never crosses the
        /// wire and comes back null on the receiving side. Setting it raises no change
        /// notification.
        /// </summary>
        public RemoteAgent RemoteAgent { get; set; }

        #endregion
    }
}
