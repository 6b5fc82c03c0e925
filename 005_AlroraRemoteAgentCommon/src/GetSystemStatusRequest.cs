namespace Alrora.RemoteAgent.Common
{
	using System;
	using System.Runtime.Serialization;

	[DataContract]
	public class GetSystemStatusRequest
	{
		public GetSystemStatusRequest()
		{
		}

		public GetSystemStatusRequest(Guid remoteAgentKey)
		{
			this.RemoteAgentKey = remoteAgentKey;
		}

		/// <summary>
		/// The keyed constructor or the serializer sets this key through the private setter.
		/// </summary>
		[DataMember]
		public Guid RemoteAgentKey { get; private set; }
	}
}
