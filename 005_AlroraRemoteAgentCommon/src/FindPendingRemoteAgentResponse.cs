/*
 * Serializable response wrapping a list of remote agent entities, set once through the
 * constructor.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Alrora.RemoteAgent.Common
{
    [DataContract]
    public class FindPendingRemoteAgentResponse
    {
        public FindPendingRemoteAgentResponse(List<Entity.RemoteAgent> remoteAgentDefinitions)
        {
            // The caller's list reference is stored without copying, so later changes to that list
            // show here.
            RemoteAgentDefinitions = remoteAgentDefinitions;
        }

        [DataMember]
        public List<Entity.RemoteAgent> RemoteAgentDefinitions { get; private set; }
    }
}
