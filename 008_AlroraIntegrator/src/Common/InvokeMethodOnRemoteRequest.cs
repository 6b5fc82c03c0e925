using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Alrora.Core;

namespace Alrora.Integrator.Common
{
	/// <summary>
	/// A call of a device method on a remote agent's channel, passed by the hub to the agent and on
	/// to its channel runner.
	/// </summary>
	[DataContract]
	public class InvokeMethodOnRemoteRequest
	{
		public InvokeMethodOnRemoteRequest(Guid remoteAgentKey, Guid channelKey, Guid deviceKey, string methodName, List<Parameter> parameters)
		{
			RemoteAgentKey = remoteAgentKey;
			ChannelKey = channelKey;
			DeviceKey = deviceKey;
			MethodName = methodName;
			Parameters = parameters;
		}

		[DataMember]
		public Guid RemoteAgentKey { get; private set; }

		[DataMember]
		public Guid ChannelKey { get; private set; }

		[DataMember]
		public Guid DeviceKey { get; private set; }

		[DataMember]
		public string MethodName { get; private set; }

		[DataMember]
		public List<Parameter> Parameters { get; private set; }
	}
}
