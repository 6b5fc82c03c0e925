/*
 * Serializable request naming the key of a pending remote agent to authorize.
 */
using System;
using System.Runtime.Serialization;

namespace Alrora.RemoteAgent.Common.ServiceInterface
{
    [DataContract]
    public class AuthorizeRemoteAgentRequest
    {
        public AuthorizeRemoteAgentRequest(Guid pendingRemoteAgentKey)
        {
            this.PendingRemoteAgentKey = pendingRemoteAgentKey;
        }

        [DataMember]
        public Guid PendingRemoteAgentKey { get; private set; }

        /// <summary>
        /// Unlike the key, this can be set after construction; it stays false when not set.
        /// </summary>
        [DataMember]
        public bool OverwriteExisting { get; set; }
    }
}
