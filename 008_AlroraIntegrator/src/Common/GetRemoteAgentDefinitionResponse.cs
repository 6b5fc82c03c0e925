/*
 * Data contract returning channel definitions for a remote agent; the constructor stores the given
 * list reference and sets only Channels.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Alrora.Share.Entity;

namespace Alrora.Integrator.Common
{
	[DataContract]
	public class GetRemoteAgentDefinitionResponse
	{
		private Guid _remoteAgentKey;
		/// <summary>
		/// Uses the Integrator entity Channel, not the Alrora.Share.Entity type imported above,
		/// hence the full name.
		/// </summary>
		private IList<Alrora.Integrator.Entity.Channel> _channels;

		public GetRemoteAgentDefinitionResponse(IList<Alrora.Integrator.Entity.Channel> channels)
		{
			Channels = channels;
		}

		[DataMember]
		public Guid RemoteAgentKey
		{
			get { return _remoteAgentKey; }
			private set { _remoteAgentKey = value; }
		}

		[DataMember]
		public IList<Alrora.Integrator.Entity.Channel> Channels
		{
			get { return _channels; }
			private set { _channels = value; }
		}
	}
}
