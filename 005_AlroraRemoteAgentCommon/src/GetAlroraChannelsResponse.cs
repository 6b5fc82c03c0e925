/*
 * Reply that carries a list of RemoteAgentChannelWrapper items from Alrora.Core, answering a
 * GetAlroraChannelsRequest.
 */
namespace Alrora.RemoteAgent.Common
{
    using Alrora.Core;
    using JetBrains.Annotations;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    public class GetAlroraChannelsResponse
    {
        /// <summary>
        /// The list reference is stored, not copied, so later changes by the caller show up in
        /// ChannelWrappers.
        /// </summary>
        public GetAlroraChannelsResponse([NotNull] List<RemoteAgentChannelWrapper> channelWrappers)
        {
            this.ChannelWrappers = channelWrappers;
        }

        [DataMember]
        public List<RemoteAgentChannelWrapper> ChannelWrappers { get; private set; }
    }
}
