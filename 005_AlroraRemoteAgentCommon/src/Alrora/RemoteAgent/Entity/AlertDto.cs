/*
 * Carries the same alert fields as Alert, without AlertId, change notification or reference
 * tracking. Explicit Order values fix the serialized member sequence at one to seven.
 */
namespace Alrora.RemoteAgent.Entity
{
	using System;
	using System.Runtime.Serialization;

	[DataContract]
	public class AlertDto
	{
		[DataMember(Order = 1)]
		public Guid RemoteAgentKey { get; set; }

		[DataMember(Order = 2)]
		public Guid? ChannelKey { get; set; }

		[DataMember(Order = 3)]
		public Guid? DeviceKey { get; set; }

		[DataMember(Order = 4)]
		public int EventSeverity { get; set; }

		[DataMember(Order = 5)]
		public int EventId { get; set; }

		[DataMember(Order = 6)]
		public string AlertText { get; set; }

		[DataMember(Order = 7)]	 
		public DateTime CreatedDateTime { get; set; }
	}
}
