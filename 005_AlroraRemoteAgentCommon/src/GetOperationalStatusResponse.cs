/*
 * Reply that pairs a version number with the list of authorized remote agents, matching the
 * Version member of GetOperationalStatusRequest.
 */
namespace Alrora.RemoteAgent.Common
{
    using Alrora.RemoteAgent.Entity;
    using JetBrains.Annotations;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    public class GetOperationalStatusResponse
    {
        /// <summary>
        /// The agent list is stored by reference. Version and agents are set once here, and the
        /// private setters stop callers from changing them later.
        /// </summary>
        public GetOperationalStatusResponse(long version, [NotNull] IList<AuthorizedRemoteAgent> remoteAgents)
        {
            this.RemoteAgents = remoteAgents;
            this.Version = version;
        }

        [DataMember]
        [NotNull]
        public IList<AuthorizedRemoteAgent> RemoteAgents { get; private set; }

        [DataMember]
        public long Version { get; private set; }
    }
}
