/*
 * Carries the counters and timestamps reported for one channel, serialized as a data contract
 * whose members are written in the order given by their Order values.
 */
using System;
using System.Runtime.Serialization;

namespace Alrora.RemoteAgent.Common
{
	[DataContract]
	public class ChannelStatistic
	{
		/// <summary>
		/// The channel key can only be set here, so each statistic stays tied to the channel it was
		/// created for.
		/// </summary>
		public ChannelStatistic(Guid channelKey)
		{
			ChannelKey = channelKey;
		}

		[DataMember(Order = 1)]
		public Guid ChannelKey { get; private set; }
		[DataMember(Order = 2)]
		public Core.ChannelState RequestedState { get; set; }
		[DataMember(Order = 3)]
		public Core.ChannelState ActualState { get; set; }
		[DataMember(Order = 4)]
		public DateTime ConfigurationModifiedDateTime { get; set; }
		[DataMember(Order = 5)]
		public int QueuedMessages{ get; set; }
		[DataMember(Order = 6)]
		public int ProcessedMessages{ get; set; }
		[DataMember(Order = 7)]
		public int ErroredMessages { get; set; }
		[DataMember(Order = 8)]
		public DateTime LastQueuedMessageDateTime { get; set; }
		[DataMember(Order = 9)]
		public DateTime LastProcessedMessageDateTime { get; set; }
		[DataMember(Order = 10)]
		public DateTime LastErroredMessageDateTime { get; set; }

		[DataMember(Order=11)]
		public Int32 AlertCount { get; set; }
		[DataMember(Order=11)]
		public DateTime LastAlertDateTime { get; set; }
	}
}
