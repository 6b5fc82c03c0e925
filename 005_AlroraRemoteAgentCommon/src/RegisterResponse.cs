/*
 * Pairs an agent key with an authorization flag; both are set by the constructor or during
 * deserialization.
 */
namespace Alrora.RemoteAgent.Common
{
	using System;
	using System.Runtime.Serialization;

	[DataContract]
	public class RegisterResponse
	{
		public RegisterResponse(Guid remoteAgentKey, bool isAuthorized)
		{
			this.RemoteAgentKey = remoteAgentKey;
			this.IsAuthorized = isAuthorized;
		}

		[DataMember]
		public bool IsAuthorized { get; private set; }

		[DataMember]
		public Guid RemoteAgentKey { get; private set; }
	}
}
