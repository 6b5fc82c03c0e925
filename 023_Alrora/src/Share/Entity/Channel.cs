/*
 * Holds one channel record as a bindable entity. Every persistent property raises PropertyChanged
 * only when its value actually changes, and several computed properties map stored strings and
 * ints onto enums. UpdateFrom is the merge routine that BeginEdit, CancelEdit and GetSnapshot all
 * build on: it copies a fixed subset of fields and reconciles the device collection by DeviceKey.
 * Edits run as BeginEdit followed by CancelEdit or EndEdit; the snapshot kept in m_OriginalObject
 * between those calls is their only shared state. Two fixed keys mark the special summary and all
 * channels.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using Alrora.Core;

namespace Alrora.Share.Entity
{
    /// <summary>
    /// IsReference = true makes DataContractSerializer write each object in the graph once and
    /// restore shared or cyclic references as the same instance. Only members marked DataMember
    /// travel over that serializer, so TabName, GroupName, TempChannelName and the edit snapshot
    /// are not sent.
    /// </summary>
    [DataContract(IsReference = true)]
    [Serializable]
    public class Channel : INotifyPropertyChanged, IEditableObject
    {
        /// <summary>
        /// These keys are matched by value in IsSummaryChannel and IsAllChannel, so any channel
        /// carrying one of them is treated as that special channel.
        /// </summary>
        public static readonly Guid SummaryChannelKey = Guid.Parse("DB3A03EB-3E2A-4F04-9974-22854F79C36C");
        public static readonly Guid AllChannelKey = Guid.Parse("70B2A213-F93D-45AD-8E69-D3555EC4E5CE");

        private Guid _channelKey;
        private Guid _channelGroupKey;
        private string _name;
        private string _description;
        private int _sequence;
        private int _configurationVersion;
        private DateTime _configurationModifiedDateTime;
        /// <summary>
        /// Both state codes are kept as enum member names in strings; RequestedState and
        /// ActualState parse and format them.
        /// </summary>
        private string _requestedStateTypeCode;
        private string _actualStateTypeCode;
        /// <summary>
        /// Stored as a plain int for persistence and exposed as an enum through ChangeTracking.
        /// </summary>
        private int _changeTrackingMode;
        private string _lastError;
        private bool _isDeleted;
        private bool _isDisabled;
        private int _flags;
        private DateTime? _lastBackupDateTime;
        private string _keywords;
        private string _lockUser;
        private DateTime? _lockDateTime;
        private byte[] _rowversion;
        private DateTime _createdDateTime;
        private DateTime _modifiedDateTime;
        private ChannelGroup _channelGroup;
        /// <summary>
        /// Two separate navigation objects of the same type; nothing in this class links either one
        /// to the requested or the actual code string.
        /// </summary>
        private ChannelStateTypeCode _channelStateTypeCode;
        private ChannelStateTypeCode _channelStateTypeCode1;

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first means a handler removed on another thread between the
            // null check and the call cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region persistent members

        [DataMember]
        public Guid ChannelKey
        {
            get { return _channelKey; }
            set
            {
                // The setter compares before assigning, so assigning the same value again raises
                // nothing; every persistent property below follows this shape.
                if (value != _channelKey)
                {
                    _channelKey = value;
                    OnPropertyChanged("ChannelKey");
                }
            }
        }

        [DataMember]
        public Guid ChannelGroupKey
        {
            get { return _channelGroupKey; }
            set
            {
                if (value != _channelGroupKey)
                {
                    _channelGroupKey = value;
                    OnPropertyChanged("ChannelGroupKey");
                }
            }
        }

        [DataMember]
        public string Name
        {
            get { return _name; }
            set
            {
                if (value != _name)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        [DataMember]
        public string Description
        {
            get { return _description; }
            set
            {
                if (value != _description)
                {
                    _description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        [DataMember]
        public int Sequence
        {
            get { return _sequence; }
            set
            {
                if (value != _sequence)
                {
                    _sequence = value;
                    OnPropertyChanged("Sequence");
                }
            }
        }

        [DataMember]
        public int ConfigurationVersion
        {
            get { return _configurationVersion; }
            set
            {
                if (value != _configurationVersion)
                {
                    _configurationVersion = value;
                    OnPropertyChanged("ConfigurationVersion");
                }
            }
        }

        [DataMember]
        public DateTime ConfigurationModifiedDateTime
        {
            get { return _configurationModifiedDateTime; }
            set
            {
                if (value != _configurationModifiedDateTime)
                {
                    _configurationModifiedDateTime = value;
                    OnPropertyChanged("ConfigurationModifiedDateTime");
                }
            }
        }

        [DataMember]
        public string RequestedStateTypeCode
        {
            get { return _requestedStateTypeCode; }
            set
            {
                if (value != _requestedStateTypeCode)
                {
                    _requestedStateTypeCode = value;
                    OnPropertyChanged("RequestedStateTypeCode");
                }
            }
        }

        [DataMember]
        public string ActualStateTypeCode
        {
            get { return _actualStateTypeCode; }
            set
            {
                if (value != _actualStateTypeCode)
                {
                    _actualStateTypeCode = value;
                    OnPropertyChanged("ActualStateTypeCode");
                }
            }
        }

        [DataMember]
        public int ChangeTrackingMode
        {
            get { return _changeTrackingMode; }
            set
            {
                if (value != _changeTrackingMode)
                {
                    _changeTrackingMode = value;
                    OnPropertyChanged("ChangeTrackingMode");
                }
            }
        }

        [DataMember]
        public string LastError
        {
            get { return _lastError; }
            set
            {
                if (value != _lastError)
                {
                    _lastError = value;
                    OnPropertyChanged("LastError");
                }
            }
        }

        [DataMember]
        public bool IsDeleted
        {
            get { return _isDeleted; }
            set
            {
                if (value != _isDeleted)
                {
                    _isDeleted = value;
                    OnPropertyChanged("IsDeleted");
                }
            }
        }

        [DataMember]
        public bool IsDisabled
        {
            get { return _isDisabled; }
            set
            {
                if (value != _isDisabled)
                {
                    _isDisabled = value;
                    OnPropertyChanged("IsDisabled");
                }
            }
        }

        [DataMember]
        public int Flags
        {
            get { return _flags; }
            set
            {
                if (value != _flags)
                {
                    _flags = value;
                    OnPropertyChanged("Flags");
                }
            }
        }

        [DataMember]
        public DateTime? LastBackupDateTime
        {
            get { return _lastBackupDateTime; }
            set
            {
                // Nullable comparison treats null and null as equal, and null against any date as
                // a change.
                if (value != _lastBackupDateTime)
                {
                    _lastBackupDateTime = value;
                    OnPropertyChanged("LastBackupDateTime");
                }
            }
        }

        [DataMember]
        public string Keywords
        {
            get { return _keywords; }
            set
            {
                if (value != _keywords)
                {
                    _keywords = value;
                    OnPropertyChanged("Keywords");
                }
            }
        }

        [DataMember]
        public string LockUser
        {
            get { return _lockUser; }
            set
            {
                if (value != _lockUser)
                {
                    _lockUser = value;
                    OnPropertyChanged("LockUser");
                }
            }
        }

        [DataMember]
        public DateTime? LockDateTime
        {
            get { return _lockDateTime; }
            set
            {
                if (value != _lockDateTime)
                {
                    _lockDateTime = value;
                    OnPropertyChanged("LockDateTime");
                }
            }
        }

        [DataMember]
        public byte[] Rowversion
        {
            get { return _rowversion; }
            set
            {
                // byte[] compares by reference, so assigning a new array with identical bytes
                // still counts as a change and raises the event.
                if (value != _rowversion)
                {
                    _rowversion = value;
                    OnPropertyChanged("Rowversion");
                }
            }
        }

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

        [DataMember]
        public virtual ChannelGroup ChannelGroup
        {
            get { return _channelGroup; }
            set
            {
                // Navigation properties compare by reference, so an equal but distinct object
                // still replaces the field and notifies.
                if (!ReferenceEquals(value, _channelGroup))
                {
                    _channelGroup = value;
                    OnPropertyChanged("ChannelGroup");
                }
            }
        }

        [DataMember]
        public virtual ChannelStateTypeCode ChannelStateTypeCode
        {
            get { return _channelStateTypeCode; }
            set
            {
                if (!ReferenceEquals(value, _channelStateTypeCode))
                {
                    _channelStateTypeCode = value;
                    OnPropertyChanged("ChannelStateTypeCode");
                }
            }
        }

        [DataMember]
        public virtual ChannelStateTypeCode ChannelStateTypeCode1
        {
            get { return _channelStateTypeCode1; }
            set
            {
                if (!ReferenceEquals(value, _channelStateTypeCode1))
                {
                    _channelStateTypeCode1 = value;
                    OnPropertyChanged("ChannelStateTypeCode1");
                }
            }
        }

        [DataMember]
        public virtual ObservableCollection<Device> Devices
        {
            get { return _devices; }
            set
            {
                // Replacing the collection notifies only "Devices"; a listener attached to the old
                // collection's CollectionChanged keeps watching the old one.
                if (!ReferenceEquals(value, _devices))
                {
                    _devices = value;
                    OnPropertyChanged("Devices");
                }
            }
        }
        #endregion

        #region non-persistent members

        public bool IsNew
        {
            // A null row version is read as never saved. UpdateFrom never copies Rowversion, so
            // copies made by BeginEdit and GetSnapshot always report IsNew.
            get { return Rowversion == null; }
        }        

        public string TabName { get; set; }
        public string GroupName { get; set; }

        public ChangeTrackingMode ChangeTracking
        {
            get
            {
                // The cast has no range check: a stored int with no matching member yields an
                // undefined enum value, not an error. Setting this property raises only the
                // ChangeTrackingMode notification, never ChangeTracking.
                return (ChangeTrackingMode)ChangeTrackingMode;
            }
            set
            {
                ChangeTrackingMode = (int)value;
            }
        }

        public ChannelState RequestedState
        {
            get
            {
                return GetChannelStateFromString(RequestedStateTypeCode);
            }
            set
            {
                // The enum is formatted by name, and a value with no name formats as digits. A
                // change raises two notifications: RequestedStateTypeCode from the inner setter,
                // then RequestedState.
                var state = value.ToString();
                if (RequestedStateTypeCode != state)
                {
                    RequestedStateTypeCode = state;
                    OnPropertyChanged("RequestedState");
                }
            }
        }

        public ChannelState ActualState
        {
            get
            {
                return GetChannelStateFromString(ActualStateTypeCode);
            }
            set
            {
                var state = value.ToString();
                // Same pattern as RequestedState, raising ActualStateTypeCode and then
                // ActualState.
                if (ActualStateTypeCode != state)
                {
                    ActualStateTypeCode = state;
                    OnPropertyChanged("ActualState");
                }
            }
        }

        public static ChannelState GetChannelStateFromString(string state)
        {
            ChannelState result;
            // The TryParse result is ignored: null, empty or unknown text leaves result at the
            // enum's zero value. Matching is case-sensitive, and a numeric string such as "2" is
            // accepted as the member with that value.
            Enum.TryParse(state, out result);
            return result;
        }

        public bool IsSystemEntity
        {
            // An empty key is the default for a new Channel. Freshly constructed instances, and
            // copies from GetSnapshot, count as system entities until a key is assigned.
            get { return ChannelKey == Guid.Empty; }
        }

        public bool IsSummaryChannel
        {
            get { return ChannelKey == SummaryChannelKey; }
        }

        public bool IsAllChannel
        {
            get { return ChannelKey == AllChannelKey; }
        }

        /// <summary>
        /// Initialised so that Devices can be used on a freshly constructed channel. UpdateFrom
        /// requires both channels' Devices to be non-null.
        /// </summary>
        private ObservableCollection<Device> _devices = new ObservableCollection<Device>();

        /// <summary>
        /// Copies only descriptive fields and the group key. ChannelKey, state codes,
        /// ConfigurationVersion, ChangeTrackingMode, LastError, lock fields, Rowversion, timestamps
        /// and navigation objects stay as they are. Each assignment goes through its setter, so
        /// only fields that differ raise PropertyChanged.
        /// </summary>
        public void UpdateFrom(Channel channel)
        {
            Description = channel.Description;
            IsDeleted = channel.IsDeleted;
            IsDisabled = channel.IsDisabled;
            Flags = channel.Flags;
            Keywords = channel.Keywords;
            LastBackupDateTime = channel.LastBackupDateTime;
            Name = channel.Name;
            Sequence = channel.Sequence;
            ChannelGroupKey = channel.ChannelGroupKey;

            // First, local devices whose key the source lacks are dropped. Example: local keys {A,
            // B}, source {B, C}; A is removed here, B is merged below, and C is added.
            Devices.Remove(d =>
                !channel.Devices.Any(
                    d2 => d2.DeviceKey == d.DeviceKey));

            // Iterating a copy of the source list means adding to Devices cannot disturb the
            // enumeration, even when both channels share one collection.
            foreach (var device in channel.Devices.ToList())
            {
                // Matching is by DeviceKey. A source device that is a different object with the
                // same key is merged into the kept local one through Device.UpdateFrom.
                var d = Devices.FirstOrDefault(d2 => d2.DeviceKey == device.DeviceKey);
                if (d == null)
                {
                    // The source's Device object itself is inserted, not a copy, so afterwards
                    // both channels hold the same instance.
                    Devices.Add(device);
                }
                else
                {
                    d.UpdateFrom(device);
                }
            }
        }

        /// <summary>
        /// SaveNote is serialized although it sits outside the persistent region; TempChannelName
        /// is not.
        /// </summary>
        [DataMember]
        public string SaveNote { get; set; }
        public string TempChannelName { get; set; }
        #endregion

        #region IEditableObject Members

        private Channel m_OriginalObject;

        public void BeginEdit()
        {
            // The snapshot starts with an empty device list, so UpdateFrom adds this channel's own
            // Device objects to it by reference. The ForEach below therefore begins edits on the
            // live devices. Calling BeginEdit again replaces the snapshot with the current values.
            m_OriginalObject = new Channel();
            m_OriginalObject.UpdateFrom(this);
            m_OriginalObject.Devices.ForEach(d => d.BeginEdit());
        }

        public void CancelEdit()
        {
            // Restores the fields UpdateFrom carries and restores the device set by reference.
            // Device edits started in BeginEdit are cancelled here. Without a prior BeginEdit
            // there is nothing to restore.
            if (m_OriginalObject == null)
                return;
            m_OriginalObject.Devices.ForEach(d => d.CancelEdit());
            // Devices added since BeginEdit are removed by key, and removed ones are put back as
            // the snapshot's objects. Kept devices go through Device.UpdateFrom, usually with
            // themselves as source, because the snapshot shares their instances.
            UpdateFrom(m_OriginalObject);
            // Clearing the snapshot makes a second CancelEdit return without doing anything.
            m_OriginalObject = null;
        }

        public void EndEdit()
        {
            // Keeps the current values and drops the snapshot, so a later CancelEdit returns
            // without restoring anything.
            m_OriginalObject = null;
        }

        public Channel GetSnapshot()
        {
            // Unlike BeginEdit, this starts no device edits. The copy shares Device instances with
            // this channel and has an empty ChannelKey and a null Rowversion, so IsSystemEntity
            // and IsNew are both true on it.
            Channel snapshot = new Channel();
            snapshot.UpdateFrom(this);
            return snapshot;
        }
        #endregion
    }
}
