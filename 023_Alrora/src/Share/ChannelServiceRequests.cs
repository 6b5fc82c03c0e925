using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Alrora.Core;
using Alrora.Queue.Entity;
using Alrora.Share.Entity;
using Alrora.Share.ServiceInterfaces.DTO;

namespace Alrora.Share
{
    /// <summary>Saves a channel and its devices; UpdateChannelIfExists lets a new channel overwrite a stored one.</summary>
    [DataContract]
    public class SaveChannelRequest
    {
        public SaveChannelRequest(Channel channel)
        {
            Channel = channel;
        }

        [DataMember] public Channel Channel { get; set; }
        [DataMember] public string UserKey { get; set; }
        [DataMember] public bool UpdateChannelIfExists { get; set; }
        [DataMember] public HashSet<Guid> DevicesToSkipDuringUpdate { get; set; }
    }

    /// <summary>The channel as stored; SaveCanceledByServer tells why the server refused it.</summary>
    [DataContract]
    public class SaveChannelResponse
    {
        public SaveChannelResponse(Channel channel)
        {
            Channel = channel;
        }

        [DataMember] public Channel Channel { get; set; }
        [DataMember] public bool SaveCanceledByServer { get; set; }
        [DataMember] public string SaveCanceledByServerReason { get; set; }
    }

    [DataContract]
    public class GetChannelsRequest
    {
        public GetChannelsRequest(Guid? channelGroupKey)
        {
            ChannelGroupKey = channelGroupKey;
        }

        [DataMember] public Guid? ChannelGroupKey { get; set; }
    }

    [DataContract]
    public class GetChannelsResponse
    {
        public GetChannelsResponse(List<Channel> channels)
        {
            Channels = channels;
        }

        [DataMember] public List<Channel> Channels { get; set; }
    }

    [DataContract]
    public class GetChannelRequest
    {
        public GetChannelRequest(Guid channelKey)
        {
            ChannelKey = channelKey;
        }

        [DataMember] public Guid ChannelKey { get; set; }
    }

    [DataContract]
    public class GetChannelResponse
    {
        public GetChannelResponse(Channel channel)
        {
            Channel = channel;
        }

        [DataMember] public Channel Channel { get; set; }
    }

    [DataContract]
    public class ChannelDeleteRequest
    {
        public ChannelDeleteRequest(Guid executionGroupKey, IEnumerable<Guid> channelKeys)
        {
            ExecutionGroupKey = executionGroupKey;
            ChannelKeys = channelKeys.ToList();
        }

        [DataMember] public Guid ExecutionGroupKey { get; set; }
        [DataMember] public List<Guid> ChannelKeys { get; set; }
    }

    [DataContract]
    public class ChannelDeleteResponse
    {
    }

    [DataContract]
    public class ChannelStartStopRequest
    {
        public ChannelStartStopRequest(ChannelState targetState, IEnumerable<Guid> channelKeys)
        {
            TargetState = targetState;
            ChannelKeys = channelKeys.ToList();
        }

        public ChannelStartStopRequest(ChannelState targetState, params Guid[] channelKeys)
            : this(targetState, (IEnumerable<Guid>)channelKeys)
        {
        }

        [DataMember] public ChannelState TargetState { get; set; }
        [DataMember] public List<Guid> ChannelKeys { get; set; }
    }

    [DataContract]
    public class ChannelStartStopResponse
    {
    }

    [DataContract]
    public class ChannelLockRequest
    {
        public ChannelLockRequest(LockState lockState, Guid channelKey, string userKey)
        {
            LockState = lockState;
            ChannelKey = channelKey;
            UserKey = userKey;
        }

        [DataMember] public LockState LockState { get; set; }
        [DataMember] public Guid ChannelKey { get; set; }
        [DataMember] public string UserKey { get; set; }
    }

    [DataContract]
    public class ChannelLockResponse
    {
    }

    /// <summary>Moves channels into another channel group, possibly of another execution group.</summary>
    [DataContract]
    public class MoveChannelsRequest
    {
        public MoveChannelsRequest(Guid sourceExecutionGroupKey, Guid targetExecutionGroupKey, Guid targetChannelGroupKey, IEnumerable<Guid> channelKeys)
        {
            SourceExecutionGroupKey = sourceExecutionGroupKey;
            TargetExecutionGroupKey = targetExecutionGroupKey;
            TargetChannelGroupKey = targetChannelGroupKey;
            ChannelKeys = channelKeys.ToList();
        }

        [DataMember] public Guid SourceExecutionGroupKey { get; set; }
        [DataMember] public Guid TargetExecutionGroupKey { get; set; }
        [DataMember] public Guid TargetChannelGroupKey { get; set; }
        [DataMember] public List<Guid> ChannelKeys { get; set; }
    }

    [DataContract]
    public class MoveChannelsResponse
    {
    }

    /// <summary>Runs the chosen maintenance jobs on a repository now.</summary>
    [DataContract]
    public class DatabaseOperationRequest
    {
        public DatabaseOperationRequest(Repository repository, bool backup, bool cleanup, bool indexMaintenance, bool integrityCheck, bool emergencyFreeUpSpace)
        {
            Repository = repository;
            Backup = backup;
            Cleanup = cleanup;
            IndexMaintenance = indexMaintenance;
            IntegrityCheck = integrityCheck;
            EmergencyFreeUpSpace = emergencyFreeUpSpace;
        }

        [DataMember] public Repository Repository { get; set; }
        [DataMember] public bool Backup { get; set; }
        [DataMember] public bool Cleanup { get; set; }
        [DataMember] public bool IndexMaintenance { get; set; }
        [DataMember] public bool IntegrityCheck { get; set; }
        [DataMember] public bool EmergencyFreeUpSpace { get; set; }
    }

    [DataContract]
    public class DatabaseOperationResponse
    {
    }

    /// <summary>Filter of an event history query (or purge); unset members do not filter.</summary>
    [DataContract]
    public class EventQueryRequest
    {
        [DataMember] public Guid? ApplicationServerKey { get; set; }
        [DataMember] public Guid? ChannelKey { get; set; }
        [DataMember] public Guid? DeviceKey { get; set; }
        [DataMember] public int? EventId { get; set; }
        [DataMember] public EventSeverity? Severity { get; set; }
        [DataMember] public DateTime? StartRange { get; set; }
        [DataMember] public DateTime? EndRange { get; set; }
        [DataMember] public int? OlderThanDays { get; set; }
        [DataMember] public int? PagingId { get; set; }
        [DataMember] public string Event { get; set; }
        [DataMember] public int Count { get; set; }
        [DataMember] public bool OmitEventData { get; set; }
    }

    /// <summary>The events found; PagingId is the last one's id, to continue from.</summary>
    [DataContract]
    public class EventQueryResponse
    {
        [DataMember] public List<EventHistory> Events { get; set; }
        [DataMember] public int? PagingId { get; set; }
    }

    /// <summary>Registers a client for statistics callbacks.</summary>
    [DataContract]
    public class ClientRegisterRequest
    {
        public ClientRegisterRequest(long statisticsVersion, ClientTypes clientType)
        {
            StatisticsVersion = statisticsVersion;
            ClientType = clientType;
        }

        [DataMember] public long StatisticsVersion { get; set; }
        [DataMember] public ClientTypes ClientType { get; set; }
    }

    [DataContract]
    public class ClientRegisterResponse
    {
    }

    /// <summary>Calls a public method of a running device by name with serialized parameters.</summary>
    [DataContract]
    public class InvokeMethodRequest : IRoutableRequest
    {
        public InvokeMethodRequest(Guid deviceKey, Guid channelKey, Guid channelGroupKey, string methodName, IList<Parameter> parameters)
        {
            DeviceKey = deviceKey;
            ChannelKey = channelKey;
            ChannelGroupKey = channelGroupKey;
            MethodName = methodName;
            Parameters = parameters;
        }

        [DataMember] public Guid DeviceKey { get; set; }
        [DataMember] public Guid ChannelKey { get; set; }
        [DataMember] public string MethodName { get; set; }
        [DataMember] public IList<Parameter> Parameters { get; set; }
        [DataMember] public string MachineName { get; set; }
        [DataMember] public int Port { get; set; }
        [DataMember] public Guid ApplicationServerKey { get; set; }
        [DataMember] public Guid ExecutionGroupKey { get; set; }
        [DataMember] public Guid ChannelGroupKey { get; set; }
    }

    /// <summary>The serialized result of an invoked method, or the error it raised.</summary>
    [DataContract]
    public class InvokeMethodResponse
    {
        public InvokeMethodResponse()
        {
        }

        public InvokeMethodResponse(Type returnType, string serializedResponse, string exception)
        {
            ReturnType = returnType == null ? null : returnType.AssemblyQualifiedName;
            SerializedResponse = serializedResponse;
            Exception = exception;
        }

        /// <summary>The error the method raised, as its exception chain.</summary>
        public InvokeMethodResponse(Type returnType, string serializedResponse, Exception exception)
            : this(returnType, serializedResponse, exception == null ? null : exception.GetExceptionChain(false))
        {
        }

        [DataMember] public string ReturnType { get; set; }
        [DataMember] public string SerializedResponse { get; set; }
        [DataMember] public string Exception { get; set; }
    }

    /// <summary>Starts, stops or pauses one device of a running channel.</summary>
    [DataContract]
    public class StartStopDeviceRequest : IRoutableRequest
    {
        public StartStopDeviceRequest(DeviceState targetState, Guid executionGroupKey, Guid channelKey, Guid deviceKey)
        {
            TargetState = targetState;
            ExecutionGroupKey = executionGroupKey;
            ChannelKey = channelKey;
            DeviceKey = deviceKey;
        }

        [DataMember] public DeviceState TargetState { get; set; }
        [DataMember] public Guid ChannelKey { get; set; }
        [DataMember] public Guid DeviceKey { get; set; }
        [DataMember] public string MachineName { get; set; }
        [DataMember] public int Port { get; set; }
        [DataMember] public Guid ApplicationServerKey { get; set; }
        [DataMember] public Guid ExecutionGroupKey { get; set; }
        [DataMember] public Guid ChannelGroupKey { get; set; }
    }

    [DataContract]
    public class StartStopDeviceResponse
    {
    }

    /// <summary>A worker process of an execution group registering with the router.</summary>
    [DataContract]
    public class ProcessRegisterRequest
    {
        public ProcessRegisterRequest(Guid executionGroupKey)
        {
            ExecutionGroupKey = executionGroupKey;
        }

        [DataMember] public Guid ExecutionGroupKey { get; set; }
    }

    [DataContract]
    public class ProcessRegisterResponse
    {
    }

    /// <summary>A remote server registering with this one.</summary>
    [DataContract]
    public class RemoteAlroraRegisterRequest
    {
        public RemoteAlroraRegisterRequest(Guid instanceKey, string machineName, string version)
        {
            InstanceKey = instanceKey;
            MachineName = machineName;
            Version = version;
        }

        [DataMember] public Guid InstanceKey { get; set; }
        [DataMember] public string MachineName { get; set; }
        [DataMember] public string Version { get; set; }
    }

    [DataContract]
    public class RemoteAlroraRegisterResponse
    {
    }

    [DataContract]
    public class RemoteAlroraUnregisterRequest
    {
        public RemoteAlroraUnregisterRequest(Guid instanceKey)
        {
            InstanceKey = instanceKey;
        }

        [DataMember] public Guid InstanceKey { get; set; }
    }

    [DataContract]
    public class RemoteAlroraUnregisterResponse
    {
    }

    /// <summary>Base of the requests the router sends to the application server that runs them.</summary>
    [DataContract]
    public abstract class RoutableRequestBase : IRoutableRequest
    {
        [DataMember] public string MachineName { get; set; }
        [DataMember] public int Port { get; set; }
        [DataMember] public Guid ApplicationServerKey { get; set; }
        [DataMember] public Guid ExecutionGroupKey { get; set; }
        [DataMember] public Guid ChannelGroupKey { get; set; }
    }

    [DataContract]
    public class RestartAppServerRequest : RoutableRequestBase
    {
        /// <param name="resetRepository">Read by the server as Delay: restart after a pause.</param>
        /// <param name="withPluginPurge">Read by the server as FlushPlugins: clear the plug-in cache.</param>
        public RestartAppServerRequest(Guid applicationServerKey, bool resetRepository, bool withPluginPurge = false)
        {
            ApplicationServerKey = applicationServerKey;
            Delay = resetRepository;
            FlushPlugins = withPluginPurge;
        }

        [DataMember] public bool Delay { get; set; }
        [DataMember] public bool FlushPlugins { get; set; }
    }

    [DataContract]
    public class RestartAppServerResponse
    {
    }

    [DataContract]
    public class ReconfigureAppServerRequest : RoutableRequestBase
    {
        public ReconfigureAppServerRequest(Guid applicationServerKey)
        {
            ApplicationServerKey = applicationServerKey;
        }
    }

    [DataContract]
    public class ReconfigureAppServerResponse
    {
    }

    [DataContract]
    public class RestartExecutionGroupRequest : RoutableRequestBase
    {
        public RestartExecutionGroupRequest(Guid executionGroupKey)
        {
            ExecutionGroupKey = executionGroupKey;
        }
    }

    [DataContract]
    public class RestartExecutionGroupResponse
    {
    }
}

namespace Alrora.Share.ServiceInterfaces.RoutingService.DTO
{
    /// <summary>Reloads the channels of an execution group.</summary>
    [DataContract]
    public class RefreshExecutionGroupRequest : RoutableRequestBase
    {
        public RefreshExecutionGroupRequest(Guid executionGroupKey)
        {
            ExecutionGroupKey = executionGroupKey;
        }
    }

    [DataContract]
    public class RefreshExecutionGroupResponse
    {
    }

    /// <summary>Reloads one channel of an execution group.</summary>
    [DataContract]
    public class UpdateChannelRequest : RoutableRequestBase
    {
        public UpdateChannelRequest(Guid executionGroupKey, Guid channelKey)
        {
            ExecutionGroupKey = executionGroupKey;
            ChannelKey = channelKey;
        }

        [DataMember] public Guid ChannelKey { get; set; }
    }

    [DataContract]
    public class UpdateChannelResponse
    {
    }
}
