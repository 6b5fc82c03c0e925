/*
 * Reply that carries Channel entities. The list is marked NotNull for analysis tools, but the
 * constructor stores whatever reference it receives without checking.
 */
namespace Alrora.RemoteAgent.Common
{
    using Alrora.RemoteAgent.Entity;
    using JetBrains.Annotations;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    public class GetChannelResponse
    {
        public GetChannelResponse([NotNull] List<Channel> channels)
        {
            this.Channels = channels;
        }

        [DataMember]
        [NotNull]
        public List<Channel> Channels { get; private set; }
    }
}
