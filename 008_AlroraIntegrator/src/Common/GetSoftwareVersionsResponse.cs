/*
 * Software version listing whose AvailableVersions list comes from the constructor and is replaced
 * only by deserialization.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Alrora.Integrator.Entity;

namespace Alrora.Integrator.Common
{
    [DataContract]
    public class GetSoftwareVersionsResponse
    {
        public GetSoftwareVersionsResponse(IList<SoftwareVersion> availableVersions)
        {
            AvailableVersions = availableVersions;
        }

        [DataMember]
        public IList<SoftwareVersion> AvailableVersions { get; private set; }
    }
}
