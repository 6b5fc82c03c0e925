namespace Alrora.RemoteAgent.Common
{
    using JetBrains.Annotations;
    using System.Runtime.Serialization;

    [DataContract]
    public class GetRemoteAgentDetailResponse
    {
        /// <summary>
        /// The type is written in full because RemoteAgent alone resolves to the enclosing
        /// Alrora.RemoteAgent namespace.
        /// </summary>
        public GetRemoteAgentDetailResponse([NotNull] Alrora.RemoteAgent.Entity.RemoteAgent remoteAgent)
        {
            this.RemoteAgent = remoteAgent;
        }

        [DataMember]
        [NotNull]
        public Alrora.RemoteAgent.Entity.RemoteAgent RemoteAgent { get; private set; }
    }
}
