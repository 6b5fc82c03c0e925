using System.Collections.Generic;
using System.Runtime.Serialization;
using Alrora.Integrator.Entity;

namespace Alrora.Integrator.Common
{
	/// <summary>
	/// What a channel runner reports with each status push: the channel statistics that changed and
	/// the alerts raised since the last push.
	/// </summary>
	[DataContract]
	public class RemoteAgentStatistics
	{
		[DataMember(Order = 1)]
		public IList<RemoteAgentChannelStatistic> ChannelStatistics { get; set; }

		[DataMember(Order = 2)]
		public IList<AlertDto> Alerts { get; set; }
	}
}
