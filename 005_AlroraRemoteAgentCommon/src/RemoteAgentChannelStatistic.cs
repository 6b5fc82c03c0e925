/*
 * Per-channel statistics snapshot. It records requested versus actual state, counts of queued,
 * processed and errored items, the latest time of each, and alert figures.
 */
namespace Alrora.RemoteAgent.Common
{
    using Alrora.Core;
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class RemoteAgentChannelStatistic
    {
        /// <summary>
        /// Explicit Order values fix the sequence in which members are serialized, instead of the
        /// serializer's default alphabetical order for unordered members; renumbering them changes
        /// the wire layout.
        /// </summary>
        [DataMember(Order = 1)]
        public Guid ChannelKey { get; set; }

        [DataMember(Order = 2)]
        public ChannelState RequestedState { get; set; }

        [DataMember(Order = 3)]
        public ChannelState ActualState { get; set; }

        [DataMember(Order = 4)]
        public DateTime ConfigurationModifiedDateTime { get; set; }

        /// <summary>
        /// These counts are plain ints and always have a value, while the matching Last times below
        /// are nullable.
        /// </summary>
        [DataMember(Order = 5)]
        public int Queued { get; set; }

        [DataMember(Order = 6)]
        public int Processed { get; set; }

        [DataMember(Order = 7)]
        public int Errored { get; set; }

        /// <summary>
        /// Nullable, so a last-event time can be absent while its count is still set.
        /// </summary>
        [DataMember(Order = 8)]
        public DateTime? LastQueuedDateTime { get; set; }

        [DataMember(Order = 9)]
        public DateTime? LastProcessedDateTime { get; set; }

        [DataMember(Order = 10)]
        public DateTime? LastErroredDateTime { get; set; }

        /// <summary>
        /// AlertCount and LastAlertDateTime follow the same pairing of a count with an optional
        /// latest time.
        /// </summary>
        [DataMember(Order = 11)]
        public int AlertCount { get; set; }

        [DataMember(Order = 12)]
        public DateTime? LastAlertDateTime { get; set; }
    }
}
