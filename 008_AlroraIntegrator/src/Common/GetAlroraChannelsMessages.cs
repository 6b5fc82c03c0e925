using System.Collections.Generic;
using System.Runtime.Serialization;
using Alrora.Core;

namespace Alrora.Integrator.Common
{
	[DataContract]
	public class GetAlroraChannelsRequest
	{
		public GetAlroraChannelsRequest()
		{
		}
	}

	[DataContract]
	public class GetAlroraChannelsResponse
	{
		public GetAlroraChannelsResponse(List<RemoteAgentChannelWrapper> channelWrappers)
		{
			ChannelWrappers = channelWrappers;
		}

		[DataMember]
		public List<RemoteAgentChannelWrapper> ChannelWrappers { get; private set; }
	}
}
