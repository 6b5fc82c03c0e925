/*
 * RemoteAgent is a serializable entity for one remote agent: its identity, site details, message
 * counters, activity timestamps and related channels, contacts, notes and hub. Every serialized
 * property follows the same pattern: the setter compares the new value with its backing field and
 * raises PropertyChanged only when they differ, so bound views refresh only on real changes.
 * UpdateFrom refreshes an existing instance from a newer copy through those setters, so listeners
 * hear only about fields that changed. IsEditorOpen lets a caller keep SiteName and Keywords from
 * being overwritten during that refresh. IsNew, IsEditorOpen and the computed properties carry no
 * DataMember, so data contract serialization leaves them out.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace Alrora.Integrator.Entity
{
    /// <summary>
    /// IsReference = true makes the DataContractSerializer write each instance once and point to it
    /// after that, so a graph with shared or cyclic references deserializes to the same object
    /// identities.
    /// </summary>
    [Serializable]
    [DataContract(IsReference = true)]
    public class RemoteAgent : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields are assigned only through the property setters or initializers below, so
        /// every change made through this class passes through the equality check and the
        /// notification.
        /// </summary>
        private System.Guid _remoteAgentKey;
        private System.Guid _installationKey;
        /// <summary>
        /// Nullable, unlike InstallationKey, so an agent can have no thumbprint; lifted != treats
        /// null and null as equal, so clearing an already empty thumbprint raises no event.
        /// </summary>
        private System.Guid? _installationThumbprint;
        private System.Guid _hubKey;
        private bool _isAuthorized;
        private string _authorizedByUser;
        private System.DateTime? _authorizedDateTime;
        private string _siteName;
        private string _keywords;
        private bool _isProduction;
        private string _machineName;
        private string _iPAddress;
        private string _city;
        private string _state;
        private string _country;
        private string _softwareVersion;
        private int _queued;
        private int _processed;
        private int _errored;
        private int _alertCount;
        private int _channelCount;
        private int _channelRunningCount;
        private int _invalidChannelStateCount;
        private System.DateTime? _lastQueuedDateTime;
        private System.DateTime? _lastProcessedDateTime;
        private System.DateTime? _lastErroredDateTime;
        private System.DateTime? _lastAlertDateTime;
        private System.DateTime? _lastConnectionDateTime;
        private System.DateTime? _lastHeartbeatDateTime;
        private DateTimeOffset _remoteDateTimeOffset;
        private int _lastStatsReceiveRateInBytesPerSecond;
        private int _networkRateInBytesPerSecond;
        private bool _isDeleted;
        /// <summary>
        /// The setter compares arrays by reference, so assigning a different array with the same
        /// bytes still counts as a change and raises the event.
        /// </summary>
        private byte[] _rowversion;
        private string _createdByUser;
        private System.DateTime _createdDateTime;
        private System.DateTime _modifiedDateTime;
        private Hub _hub;
        /// <summary>
        /// The collections start empty rather than null, so a new instance can have items added at
        /// once; their setters still accept any reference, null included.
        /// </summary>
        private ObservableCollection<Channel> _channels = new ObservableCollection<Channel>();
        private ObservableCollection<Contact> _contacts = new ObservableCollection<Contact>();
        private ObservableCollection<Note> _notes = new ObservableCollection<Note>();

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The delegate is copied to a local first, so a handler removed on another thread between
        /// the null check and the call cannot leave a null delegate to invoke; being virtual, a
        /// subclass can hook every notification here.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        [DataMember]
        public System.Guid RemoteAgentKey
        {
            get { return _remoteAgentKey; }
            set
            {
                // Same-value assignments are ignored, so setting RemoteAgentKey to the key it
                // already holds raises nothing; UpdateFrom relies on this to notify only fields
                // that really differ.
                if(value != _remoteAgentKey)
                {
                    _remoteAgentKey = value;
                    OnPropertyChanged("RemoteAgentKey");
                }
            }
        }

        [DataMember]
        public System.Guid InstallationKey
        {
            get { return _installationKey; }
            set
            {
                if(value != _installationKey)
                {
                    _installationKey = value;
                    OnPropertyChanged("InstallationKey");
                }
            }
        }

        [DataMember]
        public System.Guid? InstallationThumbprint
        {
            get { return _installationThumbprint; }
            set
            {
                if(value != _installationThumbprint)
                {
                    _installationThumbprint = value;
                    OnPropertyChanged("InstallationThumbprint");
                }
            }
        }

        [DataMember]
        public System.Guid HubKey
        {
            get { return _hubKey; }
            set
            {
                if(value != _hubKey)
                {
                    _hubKey = value;
                    OnPropertyChanged("HubKey");
                }
            }
        }

        [DataMember]
        public bool IsAuthorized
        {
            get { return _isAuthorized; }
            set
            {
                if(value != _isAuthorized)
                {
                    _isAuthorized = value;
                    OnPropertyChanged("IsAuthorized");
                }
            }
        }

        [DataMember]
        public string AuthorizedByUser
        {
            get { return _authorizedByUser; }
            set
            {
                // String != compares text, not references, so a new string with the same
                // characters is not treated as a change.
                if(value != _authorizedByUser)
                {
                    _authorizedByUser = value;
                    OnPropertyChanged("AuthorizedByUser");
                }
            }
        }

        [DataMember]
        public System.DateTime? AuthorizedDateTime
        {
            get { return _authorizedDateTime; }
            set
            {
                // Lifted comparison on DateTime?: null to a value, a value to null, and one value
                // to another each raise the event; null to null does not.
                if(value != _authorizedDateTime)
                {
                    _authorizedDateTime = value;
                    OnPropertyChanged("AuthorizedDateTime");
                }
            }
        }

        [DataMember]
        public string SiteName
        {
            get { return _siteName; }
            set
            {
                if(value != _siteName)
                {
                    _siteName = value;
                    OnPropertyChanged("SiteName");
                }
            }
        }

        [DataMember]
        public string Keywords
        {
            get { return _keywords; }
            set
            {
                if(value != _keywords)
                {
                    _keywords = value;
                    OnPropertyChanged("Keywords");
                }
            }
        }

        [DataMember]
        public bool IsProduction
        {
            get { return _isProduction; }
            set
            {
                if(value != _isProduction)
                {
                    _isProduction = value;
                    OnPropertyChanged("IsProduction");
                }
            }
        }

        [DataMember]
        public string MachineName
        {
            get { return _machineName; }
            set
            {
                if(value != _machineName)
                {
                    _machineName = value;
                    OnPropertyChanged("MachineName");
                }
            }
        }

        [DataMember]
        public string IPAddress
        {
            get { return _iPAddress; }
            set
            {
                if(value != _iPAddress)
                {
                    _iPAddress = value;
                    OnPropertyChanged("IPAddress");
                }
            }
        }

        [DataMember]
        public string City
        {
            get { return _city; }
            set
            {
                if(value != _city)
                {
                    _city = value;
                    OnPropertyChanged("City");
                }
            }
        }

        [DataMember]
        public string State
        {
            get { return _state; }
            set
            {
                if(value != _state)
                {
                    _state = value;
                    OnPropertyChanged("State");
                }
            }
        }

        [DataMember]
        public string Country
        {
            get { return _country; }
            set
            {
                if(value != _country)
                {
                    _country = value;
                    OnPropertyChanged("Country");
                }
            }
        }

        [DataMember]
        public string SoftwareVersion
        {
            get { return _softwareVersion; }
            set
            {
                if(value != _softwareVersion)
                {
                    _softwareVersion = value;
                    OnPropertyChanged("SoftwareVersion");
                }
            }
        }

        [DataMember]
        public int Queued
        {
            get { return _queued; }
            set
            {
                if(value != _queued)
                {
                    _queued = value;
                    OnPropertyChanged("Queued");
                }
            }
        }

        [DataMember]
        public int Processed
        {
            get { return _processed; }
            set
            {
                if(value != _processed)
                {
                    _processed = value;
                    OnPropertyChanged("Processed");
                }
            }
        }

        [DataMember]
        public int Errored
        {
            get { return _errored; }
            set
            {
                if(value != _errored)
                {
                    _errored = value;
                    OnPropertyChanged("Errored");
                }
            }
        }

        [DataMember]
        public int AlertCount
        {
            get { return _alertCount; }
            set
            {
                if(value != _alertCount)
                {
                    _alertCount = value;
                    OnPropertyChanged("AlertCount");
                }
            }
        }

        [DataMember]
        public int ChannelCount
        {
            get { return _channelCount; }
            set
            {
                if(value != _channelCount)
                {
                    _channelCount = value;
                    OnPropertyChanged("ChannelCount");
                }
            }
        }

        [DataMember]
        public int ChannelRunningCount
        {
            get { return _channelRunningCount; }
            set
            {
                if(value != _channelRunningCount)
                {
                    _channelRunningCount = value;
                    OnPropertyChanged("ChannelRunningCount");
                }
            }
        }

        [DataMember]
        public int InvalidChannelStateCount
        {
            get { return _invalidChannelStateCount; }
            set
            {
                if(value != _invalidChannelStateCount)
                {
                    _invalidChannelStateCount = value;
                    OnPropertyChanged("InvalidChannelStateCount");
                }
            }
        }

        [DataMember]
        public System.DateTime? LastQueuedDateTime
        {
            get { return _lastQueuedDateTime; }
            set
            {
                if(value != _lastQueuedDateTime)
                {
                    _lastQueuedDateTime = value;
                    OnPropertyChanged("LastQueuedDateTime");
                }
            }
        }

        [DataMember]
        public System.DateTime? LastProcessedDateTime
        {
            get { return _lastProcessedDateTime; }
            set
            {
                if(value != _lastProcessedDateTime)
                {
                    _lastProcessedDateTime = value;
                    OnPropertyChanged("LastProcessedDateTime");
                }
            }
        }

        [DataMember]
        public System.DateTime? LastErroredDateTime
        {
            get { return _lastErroredDateTime; }
            set
            {
                if(value != _lastErroredDateTime)
                {
                    _lastErroredDateTime = value;
                    OnPropertyChanged("LastErroredDateTime");
                }
            }
        }

        [DataMember]
        public System.DateTime? LastAlertDateTime
        {
            get { return _lastAlertDateTime; }
            set
            {
                if(value != _lastAlertDateTime)
                {
                    _lastAlertDateTime = value;
                    OnPropertyChanged("LastAlertDateTime");
                }
            }
        }

        [DataMember]
        public System.DateTime? LastConnectionDateTime
        {
            get { return _lastConnectionDateTime; }
            set
            {
                if(value != _lastConnectionDateTime)
                {
                    _lastConnectionDateTime = value;
                    OnPropertyChanged("LastConnectionDateTime");
                }
            }
        }

        [DataMember]
        public System.DateTime? LastHeartbeatDateTime
        {
            get { return _lastHeartbeatDateTime; }
            set
            {
                if(value != _lastHeartbeatDateTime)
                {
                    _lastHeartbeatDateTime = value;
                    OnPropertyChanged("LastHeartbeatDateTime");
                }
            }
        }

        [DataMember]
        public DateTimeOffset RemoteDateTimeOffset
        {
            get { return _remoteDateTimeOffset; }
            set
            {
                // DateTimeOffset != compares instants, so a value for the same moment with a
                // different offset is treated as equal, and the stored offset is kept unchanged
                // without any event.
                if(value != _remoteDateTimeOffset)
                {
                    _remoteDateTimeOffset = value;
                    OnPropertyChanged("RemoteDateTimeOffset");
                }
            }
        }

        [DataMember]
        public int LastStatsReceiveRateInBytesPerSecond
        {
            get { return _lastStatsReceiveRateInBytesPerSecond; }
            set
            {
                if(value != _lastStatsReceiveRateInBytesPerSecond)
                {
                    _lastStatsReceiveRateInBytesPerSecond = value;
                    OnPropertyChanged("LastStatsReceiveRateInBytesPerSecond");
                }
            }
        }

        [DataMember]
        public int NetworkRateInBytesPerSecond
        {
            get { return _networkRateInBytesPerSecond; }
            set
            {
                if(value != _networkRateInBytesPerSecond)
                {
                    _networkRateInBytesPerSecond = value;
                    OnPropertyChanged("NetworkRateInBytesPerSecond");
                }
            }
        }

        [DataMember]
        public bool IsDeleted
        {
            get { return _isDeleted; }
            set
            {
                if(value != _isDeleted)
                {
                    _isDeleted = value;
                    OnPropertyChanged("IsDeleted");
                }
            }
        }

        [DataMember]
        public byte[] Rowversion
        {
            get { return _rowversion; }
            set
            {
                if(value != _rowversion)
                {
                    _rowversion = value;
                    OnPropertyChanged("Rowversion");
                }
            }
        }

        [DataMember]
        public string CreatedByUser
        {
            get { return _createdByUser; }
            set
            {
                if(value != _createdByUser)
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
                if(value != _createdDateTime)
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
                if(value != _modifiedDateTime)
                {
                    _modifiedDateTime = value;
                    OnPropertyChanged("ModifiedDateTime");
                }
            }
        }

        [DataMember]
        public virtual ObservableCollection<Channel> Channels
        {
            get { return _channels; }
            set
            {
                // Only replacing the collection object raises PropertyChanged here; adding or
                // removing items is reported by the collection's own CollectionChanged event
                // instead.
                if(_channels != value)
                {
                    _channels = value;
                    OnPropertyChanged("Channels");
                }
            }
        }

        [DataMember]
        public virtual ObservableCollection<Contact> Contacts
        {
            get { return _contacts; }
            set
            {
                if(_contacts != value)
                {
                    _contacts = value;
                    OnPropertyChanged("Contacts");
                }
            }
        }

        [DataMember]
        public virtual Hub Hub
        {
            get { return _hub; }
            set
            {
                if(_hub != value)
                {
                    _hub = value;
                    OnPropertyChanged("Hub");
                }
            }
        }

        [DataMember]
        public virtual ObservableCollection<Note> Notes
        {
            get { return _notes; }
            set
            {
                if(_notes != value)
                {
                    _notes = value;
                    OnPropertyChanged("Notes");
                }
            }
        }

        /// <summary>
        /// Not a DataMember, so a deserialized instance always has IsNew false; UpdateFrom still
        /// copies it between instances.
        /// </summary>
        public bool IsNew { get; set; }

        /// <summary>
        /// A freshly constructed instance has RemoteAgentKey Guid.Empty, so it reports IsAlrora
        /// true until a nonzero key is assigned.
        /// </summary>
        public bool IsAlrora
        {
            get
            {
                return RemoteAgentKey == Guid.Empty;
            }
        }

        /// <summary>
        /// DisplayName raises no notification of its own; a view bound to it hears only "SiteName"
        /// or "IsDeleted" changes, not "DisplayName".
        /// </summary>
        public string DisplayName
        {
            get
            {
                // The suffix goes after the site name. A null SiteName gives just the suffix, or an
                // empty string when not deleted.
                var suffix = IsDeleted ? " (Deleted)" : "";
                return SiteName + suffix;
            }
        }

        /// <summary>
        /// ToLocalTime converts a Utc or Unspecified Kind value as if it were UTC and returns a
        /// Local Kind value unchanged; a null heartbeat stays null, and no change event is raised
        /// for this property.
        /// </summary>
        public DateTime? LastHeartbeatLocalDateTime
        {
            get { return LastHeartbeatDateTime != null ? LastHeartbeatDateTime.Value.ToLocalTime() : (DateTime?)null; }
        }

        /// <summary>
        /// Copies a chosen subset of fields from ra, which must not be null, one setter at a time,
        /// each raising its own event when the value differs. Not copied: InstallationKey,
        /// IsAuthorized, AuthorizedByUser, AuthorizedDateTime, AlertCount, ChannelCount,
        /// ChannelRunningCount, InvalidChannelStateCount, LastAlertDateTime, both byte rates,
        /// CreatedByUser, Hub, Channels, Contacts, Notes and IsEditorOpen, so those keep this
        /// instance's values. A new property must be added here if it should refresh.
        /// </summary>
        public void UpdateFrom(RemoteAgent ra)
        {
            RemoteAgentKey = ra.RemoteAgentKey;
            InstallationThumbprint = ra.InstallationThumbprint;
            City = ra.City;
            Country = ra.Country;
            CreatedDateTime = ra.CreatedDateTime;
            HubKey = ra.HubKey;
            IPAddress = ra.IPAddress;
            IsDeleted = ra.IsDeleted;
            // IsNew has no notification, so copying it updates silently; when ra was deserialized
            // this resets it to false.
            IsNew = ra.IsNew;
            IsProduction = ra.IsProduction;
            MachineName = ra.MachineName;
            ModifiedDateTime = ra.ModifiedDateTime;
            RemoteDateTimeOffset = ra.RemoteDateTimeOffset;
            LastConnectionDateTime = ra.LastConnectionDateTime;
            LastHeartbeatDateTime = ra.LastHeartbeatDateTime;
            Queued = ra.Queued;
            Processed = ra.Processed;
            Errored = ra.Errored;
            LastQueuedDateTime = ra.LastQueuedDateTime;
            LastProcessedDateTime = ra.LastProcessedDateTime;
            LastErroredDateTime = ra.LastErroredDateTime;
            // The array reference itself is assigned, so both instances share one array
            // afterwards; the event fires only if ra holds a different array object.
            Rowversion = ra.Rowversion;
            // While IsEditorOpen is true, SiteName and Keywords keep their local values even when
            // ra differs; all other copied fields still update, so a refresh during editing
            // changes every copied field except these two.
            if (!IsEditorOpen)
            {
                SiteName = ra.SiteName;
                Keywords = ra.Keywords;
            }
            SoftwareVersion = ra.SoftwareVersion;
            State = ra.State;
        }

        public override string ToString()
        {
            // String.Format writes a null SiteName or a null InstallationThumbprint as empty text,
            // so this never throws for those; the Guid keys always print in full.
            return string.Format("{0}, Key = {1}, InstallKey = {2}, thumbprint = {3}",
                SiteName, RemoteAgentKey, InstallationKey, InstallationThumbprint);
        }

        /// <summary>
        /// Plain auto-property with no notification and no DataMember; this class reads it only in
        /// UpdateFrom, so it has to be set before a refresh for that refresh to keep SiteName and
        /// Keywords.
        /// </summary>
        public bool IsEditorOpen { get; set; }
    }
}
