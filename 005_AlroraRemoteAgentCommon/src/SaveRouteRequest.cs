/*
 * Request that carries one Route entity to save, set once in the constructor and read-only to
 * callers.
 */
namespace Alrora.RemoteAgent.Common
{
    using Alrora.RemoteAgent.Entity;
    using System.Runtime.Serialization;

    [DataContract]
    public class SaveRouteRequest
    {
        public SaveRouteRequest(Route route)
        {
            this.Route = route;
        }

        [DataMember]
        public Route Route { get; private set; }
    }
}
