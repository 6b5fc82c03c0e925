/*
 * Carries a single flag, ChannelBytesMissing, fixed by the constructor or by deserialization.
 */
namespace Alrora.RemoteAgent.Common
{
	using System.Runtime.Serialization;

	[DataContract]
	public class UpdateChannelResponse
	{
		public UpdateChannelResponse(bool channelBytesMissing)
		{
			this.ChannelBytesMissing = channelBytesMissing;
		}

		[DataMember]
		public bool ChannelBytesMissing { get; private set; }
	}
}
