/*
 * Data contract carrying the RemoteAgent to provision; the constructor stores the reference as
 * given, and outside code cannot replace it afterwards.
 */
using System.Runtime.Serialization;
using Alrora.Integrator.Entity;

namespace Alrora.Integrator.Common
{
	[DataContract]
	public class ProvisionRemoteAgentRequest
	{
		private RemoteAgent _remoteAgent;

		public ProvisionRemoteAgentRequest(RemoteAgent remoteAgent)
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
