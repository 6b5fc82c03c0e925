/*
 * Operational status request whose only data is a long Version number.
 */
using System.Runtime.Serialization;
using System.ServiceModel;

namespace Alrora.Integrator.Common
{
    [DataContract]
    public class GetOperationalStatusRequest
    {
        [DataMember]
        public long Version { get; set; }
    }
}
