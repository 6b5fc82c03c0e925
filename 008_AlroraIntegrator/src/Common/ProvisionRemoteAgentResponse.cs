/*
 * Data contract returning a RemoteAgent from provisioning, set once by the constructor, with the
 * same single member as the request type.
 */
using System.Runtime.Serialization;
using Alrora.Integrator.Entity;

namespace Alrora.Integrator.Common
{
	[DataContract]
	public class ProvisionRemoteAgentResponse
	{
		private RemoteAgent _remoteAgent;


		public ProvisionRemoteAgentResponse(RemoteAgent remoteAgent)
		{
			RemoteAgent = remoteAgent;
		}

		[DataMember]
		public RemoteAgent RemoteAgent
		{
			get { return _remoteAgent; }
			private set { _remoteAgent = value; }
		}
	}
}
