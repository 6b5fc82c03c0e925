/*
 * Request to call a named method, addressed by device, channel and remote agent keys. Its
 * arguments travel as a list of Parameter objects, each holding a type name and a serialized
 * value.
 */
namespace Alrora.RemoteAgent.Common
{
    using JetBrains.Annotations;
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    public class InvokeMethodRequest
    {
        /// <summary>
        /// All five values are set once here. The string and the list are stored by reference, with
        /// no null checks despite the NotNull annotations.
        /// </summary>
        public InvokeMethodRequest(Guid deviceKey, Guid channelKey, Guid remoteAgentKey, [NotNull] string methodName, [NotNull] List<Parameter> parameters)
        {
            this.DeviceKey = deviceKey;
            this.ChannelKey = channelKey;
            this.RemoteAgentKey = remoteAgentKey;
            this.MethodName = methodName;
            this.Parameters = parameters;
        }

        [DataMember]
        public Guid RemoteAgentKey { get; private set; }

        [DataMember]
        public Guid DeviceKey { get; private set; }

        [DataMember]
        public Guid ChannelKey { get; private set; }

        [DataMember]
        public string MethodName { get; private set; }

        [DataMember]
        public List<Parameter> Parameters { get; private set; }
    }
}
