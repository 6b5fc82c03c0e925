/*
 * Data contract returning a list of RemoteAgent definitions; the constructor stores the list
 * reference as given, so a null or empty list passes through unchanged.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Alrora.Integrator.Entity;

namespace Alrora.Integrator.Common
{
	[DataContract]
	public class FindPendingRemoteAgentResponse
	{
		private List<RemoteAgent> _remoteAgentDefinitions;

		public FindPendingRemoteAgentResponse(List<RemoteAgent> remoteAgentDefinitions)
		{
			RemoteAgentDefinitions = remoteAgentDefinitions;
		}

		[DataMember]
		public List<RemoteAgent> RemoteAgentDefinitions
		{
			get { return _remoteAgentDefinitions; }
			private set { _remoteAgentDefinitions = value; }
		}
	}
}
