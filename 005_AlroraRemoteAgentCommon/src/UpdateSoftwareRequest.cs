/*
 * No constructor assigns RemoteAgentKey, so only deserialization sets it.
 */
namespace Alrora.RemoteAgent.Common
{
	using System;
	using System.Runtime.Serialization;

	[DataContract]
	public class UpdateSoftwareRequest
	{
		[DataMember]
		public Guid RemoteAgentKey { get; private set; }
	}
}
