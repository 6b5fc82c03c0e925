/*
 * Empty data contract returned for an alert deletion request.
 */
using System.Runtime.Serialization;

namespace Alrora.Integrator.Common
{
    [DataContract]
    public class DeleteAlertsResponse
    {
    }
}
