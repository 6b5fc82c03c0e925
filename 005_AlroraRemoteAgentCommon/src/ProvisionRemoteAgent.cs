namespace Alrora.RemoteAgent.Common
{
	using Alrora.RemoteAgent.Entity;
	using System.Runtime.Serialization;

	[DataContract]
	public class ProvisionRemoteAgentRequest
	{
		public ProvisionRemoteAgentRequest(RemoteAgent remoteAgent)
		{
			this.RemoteAgent = remoteAgent;
		}

		[DataMember]
		public RemoteAgent RemoteAgent { get; private set; }
	}

	[DataContract]
	public class ProvisionRemoteAgentResponse
	{
		public ProvisionRemoteAgentResponse(RemoteAgent remoteAgent)
		{
			this.RemoteAgent = remoteAgent;
		}

		[DataMember]
		public RemoteAgent RemoteAgent { get; private set; }
	}
}
