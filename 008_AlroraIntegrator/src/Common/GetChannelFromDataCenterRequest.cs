/*
 * Data contract naming the channel to fetch by its Guid key; only the constructor sets the key,
 * and it makes no check on it.
 */
using System;
using System.Runtime.Serialization;
using Alrora.Share.Entity;

namespace Alrora.Integrator.Common
{
	[DataContract]
	public class GetChannelFromDataCenterRequest
	{
		private Guid _channelKey;

		/// <summary>
		/// Explicit constructor.
		/// </summary>
		public GetChannelFromDataCenterRequest(Guid channelKey)
		{
			ChannelKey = channelKey;
		}

		[DataMember]
		public Guid ChannelKey
		{
			get { return _channelKey; }

			private set
			{
				_channelKey = value;
			}
		}
	}
}
