using System;
using System.Runtime.Serialization;

namespace Alrora.Core
{
	/// <summary>
	/// A message sent between the hub and a remote agent to be queued there.
	/// </summary>
	[DataContract]
	public class QueueMessageRequest
	{
		public QueueMessageRequest(ExternalMessage message, Guid remoteAgentKey)
		{
			Message = message;
			RemoteAgentKey = remoteAgentKey;
		}

		[DataMember]
		public ExternalMessage Message { get; private set; }

		[DataMember]
		public Guid RemoteAgentKey { get; set; }
	}

	[DataContract]
	public class QueueMessageResponse
	{
		public QueueMessageResponse()
		{
		}
	}
}
