/*
 * Channel query with two optional keys, one for a channel and one for a remote agent; both are
 * nullable, so either may be left unset.
 */
namespace Alrora.RemoteAgent.Common
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class GetChannelsRequest
    {
        /// <summary>
        /// Both values are fixed here, and the private setters keep them read-only to callers.
        /// </summary>
        public GetChannelsRequest(Guid? channelKey, Guid? remoteAgentKey)
        {
            this.ChannelKey = channelKey;
            this.RemoteAgentKey = remoteAgentKey;
        }

        [DataMember]
        public Guid? ChannelKey { get; private set; }

        [DataMember]
        public Guid? RemoteAgentKey { get; private set; }
    }
}
