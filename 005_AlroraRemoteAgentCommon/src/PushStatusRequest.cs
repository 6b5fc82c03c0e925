/*
 * Carries an agent key, a receive rate, a byte-array statistics payload and the sender's date-time
 * offset, all publicly settable.
 */
namespace Alrora.RemoteAgent.Common
{
	using System;
	using System.Runtime.Serialization;

	[DataContract]
	public class PushStatusRequest
	{
		[DataMember]
		public Guid RemoteAgentKey { get; set; }

		[DataMember]
		public int LastStatsReceiveRateInBytesPerSecond { get; set; }

		[DataMember]
		public byte[] RemoteAgentStatisticsCompressedProtobuf { get; set; }

		[DataMember]
		public DateTimeOffset RemoteDateTimeOffset { get; set; }
	}
}
