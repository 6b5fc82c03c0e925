/*
 * Operational status reply that pairs a version number with a list of remote agents.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using Alrora.Integrator.Entity;

namespace Alrora.Integrator.Common
{
	[DataContract]
	public class GetOperationalStatusResponse
	{
        /// <summary>
        /// The remoteAgentInstallations argument becomes RemoteAgents; both values are stored as
        /// given.
        /// </summary>
        public GetOperationalStatusResponse(long version, IList<RemoteAgent> remoteAgentInstallations)
		{
            RemoteAgents  = remoteAgentInstallations;
            Version = version;
		}

		[DataMember]
        public IList<RemoteAgent> RemoteAgents { get; private set; }

        [DataMember]
        public long Version { get; private set; }
	}
}
