namespace Alrora.Integrator.ManagementUi
{
	/// <summary>
	/// The state of this console's connection to the hub.
	/// </summary>
	public enum ClientConnectionState
	{
		Disconnected,
		Initializing,
		Connected,
		Reconnecting
	}

	/// <summary>
	/// The connection state of a remote agent as the filter of the agents tab shows it.
	/// </summary>
	public enum RemoteConnectionState
	{
		All,
		Connected,
		Disconnected
	}
}
