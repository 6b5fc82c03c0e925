/*
 * Records one saved change for a channel: its id, channel key and name, configuration version,
 * user, comments, a byte payload, and its creation and modification times, all serialized as data
 * members. Every setter raises PropertyChanged only when the value actually changes, and it
 * compares channel objects by reference. CurrentChannel, Channel and IsDeleted are not data
 * members, so deserialization leaves them null or false. ChannelDisplayName reads CurrentChannel
 * and falls back to the stored ChannelName, marked as deleted, when no current channel is set.
 */
#pragma warning disable 1591

namespace Alrora.Share.Entity {
    using System;
    
    
    [System.Serializable()]
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    public class ChangeTracking : System.ComponentModel.INotifyPropertyChanged {
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        private int _changeTrackingId;
        
        private System.Guid _channelKey;
        
        private int _configurationVersion;
        
        /// <summary>
        /// Keeps the channel's name inside the record itself, so ChannelDisplayName still has text
        /// to show when no live channel object is attached.
        /// </summary>
        private string _channelName;
        
        private string _user;
        
        private string _comments;
        
        private byte[] _changeTrackingBytes;
        
        private System.DateTime _createdDateTime;
        
        private System.DateTime _modifiedDateTime;

        /// <summary>
        /// Live channel object assigned at run time; whether it is null decides which branch
        /// ChannelDisplayName takes.
        /// </summary>
        private Channel m_CurrentChannel;
        
        private Channel m_Channel;
        
        private bool m_IsDeleted;
        
        protected virtual void OnPropertyChanged(string propertyName) {
            // The local copy keeps a handler removed concurrently from turning the invocation into
            // a null dereference.
            System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged;
            if ((handler != null)) {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ChangeTrackingId {
            get {
                return this._changeTrackingId;
            }
            set {
                if ((this._changeTrackingId != value)) {
                    this._changeTrackingId = value;
                    this.OnPropertyChanged("ChangeTrackingId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid ChannelKey {
            get {
                return this._channelKey;
            }
            set {
                if ((this._channelKey != value)) {
                    this._channelKey = value;
                    this.OnPropertyChanged("ChannelKey");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ConfigurationVersion {
            get {
                return this._configurationVersion;
            }
            set {
                if ((this._configurationVersion != value)) {
                    this._configurationVersion = value;
                    this.OnPropertyChanged("ConfigurationVersion");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ChannelName {
            get {
                return this._channelName;
            }
            set {
                if ((this._channelName != value)) {
                    this._channelName = value;
                    this.OnPropertyChanged("ChannelName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string User {
            get {
                return this._user;
            }
            set {
                if ((this._user != value)) {
                    this._user = value;
                    this.OnPropertyChanged("User");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Comments {
            get {
                return this._comments;
            }
            set {
                if ((this._comments != value)) {
                    this._comments = value;
                    this.OnPropertyChanged("Comments");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] ChangeTrackingBytes {
            get {
                return this._changeTrackingBytes;
            }
            set {
                // Compared by reference, so a new array with the same bytes still notifies, while
                // in-place edits to the current array do not.
                if ((this._changeTrackingBytes != value)) {
                    this._changeTrackingBytes = value;
                    this.OnPropertyChanged("ChangeTrackingBytes");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime CreatedDateTime {
            get {
                return this._createdDateTime;
            }
            set {
                if ((this._createdDateTime != value)) {
                    this._createdDateTime = value;
                    this.OnPropertyChanged("CreatedDateTime");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime ModifiedDateTime {
            get {
                return this._modifiedDateTime;
            }
            set {
                if ((this._modifiedDateTime != value)) {
                    this._modifiedDateTime = value;
                    this.OnPropertyChanged("ModifiedDateTime");
                }
            }
        }
        
        public Channel CurrentChannel {
            get {
                return this.m_CurrentChannel;
            }
            set {
                // A separate Channel instance with equal contents still counts as a change and
                // notifies, because only identity is compared.
                if ((object.ReferenceEquals(this.m_CurrentChannel, value))) {
                }
                else {
                    this.m_CurrentChannel = value;
                    this.OnPropertyChanged("CurrentChannel");
                }
            }
        }
        
        public Channel Channel {
            get {
                return this.m_Channel;
            }
            set {
                if ((object.ReferenceEquals(this.m_Channel, value))) {
                }
                else {
                    this.m_Channel = value;
                    // Notifies ChannelDisplayName first and then Channel, so listeners bound to
                    // the display text re-read it whenever this setter accepts a new object.
                    this.OnPropertyChanged("ChannelDisplayName");
                    this.OnPropertyChanged("Channel");
                }
            }
        }
        
        public bool IsDeleted {
            get {
                return this.m_IsDeleted;
            }
            set {
                if ((this.m_IsDeleted == value)) {
                }
                else {
                    this.m_IsDeleted = value;
                    // In-memory flag only. It is not a data member, so a deserialized record
                    // starts with false.
                    this.OnPropertyChanged("IsDeleted");
                }
            }
        }
        
        public string ChannelDisplayName {
            get {
                if ((CurrentChannel != null)) {
                    return CurrentChannel.Name;
                }
                // A null ChannelName concatenates as an empty string, which gives just "
                // (deleted)".
                return (ChannelName + " (deleted)");
            }
        }
    }
}
