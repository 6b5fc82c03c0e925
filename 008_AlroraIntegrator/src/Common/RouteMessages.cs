using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Alrora.Integrator.Entity;

namespace Alrora.Integrator.Common
{
	/// <summary>
	/// Every filter is optional; AllRoutes asks for every route.
	/// </summary>
	[DataContract]
	public class GetRoutesRequest
	{
		[DataMember]
		public bool? AllRoutes { get; set; }

		[DataMember]
		public Guid? RemoteAgentChannelKey { get; set; }

		[DataMember]
		public Guid? AlroraChannelKey { get; set; }

		[DataMember]
		public Guid? RemoteAgentKey { get; set; }
	}

	[DataContract]
	public class GetRoutesResponse
	{
		public GetRoutesResponse(List<Route> routes)
		{
			Routes = routes;
		}

		[DataMember]
		public List<Route> Routes { get; set; }
	}

	[DataContract]
	public class SaveRouteRequest
	{
		public SaveRouteRequest(Route route)
		{
			Route = route;
		}

		[DataMember]
		public Route Route { get; private set; }
	}

	[DataContract]
	public class SaveRouteResponse
	{
		public SaveRouteResponse()
		{
		}
	}

	[DataContract]
	public class DeleteRouteRequest
	{
		public DeleteRouteRequest(Guid routeKey)
		{
			RouteKey = routeKey;
		}

		[DataMember]
		public Guid RouteKey { get; set; }
	}

	[DataContract]
	public class DeleteRouteResponse
	{
		public DeleteRouteResponse()
		{
		}
	}
}
