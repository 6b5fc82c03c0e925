/*
 * Alert deletion request that reuses every FindAlertsRequest filter member and adds none of its
 * own.
 */
using System.Runtime.Serialization;

namespace Alrora.Integrator.Common
{
    [DataContract]
    public class DeleteAlertsRequest : FindAlertsRequest
    {
    }
}
