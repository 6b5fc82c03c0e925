namespace Alrora.Integrator.ManagementUi
{
	/// <summary>
	/// The tabs of the main window.
	/// </summary>
	public enum TabTypes
	{
		RemoteAgents,
		PendingRemoteAgents
	}
}
