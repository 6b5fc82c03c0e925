/*
 * Empty data contract returned for a system information request.
 */
using System.Runtime.Serialization;

namespace Alrora.Integrator.Common
{
    [DataContract]
    public class GetSystemInformationResponse
    {
    }
}
