/*
 * Registration reply giving a remote agent key and whether that agent is authorized, both fixed by
 * the constructor.
 */
using System;
using System.Runtime.Serialization;

namespace Alrora.Integrator.Common
{
	[DataContract]
	public class RegisterResponse
	{
        public RegisterResponse(Guid remoteAgentKey, bool isAuthorized)
		{
            RemoteAgentKey = remoteAgentKey;
            IsAuthorized = isAuthorized;
		}

        [DataMember]
        public bool IsAuthorized { get; private set; }

		[DataMember]
        public Guid RemoteAgentKey { get; private set; }

	}
}
