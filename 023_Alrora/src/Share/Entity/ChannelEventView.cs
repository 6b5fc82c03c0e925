/*
 * Holds a bindable, serializable snapshot of a channel's keys, name, version, sequence, state
 * codes and flags, filled from a Channel. CreateFrom builds an empty view and passes it to
 * UpdateFrom, which copies values one by one through the property setters. Each setter stores the
 * new value and raises PropertyChanged only when it differs from the stored one, so refreshing
 * from an unchanged channel raises no events. RequestedState and ActualState are not stored; they
 * convert the string codes through Channel.GetChannelStateFromString on every read.
 */
namespace Alrora.Share.Entity
{
    using System;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using Core;
    /// <summary>
    /// IsReference = true makes the data contract serializer keep object identity, so one instance
    /// reached twice in a graph is written once and referenced after that. Only members marked
    /// DataMember travel this way, so the two computed state properties are rebuilt from their
    /// codes on the receiving side.
    /// </summary>
    [Serializable]
    [DataContract(IsReference = true)]
    public class ChannelEventView : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local first means a handler removed by another thread
            // between the null check and the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        [DataMember]
        public Guid ClusterKey
        {
            get
            {
                return _clusterKey;
            }
            set
            {
                // Comparing before assigning keeps a same-value write silent; setting Guid.Empty
                // on a new instance raises nothing, because the field already holds Guid.Empty.
                if (value != _clusterKey)
                {
                    _clusterKey = value;
                    OnPropertyChanged("ClusterKey");
                }
            }
        }

        private Guid _clusterKey;

        [DataMember]
        public Guid ApplicationServerKey
        {
            get
            {
                return _applicationServerKey;
            }
            set
            {
                if (value != _applicationServerKey)
                {
                    _applicationServerKey = value;
                    OnPropertyChanged("ApplicationServerKey");
                }
            }
        }

        private Guid _applicationServerKey;

        [DataMember]
        public Guid ChannelGroupKey
        {
            get
            {
                return _channelGroupKey;
            }
            set
            {
                if (value != _channelGroupKey)
                {
                    _channelGroupKey = value;
                    OnPropertyChanged("ChannelGroupKey");
                }
            }
        }

        private Guid _channelGroupKey;

        [DataMember]
        public Guid ExecutionGroupKey
        {
            get
            {
                return _executionGroupKey;
            }
            set
            {
                if (value != _executionGroupKey)
                {
                    _executionGroupKey = value;
                    OnPropertyChanged("ExecutionGroupKey");
                }
            }
        }

        private Guid _executionGroupKey;
        /// <summary>
        /// This Guid, like every other key property here, uses the same compare, store and notify
        /// pattern.
        /// </summary>
        [DataMember]
        public Guid ChannelKey
        {
            get
            {
                return _channelKey;
            }
            set
            {
                if (value != _channelKey)
                {
                    _channelKey = value;
                    OnPropertyChanged("ChannelKey");
                }
            }
        }

        private Guid _channelKey;

        [DataMember]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                // String inequality compares contents, not references, so an equal string from
                // another instance raises no event, and null replacing null is also silent.
                if (value != _name)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        private string _name;

        /// <summary>
        /// Any differing integer raises the event, including a lower version than the one stored.
        /// </summary>
        [DataMember]
        public int ConfigurationVersion
        {
            get
            {
                return _configurationVersion;
            }
            set
            {
                if (value != _configurationVersion)
                {
                    _configurationVersion = value;
                    OnPropertyChanged("ConfigurationVersion");
                }
            }
        }

        private int _configurationVersion;

        [DataMember]
        public int Sequence
        {
            get
            {
                return _sequence;
            }
            set
            {
                if (value != _sequence)
                {
                    _sequence = value;
                    OnPropertyChanged("Sequence");
                }
            }
        }

        private int _sequence;

        [DataMember]
        public string RequestedStateTypeCode
        {
            get
            {
                return _requestedStateTypeCode;
            }
            set
            {
                if (value != _requestedStateTypeCode)
                {
                    _requestedStateTypeCode = value;
                    OnPropertyChanged("RequestedStateTypeCode");
                }
            }
        }

        private string _requestedStateTypeCode;

        [DataMember]
        public string ActualStateTypeCode
        {
            get
            {
                return _actualStateTypeCode;
            }
            set
            {
                if (value != _actualStateTypeCode)
                {
                    _actualStateTypeCode = value;
                    OnPropertyChanged("ActualStateTypeCode");
                }
            }
        }

        private string _actualStateTypeCode;

        [DataMember]
        public bool IsDeleted
        {
            get
            {
                return _isDeleted;
            }
            set
            {
                if (value != _isDeleted)
                {
                    _isDeleted = value;
                    OnPropertyChanged("IsDeleted");
                }
            }
        }

        private bool _isDeleted;

        [DataMember]
        public bool IsDisabled
        {
            get
            {
                return _isDisabled;
            }
            set
            {
                if (value != _isDisabled)
                {
                    _isDisabled = value;
                    OnPropertyChanged("IsDisabled");
                }
            }
        }

        private bool _isDisabled;

        [DataMember]
        public int Flags
        {
            get
            {
                return _flags;
            }
            set
            {
                if (value != _flags)
                {
                    _flags = value;
                    OnPropertyChanged("Flags");
                }
            }
        }

        private int _flags;

        /// <summary>
        /// Nothing raises PropertyChanged under this name when RequestedStateTypeCode changes, so
        /// bound listeners have to watch the code property to see the state move.
        /// </summary>
        public ChannelState RequestedState
        {
            get
            {
                return Channel.GetChannelStateFromString(RequestedStateTypeCode);
            }
        }

        public ChannelState ActualState
        {
            get
            {
                return Channel.GetChannelStateFromString(ActualStateTypeCode);
            }
        }

        /// <summary>
        /// ClusterKey, ApplicationServerKey and ExecutionGroupKey are not copied and keep whatever
        /// they held before, Guid.Empty on a fresh instance. Each assignment may raise
        /// PropertyChanged straight away, so a listener reacting to ActualStateTypeCode still sees
        /// the older Name, Sequence and RequestedStateTypeCode. A null channel throws on the first
        /// line, before any field changes.
        /// </summary>
        public void UpdateFrom(Channel channel)
        {
            ActualStateTypeCode = channel.ActualStateTypeCode;
            ChannelGroupKey = channel.ChannelGroupKey;
            ChannelKey = channel.ChannelKey;
            ConfigurationVersion = channel.ConfigurationVersion;
            Flags = channel.Flags;
            IsDeleted = channel.IsDeleted;
            IsDisabled = channel.IsDisabled;
            Name = channel.Name;
            RequestedStateTypeCode = channel.RequestedStateTypeCode;
            Sequence = channel.Sequence;
        }

        /// <summary>
        /// For a channel named "A" with Sequence 3, the new view starts with a null name and 0, and
        /// UpdateFrom raises Name and Sequence events. No listener can be attached yet, though, so
        /// those events reach nobody.
        /// </summary>
        public static ChannelEventView CreateFrom(Channel channel)
        {
            ChannelEventView result = new ChannelEventView();
            result.UpdateFrom(channel);
            return result;
        }
    }
}
