/*
 * Empty data contract returned for an unregistration request.
 */
using System.Runtime.Serialization;

namespace Alrora.Integrator.Common
{
    [DataContract]
    public class UnregisterResponse
    {
    }
}
