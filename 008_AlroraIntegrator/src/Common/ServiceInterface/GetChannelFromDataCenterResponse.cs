/*
 * Data contract returning one Integrator entity Channel, set only by the constructor; a null
 * channel is stored without any check.
 */
using System.Runtime.Serialization;
using Alrora.Integrator.Entity;

namespace Alrora.Integrator.Common.ServiceInterface
{
	[DataContract]
	public class GetChannelFromDataCenterResponse
	{
		private Channel _channel;

		public GetChannelFromDataCenterResponse(Alrora.Integrator.Entity.Channel channel)
		{
			Channel = channel;
		}

		[DataMember]
		public Channel Channel
		{
			get { return _channel; }
			private set 
			{ 
				_channel = value;
			}
		}
	}
}
