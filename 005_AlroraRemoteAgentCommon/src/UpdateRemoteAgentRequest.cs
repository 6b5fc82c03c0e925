/*
 * Wraps a RemoteAgent entity, qualified as Entity.RemoteAgent to avoid the RemoteAgent namespace;
 * its setter is public.
 */
namespace Alrora.RemoteAgent.Common
{
	using System.Runtime.Serialization;

	[DataContract]
	public class UpdateRemoteAgentRequest
	{
		public UpdateRemoteAgentRequest(Entity.RemoteAgent remoteAgent)
		{
			this.RemoteAgent = remoteAgent;
		}

		[DataMember]
		public Entity.RemoteAgent RemoteAgent { get; set; }
	}
}
