using System.Collections.Generic;
using System.Runtime.Serialization;
using Alrora.Integrator.Entity;

namespace Alrora.Integrator.Common
{
	[DataContract]
	public class FindHubsRequest
	{
		public FindHubsRequest()
		{
		}
	}

	[DataContract]
	public class FindHubsResponse
	{
		public FindHubsResponse(IList<Hub> hubs)
		{
			Hubs = hubs;
		}

		[DataMember]
		public IList<Hub> Hubs { get; private set; }
	}

	[DataContract]
	public class SaveHubRequest
	{
		public SaveHubRequest(Hub hub)
		{
			Hub = hub;
		}

		[DataMember]
		public Hub Hub { get; private set; }
	}

	[DataContract]
	public class SaveHubResponse
	{
		public SaveHubResponse()
		{
		}
	}
}
