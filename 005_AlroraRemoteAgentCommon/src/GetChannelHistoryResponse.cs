/*
 * Reply that holds ChannelHistory entries. The constructor keeps the given list reference, and a
 * null is stored as given because nothing checks it.
 */
namespace Alrora.RemoteAgent.Common
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    public class GetChannelHistoryResponse
    {
        public GetChannelHistoryResponse(IList<ChannelHistory> history)
        {
            this.History = history;
        }

        [DataMember]
        public IList<ChannelHistory> History { get; private set; }
    }
}
