/*
 * Save request pairing a Channel entity with a remote agent key; both are fixed at construction.
 * Neither value is checked, so a null channel is carried as is.
 */
using System;
using System.Runtime.Serialization;
using Alrora.Integrator.Entity;

namespace Alrora.Integrator.Common
{
    [DataContract]
    public class SaveChannelRequest
    {
        public SaveChannelRequest(Guid remoteAgentKey, Channel channel)
        {
            RemoteAgentKey = remoteAgentKey;
            Channel = channel;
        }

        [DataMember]
        public Guid RemoteAgentKey { get; private set; }

        [DataMember]
        public Channel Channel { get; private set; }
    }
}
