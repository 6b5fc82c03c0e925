/*
 * Data contract returning the remote agent key together with an IsAuthorized flag; the constructor
 * sets both, and its parameters come key first, then flag.
 */
using System;
using System.Runtime.Serialization;

namespace Alrora.Integrator.Common.ServiceInterface
{
	[DataContract]
	public class UpdateRemoteAgentAuthorizationResponse
	{
		private Boolean _isAuthorized;
		private Guid _remoteAgentKey;

		public UpdateRemoteAgentAuthorizationResponse(Guid remoteAgentKey, bool isAuthorized)
		{
			RemoteAgentKey = remoteAgentKey;
			IsAuthorized = isAuthorized;
		}

		[DataMember]
		public Boolean IsAuthorized
		{
			get { return _isAuthorized; }
			private set { _isAuthorized = value; }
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
	}
}
