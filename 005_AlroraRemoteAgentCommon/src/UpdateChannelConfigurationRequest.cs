/*
 * Serializable request carrying one channel entity, assigned once in the constructor.
 */
using System.Runtime.Serialization;

namespace Alrora.RemoteAgent.Common
{
    [DataContract]
    public class UpdateChannelConfigurationRequest
    {
        public UpdateChannelConfigurationRequest(Entity.Channel channel)
        {
            // Holds the caller's channel reference, not a copy.
            this.Channel = channel;
        }

        [DataMember]
        public Entity.Channel Channel { get; private set; }
    }
}
