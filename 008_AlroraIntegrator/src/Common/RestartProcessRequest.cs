/*
 * Data contract asking the remote agent instance with the given Guid key to restart in the way
 * given by a RestartProcessType.
 */
using System;
using System.Runtime.Serialization;


namespace Alrora.Integrator.Common
{
	[DataContract]
	public class RestartProcessRequest
	{
		private Guid _remoteAgentInstanceKey;
		private RestartProcessType _restartProcessType;

		/// <summary>
		/// Explicit constructor.
		/// </summary>
		public RestartProcessRequest(Guid remoteAgentInstanceKey, RestartProcessType restartProcessType)
		{
			RemoteAgentInstanceKey = remoteAgentInstanceKey;
			RestartProcessType = restartProcessType;
		}

		[DataMember]
		public Guid RemoteAgentInstanceKey
		{
			get { return _remoteAgentInstanceKey; }

			private set
			{
				_remoteAgentInstanceKey = value;
			}
		}

		[DataMember]
		public RestartProcessType RestartProcessType
		{
			get { return _restartProcessType; }
			// Unlike the key, the restart type has a public setter, so callers can change it after
			// construction.
			set { _restartProcessType = value; }
		}
	}
}
