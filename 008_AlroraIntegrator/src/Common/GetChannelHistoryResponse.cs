/*
 * ChannelHistory pairs a configuration key with its creation time, and GetChannelHistoryResponse
 * carries a list of those pairs.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Alrora.Integrator.Common
{
    [DataContract]
    public class ChannelHistory
    {
        /// <summary>
        /// Unlike the response list, both values can also be changed later through public setters.
        /// </summary>
        public ChannelHistory(Guid configurationKey, DateTime createdDateTime)
        {
            ConfigurationKey = configurationKey;
            CreatedDateTime = createdDateTime;
        }

        [DataMember]
        public Guid ConfigurationKey { get; set; }

        [DataMember]
        public DateTime CreatedDateTime { get; set; }
    }

    [DataContract]
    public class GetChannelHistoryResponse
    {
        /// <summary>
        /// The list reference is stored as given, so a null or empty list passes through unchanged.
        /// </summary>
        public GetChannelHistoryResponse(IList<ChannelHistory> history)
        {
            History = history;
        }

        [DataMember]
        public IList<ChannelHistory> History { get; private set; }
    }
}
