/*
 * Serializable record that pairs a configuration key with its creation time, used as one entry of
 * GetChannelHistoryResponse.
 */
namespace Alrora.RemoteAgent.Common
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class ChannelHistory
    {
        /// <summary>
        /// Both properties have public setters, so callers can still change them after
        /// construction.
        /// </summary>
        public ChannelHistory(Guid configurationKey, DateTime createdDateTime)
        {
            this.ConfigurationKey = configurationKey;
            this.CreatedDateTime = createdDateTime;
        }

        [DataMember]
        public Guid ConfigurationKey { get; set; }

        [DataMember]
        public DateTime CreatedDateTime { get; set; }
    }
}
