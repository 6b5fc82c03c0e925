/*
 * Empty data contract returned for SaveRouteRequest; it has no members.
 */
namespace Alrora.RemoteAgent.Common
{
    using System.Runtime.Serialization;

    [DataContract]
    public class SaveRouteResponse
    {
        public SaveRouteResponse()
        {
        }
    }
}
