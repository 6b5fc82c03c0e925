/*
 * Update request wrapping one RemoteAgent entity, stored as given by the constructor and exposed
 * through a private-set property.
 */
using System.Runtime.Serialization;
using Alrora.Integrator.Entity;

namespace Alrora.Integrator.Common
{
    [DataContract]
    public class UpdateRemoteAgentInstallationRequest
    {
        public UpdateRemoteAgentInstallationRequest(RemoteAgent remoteAgent)
        {
            RemoteAgent = remoteAgent;
        }

        [DataMember]
        public RemoteAgent RemoteAgent { get; private set; }
    }
}
