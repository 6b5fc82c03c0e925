/*
 * Remote agent detail reply carrying the RemoteAgent entity and a ServerDateTime value. The
 * constructor's caller supplies both, and they are read-only afterwards.
 */
using System;
using System.Runtime.Serialization;
using Alrora.Integrator.Entity;

namespace Alrora.Integrator.Common
{
    [DataContract]
    public class GetRemoteAgentDetailResponse
    {
        public GetRemoteAgentDetailResponse(RemoteAgent remoteAgent, DateTime serverDateTime)
        {
            RemoteAgent = remoteAgent;
            ServerDateTime = serverDateTime;
        }

        [DataMember]
        public RemoteAgent RemoteAgent { get; private set; }

        [DataMember]
        public DateTime ServerDateTime { get; private set; }

    }
}
