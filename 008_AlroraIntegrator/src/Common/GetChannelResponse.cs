/*
 * Channel lookup result holding the concrete List<Channel> passed to its constructor. Only the
 * constructor or deserialization assigns it.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Alrora.Integrator.Entity;

namespace Alrora.Integrator.Common
{
    [DataContract]
    public class GetChannelResponse
    {
        public GetChannelResponse(List<Channel> channels)
        {
            Channels = channels;
        }

        [DataMember]
        public List<Channel> Channels { get; private set; }
    }
}
