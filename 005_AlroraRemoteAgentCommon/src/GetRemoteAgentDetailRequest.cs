/*
 * Request for the details of one remote agent, identified by its key.
 */
namespace Alrora.RemoteAgent.Common
{
    using JetBrains.Annotations;
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class GetRemoteAgentDetailRequest
    {
        public GetRemoteAgentDetailRequest(Guid remoteAgentKey)
        {
            this.RemoteAgentKey = remoteAgentKey;
        }

        /// <summary>
        /// Guid is a value type and cannot be null, so NotNull here has no effect at run time.
        /// </summary>
        [DataMember]
        [NotNull]
        public Guid RemoteAgentKey { get; private set; }
    }
}
