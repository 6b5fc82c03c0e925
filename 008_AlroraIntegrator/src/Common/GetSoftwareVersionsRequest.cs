/*
 * Empty data contract asking for the available software versions.
 */
using System.Runtime.Serialization;

namespace Alrora.Integrator.Common
{
    [DataContract]
    public class GetSoftwareVersionsRequest
    {
    }
}
