/*
 * Carries one agent key, fixed by the constructor or by deserialization through the private
 * setter.
 */
namespace Alrora.RemoteAgent.Common
{
	using System;
	using System.Runtime.Serialization;

	[DataContract]
	public class UpdateConfigurationRequest
	{
		public UpdateConfigurationRequest(Guid remoteAgentKey)
		{
			this.RemoteAgentKey = remoteAgentKey;
		}

		[DataMember]
		public Guid RemoteAgentKey { get; private set; }
	}
}
