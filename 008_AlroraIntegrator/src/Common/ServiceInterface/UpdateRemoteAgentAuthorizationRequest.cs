/*
 * Data contract asking to change a remote agent's authorization, naming the agent by Guid key and
 * the kind of change by an AuthorizationRequestType. The constructor sets both values once,
 * because both setters are private, and it checks neither.
 */
using System;
using System.Runtime.Serialization;

namespace Alrora.Integrator.Common.ServiceInterface
{
	[DataContract]
	public class UpdateRemoteAgentAuthorizationRequest
	{
		private Guid _remoteAgentKey;
		private AuthorizationRequestType _authorizationRequestType;

		public UpdateRemoteAgentAuthorizationRequest(Guid remoteAgentKey, AuthorizationRequestType authorizationRequestType)
		{
			RemoteAgentKey = remoteAgentKey;
			AuthorizationRequestType = authorizationRequestType;
		}

		[DataMember]
		public Guid RemoteAgentKey
		{
			get { return _remoteAgentKey; }

			private set
			{
				_remoteAgentKey = value;
			}
		}

		[DataMember]
		public AuthorizationRequestType AuthorizationRequestType
		{
			get { return _authorizationRequestType; }

			private set
			{
				_authorizationRequestType = value;
			}
		}
	}
}
