using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Alrora.Core.Internal
{
    /// <summary>
    ///     Wraps a request for a method invokation on a device's driver instance.
    /// </summary>
    [DataContract]
    public class InvokeMethodRequest : RoutableRequest
    {
        /// <summary>
        /// This parameterless constructor is used by the DataContract serializer.
        /// </summary>
        InvokeMethodRequest() : base() { }
        /// <summary>
        ///     Create a new invocation request.
        /// </summary>
        /// <param name="deviceKey">The database key of the device instance to invoke the method on</param>
        /// <param name="channelKey">The database key of the channel, if any, which is used to obtain the connection to invoke the method on; if null, the device's primary channel will be used</param>
        /// <param name="methodName">The name of the method to invoke</param>
        /// <param name="parameters">The list of parameters to pass to the method being invoked</param>
        /// <param name="interfaceTypeName">The name of the interface type containing the method; required if the method name is overloaded in any of the connection's interfaces</param>
        /// <param name="channelGroupKey">The key of the ChannelGroup if one is involved with the request</param>
        public InvokeMethodRequest(Guid deviceKey, Guid channelKey, string methodName, IList<Parameter> parameters, string interfaceTypeName, Guid? channelGroupKey)
        {
            this.DeviceKey = deviceKey;
            this.ChannelKey = channelKey;
            this.ChannelGroupKey = channelGroupKey;
            this.MethodName = methodName;
            this.Parameters = parameters;
            this.InterfaceTypeName = interfaceTypeName;
        }

        /// <summary>
        ///     Create a new invocation request.
        /// </summary>
        /// <param name="deviceKey">The database key of the device instance to invoke the method on</param>
        /// <param name="channelKey">The database key of the channel, if any, which is used to obtain the connection to invoke the method on; if null, the device's primary channel will be used</param>
        /// <param name="remoteAgentKey">The database key of the remote agent, if any, which is used for routing calls through an HTTP enabled gateway</param>
        /// <param name="methodName">The name of the method to invoke</param>
        /// <param name="parameters">The list of parameters to pass to the method being invoked</param>
        /// <param name="interfaceTypeName">The name of the interface type containing the method; required if the method name is overloaded in any of the connection's interfaces</param>
        public InvokeMethodRequest(Guid deviceKey, Guid channelKey, Guid remoteAgentKey, string methodName, IList<Parameter> parameters, string interfaceTypeName)
        {
            this.DeviceKey = deviceKey;
            this.ChannelKey = channelKey;
            this.RemoteAgentKey = remoteAgentKey;
            this.MethodName = methodName;
            this.Parameters = parameters;
            this.InterfaceTypeName = interfaceTypeName;
        }

        /// <summary>
        ///     Database key of the device instance on which we are to execute the method
        /// </summary>
        [DataMember]
        public Guid DeviceKey { get; private set; }

        /// <summary>
        ///     Database key of the connection on which we are to execute the method
        /// </summary>
        [DataMember]
        public Guid ChannelKey { get; private set; }

        /// <summary>
        /// This is the name of the method to invoke on the device driver. It is resolved through
        /// InterfaceTypeName when the name is overloaded.
        /// </summary>
        [DataMember]
        public string MethodName { get; private set; }

        /// <summary>
        ///     List of method parameters; Null if none
        /// </summary>
        [DataMember]
        public IList<Parameter> Parameters { get; private set; }

        /// <summary>
        ///     Fully qualified name of the interface containing the method to execute; Null if not needed
        /// </summary>
        [DataMember]
        public string InterfaceTypeName { get; private set; }

        /// <summary>
        ///     If routing through an HTTP gateway, the remote agent's key
        /// </summary>
        [DataMember]
        public Guid? RemoteAgentKey { get; private set; }
    }
}
