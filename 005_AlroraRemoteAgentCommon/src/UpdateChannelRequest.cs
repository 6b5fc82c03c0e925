/*
 * Wraps the Channel passed to its constructor; its private setter blocks outside reassignment.
 */
namespace Alrora.RemoteAgent.Common
{
	using System.Runtime.Serialization;

	using Entity;

	[DataContract]
	public class UpdateChannelRequest
	{
		public UpdateChannelRequest(Channel channel)
		{
			this.Channel = channel;
		}

		[DataMember]
		public Channel Channel { get; private set; }
	}
}
