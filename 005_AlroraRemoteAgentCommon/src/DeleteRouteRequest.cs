/*
 * Request that names by key the single route to delete; the key is serialized and publicly
 * settable.
 */
namespace Alrora.RemoteAgent.Common
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class DeleteRouteRequest
    {
        public DeleteRouteRequest(Guid routeKey)
        {
            this.RouteKey = routeKey;
        }

        [DataMember]
        public Guid RouteKey { get; set; }
    }
}
