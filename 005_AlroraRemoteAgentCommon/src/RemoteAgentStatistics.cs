/*
 * Statistics bundle with per-channel figures and alert DTOs; both lists are marked NotNull and
 * serialized in the given order.
 */
namespace Alrora.RemoteAgent.Common
{
    using Alrora.RemoteAgent.Entity;
    using JetBrains.Annotations;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    public class RemoteAgentStatistics
    {
        /// <summary>
        /// The setters are public and nothing initializes the lists, so a new instance holds nulls
        /// until they are assigned.
        /// </summary>
        [DataMember(Order = 1)]
        [NotNull]
        public IList<RemoteAgentChannelStatistic> ChannelStatistics { get; set; }

        [DataMember(Order = 2)]
        [NotNull]
        public IList<AlertDto> Alerts { get; set; }
    }
}
