/*
 * Contracts for adding a remote agent: the request wraps the agent entity and the response is
 * empty.
 */
using System.Runtime.Serialization;

namespace Alrora.RemoteAgent.Common
{
	[DataContract]
	public class AddRemoteAgentRequest
	{
		public AddRemoteAgentRequest(Entity.RemoteAgent remoteAgent)
		{
			RemoteAgent = remoteAgent;
		}

		[DataMember]
		public Entity.RemoteAgent RemoteAgent { get; private set; }
	}

	[DataContract]
	public class AddRemoteAgentResponse
	{
		public AddRemoteAgentResponse()
		{
		}
	}

}
