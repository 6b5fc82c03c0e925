/*
 * Carries an agent key, an installation key and a token for unregistering. The keyed constructor
 * sets only RemoteAgentKey, so the other two are filled only by deserialization.
 */
namespace Alrora.RemoteAgent.Common
{
	using System;

	using System.Runtime.Serialization;

	[DataContract]
	public class UnregisterRequest
	{
		public UnregisterRequest()
		{
		}

		public UnregisterRequest(Guid remoteAgentKey)
		{
			this.RemoteAgentKey = remoteAgentKey;
		}

		[DataMember]
		public Guid RemoteAgentKey { get; private set; }

		[DataMember]
		public Guid InstallationThumbprint { get; private set; }

		[DataMember]
		public string Token { get; private set; }

		public override string ToString()
		{
			// Uses the default Guid format with hyphens, unlike RegisterRequest's N format.
			return string.Format("'{0}'", this.RemoteAgentKey);
		}
	}
}
