/*
 * Channel lookup criteria in which either key may be null. The constructor is the only place in
 * code that sets them.
 */
using System;
using System.Runtime.Serialization;

namespace Alrora.Integrator.Common
{
    [DataContract]
    public class GetChannelsRequest
    {
        public GetChannelsRequest(Guid? remoteAgentKey, Guid? channelKey)
        {
            RemoteAgentKey = remoteAgentKey;
            ChannelKey = channelKey;
        }

        [DataMember]
        public Guid? ChannelKey { get; private set; }

        [DataMember]
        public Guid? RemoteAgentKey { get; private set; }
    }
}
