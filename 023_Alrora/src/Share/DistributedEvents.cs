using System;
using System.Runtime.Serialization;
using Alrora.Share.Entity;


namespace Alrora.Share
{
    /// <summary>
    /// Anything that extends this class will be published across other service brokers.
    /// </summary>
    [DataContract(IsReference = true)]
    public class DistributedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the local event broker key.
        /// </summary>
        /// <value>
        /// The local event broker key.
        /// </value>
        public Guid LocalEventBrokerKey { get; internal set; }

        /// <summary>
        /// Gets the event broker key of event args.
        /// </summary>
        /// <value>
        /// The event broker key of event args.
        /// </value>
        public Guid EventBrokerKeyOfEventArgs { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether [fired from this process].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [fired from this process]; otherwise, <c>false</c>.
        /// </value>
        public bool FiredFromThisProcess
        {
            // Both keys are not data members, so they do not travel with the payload; only the SQL
            // Server extension sets them, after deserializing. An event fired locally keeps both
            // at Guid.Empty and reports true, while a replayed one carries two different instance
            // ids and reports false. The extension casts every payload read from the table to this
            // type, so only subclasses can be replayed.
            get { return LocalEventBrokerKey == EventBrokerKeyOfEventArgs; }
        }

        /// <summary>
        /// Static empty class.  use instead of 'new()' to avoid garbage collecting
        /// </summary>
        public static readonly DistributedEventArgs Empty = new DistributedEventArgs();
    }

    /// <summary>
    /// Used only to start a communication event.
    /// </summary>
    [DataContract(IsReference = true)]
    public class ApplicationServerChangedEventArgs : DistributedEventArgs
    {
        /// <summary>
        /// Topic strings are what the broker matches and what is stored in EventTopicUri,
        /// varchar(255). Instances using different strings for the same event do not receive each
        /// other's events.
        /// </summary>
        public const string Topic = "topic://ApplicationServerChangedEvent"; 

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationServerChangedEventArgs"/> class.
        /// </summary>
        /// <param name="applicationServer">The application server.</param>
        public ApplicationServerChangedEventArgs(ApplicationServer applicationServer)
        {
            // Data-contract deserialization does not run constructors, so a replayed instance gets
            // its values only from its data members. IsReference writes an object referenced twice
            // in a payload once and restores it as one instance.
            ApplicationServer = applicationServer;
        }

        /// <summary>
        /// Gets the application server key.
        /// </summary>
        /// <value>
        /// The application server key.
        /// </value>
        [DataMember]
        public ApplicationServer ApplicationServer { get; internal set; }
    }

    /// <summary>
    /// A separate type with its own topic, carrying the same three keys as ChannelGroupEventArgs,
    /// so delete subscribers and stop or start subscribers stay apart.
    /// </summary>
    [DataContract(IsReference = true)]
    public class ChannelGroupDeletedEventArgs : DistributedEventArgs
    {
        public const string Topic = "topic://ChannelGroup/Delete"; 

        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelGroupDeletedEventArgs" /> class.
        /// </summary>
        /// <param name="applicationServerKey">The application server key.</param>
        /// <param name="channelGroupKey">The channel group key.</param>
        /// <param name="exectionGroupKey"></param>
        public ChannelGroupDeletedEventArgs(Guid applicationServerKey, Guid channelGroupKey, Guid exectionGroupKey)
        {
            ApplicationServerKey = applicationServerKey;
            ChannelGroupKey = channelGroupKey;
            ExecutionGroupKey = exectionGroupKey;
        }

        /// <summary>
        /// Gets the application server key.
        /// </summary>
        /// <value>
        /// The application server key.
        /// </value>
        [DataMember]
        public Guid ApplicationServerKey { get; internal set; }

        /// <summary>
        /// Gets the channel group key.
        /// </summary>
        /// <value>
        /// The channel group key.
        /// </value>
        [DataMember]
        public Guid ChannelGroupKey { get; internal set; }

        /// <summary>
        /// Gets the execution group key.
        /// </summary>
        /// <value>
        /// The execution group key.
        /// </value>
        [DataMember]
        public Guid ExecutionGroupKey { get; internal set; }
    }

    [DataContract(IsReference = true)]
    public class DeviceEventArgs : DistributedEventArgs
    {
        /// <summary>
        /// One topic covers all device events. EventType tells receivers which change happened, so
        /// its value must exist in the receiving side's DeviceEventType.
        /// </summary>
        public const string Topic = "topic://DeviceEvent";

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceEventArgs"/> class.
        /// </summary>
        /// <param name="channelKey">The channel key.</param>
        /// <param name="deviceKey">The device key.</param>
        /// <param name="eventType">Type of the event.</param>
        public DeviceEventArgs(Guid channelKey, Guid deviceKey, DeviceEventType eventType)
        {
            ChannelKey = channelKey;
            DeviceKey = deviceKey;
            EventType = eventType;
        }

        /// <summary>
        /// Gets the channel key.
        /// </summary>
        /// <value>
        /// The channel key.
        /// </value>
        [DataMember]
        public Guid ChannelKey { get; internal set; }

        /// <summary>
        /// Gets the device key.
        /// </summary>
        /// <value>
        /// The device key.
        /// </value>
        [DataMember]
        public Guid DeviceKey { get; internal set; }

        /// <summary>
        /// Gets the type of the event.
        /// </summary>
        /// <value>
        /// The type of the event.
        /// </value>
        [DataMember]
        public DeviceEventType EventType { get; internal set; }
    }

    /// <summary>
    /// (Broker Event) Event used to trigger when an ExecutionGroup is restarted on another server
    /// </summary>
    [DataContract(IsReference = true)]
    public class ExecutionGroupEventArgs : DistributedEventArgs
    {
        /// <summary>
        /// Three topics share this args type. No field tells restart, starting and stopping apart;
        /// only the topic a handler is subscribed to does.
        /// </summary>
        public const string RestartTopic = "topic://RestartExecutionGroupEvent";
        public const string StartingTopic = "topic://ExecutionGroupStartingEvent";
        public const string StoppingTopic = "topic://ExecutionGroupStoppingEvent";

        /// <summary>
        /// Initializes a new instance of the <see cref="ExecutionGroupEventArgs" /> class.
        /// </summary>
        /// <param name="executionGroupKey">The execution group key.</param>
        /// <param name="processId">The process id.</param>
        public ExecutionGroupEventArgs(Guid executionGroupKey, int processId)
        {
            ExecutionGroupKey = executionGroupKey;
            // A process id is meaningful only on the machine that raised the event.
            ProcessId = processId;
        }

        /// <summary>
        /// Gets the process id.
        /// </summary>
        /// <value>
        /// The process id.
        /// </value>
        [DataMember]
        public int ProcessId { get; internal set; }

        /// <summary>
        /// Gets the execution group key.
        /// </summary>
        /// <value>
        /// The execution group key.
        /// </value>
        [DataMember]
        public Guid ExecutionGroupKey { get; internal set; }
    }

    [DataContract(IsReference = true)]
    public class FailOverApplicationServerEventArgs : DistributedEventArgs
    {
        /// <summary>
        /// Stored as given, with nothing checked or truncated. PreviousClusterOwnerKey may be null.
        /// </summary>
        public const string Topic = "topic://AppServerFailoverEvent";

        /// <summary>
        /// Initializes a new instance of the <see cref="FailOverApplicationServerEventArgs" /> class.
        /// </summary>
        /// <param name="clusterKey">The cluster key.</param>
        /// <param name="currentClusterOwnerKey">The current cluster owner key.</param>
        /// <param name="previousClusterOwnerKey">The previous cluster owner key.</param>
        /// <param name="machineName">Name of the machine.</param>
        /// <param name="isDisabled"></param>
        public FailOverApplicationServerEventArgs(Guid clusterKey, Guid currentClusterOwnerKey, Guid? previousClusterOwnerKey, string machineName, bool isDisabled)
        {
            CurrentClusterOwnerKey = currentClusterOwnerKey;
            PreviousClusterOwnerKey = previousClusterOwnerKey;
            ClusterKey = clusterKey;
            MachineName = machineName;
            IsDisabled = isDisabled;
        }

        /// <summary>
        /// Gets the current cluster owner key.
        /// </summary>
        /// <value>
        /// The current cluster owner key.
        /// </value>
        [DataMember]
        public Guid CurrentClusterOwnerKey { get; internal set; }

        /// <summary>
        /// Gets the previous cluster owner key.
        /// </summary>
        /// <value>
        /// The previous cluster owner key.
        /// </value>
        [DataMember]
        public Guid? PreviousClusterOwnerKey { get; internal set; }

        /// <summary>
        /// Gets the cluster key.
        /// </summary>
        /// <value>
        /// The cluster key.
        /// </value>
        [DataMember]
        public Guid ClusterKey { get; internal set; }

        /// <summary>
        /// Gets the name of the machine.
        /// </summary>
        /// <value>
        /// The name of the machine.
        /// </value>
        [DataMember]
        public string MachineName { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether disabled flag.
        /// </summary>
        /// <value>
        /// The is disabled.
        /// </value>
        [DataMember]
        public bool IsDisabled { get;  internal set; }
    }

    /// <summary>
    /// Used only to start a communication event.
    /// </summary>
    [DataContract(IsReference = true)]
    public class ChannelEventArgs : DistributedEventArgs
    {
        /// <summary>
        /// EventInfo is a data member, so ChannelEventView must itself be serializable as a data
        /// contract for this event to replay on another instance.
        /// </summary>
        public const string Topic = "topic://ChannelEvent";

        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelEventArgs" /> class.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <param name="eventType">Type of the event.</param>
        public ChannelEventArgs(ChannelEventView info, ChannelEventType eventType)
        {
            EventInfo = info;
            EventType = eventType;
        }

        /// <summary>
        /// Serialized like EventInfo; receivers use it to tell channel events apart under the
        /// single topic.
        /// </summary>
        [DataMember]
        public ChannelEventType EventType { get; internal set; }

        /// <summary>
        /// Gets the event info.
        /// </summary>
        /// <value>
        /// The event info.
        /// </value>
        [DataMember]
        public ChannelEventView EventInfo { get; internal set; }
    }

    /// <summary>
    /// Event used to trigger when an Channel Group is stopped and restarted
    /// </summary>
    [DataContract(IsReference = true)]
    public class ChannelGroupEventArgs : DistributedEventArgs
    {
        /// <summary>
        /// Stop and start share this args type and differ only by topic.
        /// </summary>
        public const string StopTopic = "topic://ChannelGroup/Stop";
        public const string StartTopic = "topic://ChannelGroup/Start";

        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelGroupEventArgs" /> class.
        /// </summary>
        /// <param name="applicationServerKey">The application server key.</param>
        /// <param name="channelGroupKey">The channel group key.</param>
        /// <param name="exectionGroupKey"></param>
        public ChannelGroupEventArgs(Guid applicationServerKey, Guid channelGroupKey, Guid exectionGroupKey)
        {
            ApplicationServerKey = applicationServerKey;
            ChannelGroupKey = channelGroupKey;
            ExecutionGroupKey = exectionGroupKey;
        }

        /// <summary>
        /// Gets the application server key.
        /// </summary>
        /// <value>
        /// The application server key.
        /// </value>
        [DataMember]
        public Guid ApplicationServerKey { get; internal set; }

        /// <summary>
        /// Gets the channel group key.
        /// </summary>
        /// <value>
        /// The channel group key.
        /// </value>
        [DataMember]
        public Guid ChannelGroupKey { get; internal set; }

        /// <summary>
        /// Gets the execution group key.
        /// </summary>
        /// <value>
        /// The execution group key.
        /// </value>
        [DataMember]
        public Guid ExecutionGroupKey { get; internal set; }
    }

    /// <summary>
    /// Event used to signal that an application server is alive
    /// </summary>
    [DataContract(IsReference = true)]
    public class ApplicationServerHeartbeatEventArgs : DistributedEventArgs
    {
        /// <summary>
        /// Carries only the key. The time of the heartbeat is not a member, so receivers can judge
        /// liveness only by when the event arrives.
        /// </summary>
        public const string Topic = "topic://ApplicationServerHeartbeatEvent";

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationServerHeartbeatEventArgs"/> class.
        /// </summary>
        /// <param name="applicationServerKey">The application server.</param>
        public ApplicationServerHeartbeatEventArgs(Guid applicationServerKey)
        {
            ApplicationServerKey = applicationServerKey;
        }

        /// <summary>
        /// Gets the application server key.
        /// </summary>
        /// <value>
        /// The application server key.
        /// </value>
        [DataMember]
        public Guid ApplicationServerKey { get; internal set; }
    }

    [DataContract(IsReference = true)]
    public class IsAliveEventArgs : DistributedEventArgs
    {
        /// <summary>
        /// States travel as type-code strings, not enums, so any code passes through serialization
        /// unchanged. LastError may be null.
        /// </summary>
        public const string Topic = "topic://IsAliveEvent";

        /// <summary>
        /// Initializes a new instance of the <see cref="IsAliveEventArgs"/> class.
        /// </summary>
        /// <param name="channelKey">The channel key.</param>
        /// <param name="requestedState">State of the requested.</param>
        /// <param name="actualState">State of the actual.</param>
        /// <param name="lastError">The last error.</param>
        public IsAliveEventArgs(Guid channelKey,  string requestedState, string actualState, string lastError)
        {
            ChannelKey = channelKey;
            RequestedStateTypeCode = requestedState;
            ActualStateTypeCode = actualState;
            LastError = lastError;
        }

        /// <summary>
        /// Gets the channel key.
        /// </summary>
        /// <value>
        /// The channel key.
        /// </value>
        [DataMember]
        public Guid ChannelKey { get; internal set; }

        /// <summary>
        /// Gets the State of the Requested.
        /// </summary>
        /// <value>
        /// State of the Requested.
        /// </value>
        [DataMember]
        public string RequestedStateTypeCode { get; internal set; }

        /// <summary>
        /// Gets the State of the Actual.
        /// </summary>
        /// <value>
        /// State of the Actual.
        /// </value>
        [DataMember]
        public string ActualStateTypeCode { get; internal set; }

        /// <summary>
        /// Gets the last error.
        /// </summary>
        /// <value>
        /// The last error.
        /// </value>
        [DataMember]
        public string LastError { get; internal set; }
    }
}
