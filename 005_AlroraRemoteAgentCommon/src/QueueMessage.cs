/*
 * Contracts for handing an external message to the queue, tagged with a remote agent key; the
 * response carries no data.
 */
using System;
using System.Runtime.Serialization;
using Alrora.Core;

namespace Alrora.RemoteAgent.Common
{
	[DataContract]
	public class QueueMessageRequest
	{
		public QueueMessageRequest(Core.ExternalMessage message)
		{
			Message = message;
		}
		[DataMember]
		public Core.ExternalMessage Message { get; private set; }
		[DataMember]
		public Guid RemoteAgentKey{ get; set; }
	}

	[DataContract]
	public class QueueMessageResponse
	{
		public QueueMessageResponse()
		{
		}
	}
}
