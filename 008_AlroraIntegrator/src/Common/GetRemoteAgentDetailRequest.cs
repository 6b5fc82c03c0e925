/*
 * Detail request for one remote agent, identified by a non-nullable key set in the constructor.
 */
using System;
using System.Runtime.Serialization;

namespace Alrora.Integrator.Common
{
    [DataContract]
    public class GetRemoteAgentDetailRequest
    {
        public GetRemoteAgentDetailRequest(Guid remoteAgentKey)
        {
            RemoteAgentKey = remoteAgentKey;
        }

        [DataMember]
        public Guid RemoteAgentKey { get; private set; }

    }
}
