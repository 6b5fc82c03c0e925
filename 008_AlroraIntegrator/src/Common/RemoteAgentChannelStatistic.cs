using System;
using System.Runtime.Serialization;
using Alrora.Core;

namespace Alrora.Integrator.Common
{
	/// <summary>
	/// Members keep their Order; new members take the next free Order.
	/// </summary>
	[DataContract]
	public class RemoteAgentChannelStatistic
	{
		[DataMember(Order = 1)]
		public Guid ChannelKey { get; set; }

		[DataMember(Order = 2)]
		public ChannelState RequestedState { get; set; }

		[DataMember(Order = 3)]
		public ChannelState ActualState { get; set; }

		[DataMember(Order = 4)]
		public DateTime ConfigurationModifiedDateTime { get; set; }

		[DataMember(Order = 5)]
		public int Queued { get; set; }

		[DataMember(Order = 6)]
		public int Processed { get; set; }

		[DataMember(Order = 7)]
		public int Errored { get; set; }

		[DataMember(Order = 8)]
		public DateTime? LastQueuedDateTime { get; set; }

		[DataMember(Order = 9)]
		public DateTime? LastProcessedDateTime { get; set; }

		[DataMember(Order = 10)]
		public DateTime? LastErroredDateTime { get; set; }

		[DataMember(Order = 11)]
		public int AlertCount { get; set; }

		[DataMember(Order = 12)]
		public DateTime? LastAlertDateTime { get; set; }

		/// <summary>
		/// The configuration key of the channel the runner is running.
		/// </summary>
		[DataMember(Order = 13)]
		public Guid? ChannelVersion { get; set; }
	}
}
