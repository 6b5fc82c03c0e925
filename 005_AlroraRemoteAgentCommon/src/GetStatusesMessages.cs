/*
 * Request and response contracts for fetching remote agent statuses; the request carries a version
 * as raw bytes and the response a list of RemoteAgentStatus records.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Alrora.RemoteAgent.Entity;

namespace Alrora.RemoteAgent.Common
{
	[DataContract]
	public class GetRemoteAgentStatusesRequest
	{
		public GetRemoteAgentStatusesRequest(byte[] version)
		{
			Version = version;
		}

		[DataMember]
		public byte[] Version { get; private set; }
	}

	[DataContract]
	public class GetRemoteAgentStatusesResponse
	{
		public GetRemoteAgentStatusesResponse(List<RemoteAgentStatus> statuses)
		{
			Statuses = statuses;
		}

		[DataMember]
		public List<RemoteAgentStatus> Statuses { get; private set; }
	}
}
