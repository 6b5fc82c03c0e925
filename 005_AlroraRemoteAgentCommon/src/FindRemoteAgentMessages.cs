/*
 * Request and response contracts for finding remote agents: the request names an optional agent
 * key plus a row version, and the response returns the matching agents as a list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace Alrora.RemoteAgent.Common
{
	[DataContract]
	public class FindRemoteAgentsRequest
	{
		public FindRemoteAgentsRequest(Guid? remoteAgentKey)
		{
			this.RemoteAgentKey = remoteAgentKey;
		}

		[DataMember]
		public Guid? RemoteAgentKey { get; private set; }

		[DataMember]
		public byte[] Rowversion { get; set; }
	}

	[DataContract]
	public class FindRemoteAgentsResponse
	{
		public FindRemoteAgentsResponse(IList<Entity.RemoteAgent> remoteAgents)
		{
			this.RemoteAgents = remoteAgents;
		}

		[DataMember]
		public IList<Entity.RemoteAgent> RemoteAgents { get; private set; }
	}
}
