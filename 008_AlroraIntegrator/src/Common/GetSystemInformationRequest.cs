/*
 * System information request that names the target remote agent by a non-nullable key set in the
 * constructor.
 */
using System;
using System.Runtime.Serialization;

namespace Alrora.Integrator.Common
{
    [DataContract]
    public class GetSystemInformationRequest
    {
        public GetSystemInformationRequest(Guid remoteAgentKey)
        {
            RemoteAgentKey = remoteAgentKey;
        }

        [DataMember]
        public Guid RemoteAgentKey { get; private set; }
    }
}
