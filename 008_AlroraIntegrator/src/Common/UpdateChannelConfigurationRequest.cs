/*
 * Data contract carrying the Integrator entity Channel whose configuration is to be updated; the
 * constructor sets the reference once.
 */
using System.Runtime.Serialization;
using Alrora.Integrator.Entity;

namespace Alrora.Integrator.Common
{
	[DataContract]
	public class UpdateChannelConfigurationRequest
	{
		private Alrora.Integrator.Entity.Channel _channel;

		public UpdateChannelConfigurationRequest(Channel channel)
		{
			Channel = channel;
		}

		[DataMember]
		public Alrora.Integrator.Entity.Channel Channel
		{
			get { return _channel; }
			private set { _channel = value; }
		}
	}
}
