/*
 * Reply that lists Route entities. Routes has a public setter, so the list can be replaced after
 * construction.
 */
namespace Alrora.RemoteAgent.Common
{
    using Alrora.RemoteAgent.Entity;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    public class GetRoutesResponse
    {
        public GetRoutesResponse(List<Route> routes)
        {
            this.Routes = routes;
        }

        [DataMember]
        public List<Route> Routes { get; set; }
    }
}
