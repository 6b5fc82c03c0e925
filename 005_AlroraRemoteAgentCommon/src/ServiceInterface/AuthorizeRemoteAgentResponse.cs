/*
 * Serializable response returning one authorized remote agent entity, fixed after construction.
 */
using System.Runtime.Serialization;

namespace Alrora.RemoteAgent.Common.ServiceInterface
{
    [DataContract]
    public class AuthorizeRemoteAgentResponse
    {
        public AuthorizeRemoteAgentResponse(Entity.AuthorizedRemoteAgent authorizedRemoteAgent)
        {
            this.AuthorizedRemoteAgent = authorizedRemoteAgent;
        }

        /// <summary>
        /// The private setter leaves only the constructor, or a data contract serializer, to assign
        /// it.
        /// </summary>
        [DataMember]
        public Entity.AuthorizedRemoteAgent AuthorizedRemoteAgent { get; private set; }
    }
}
