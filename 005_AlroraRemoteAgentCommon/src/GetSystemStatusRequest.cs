namespace Alrora.RemoteAgent.Common
{
	using System;
	using System.Runtime.Serialization;

	[DataContract]
	public class GetSystemStatusRequest
	{
		/// <summary>
		/// No constructor sets this key; only the serializer fills the private setter.
		/// </summary>
		[DataMember]
		public Guid RemoteAgentKey { get; private set; }
	}
}
