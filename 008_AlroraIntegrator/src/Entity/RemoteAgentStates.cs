namespace Alrora.Integrator.Entity
{
	/// <summary>
	/// states in which a RemoteAgent can be
	/// </summary>
	public enum RemoteAgentStates
	{
		/// <summary>
		/// Values are implicit and run 0 to 3, so inserting a member renumbers every later state.
		/// </summary>
		Awaiting_Connection,
		Awaiting_Authorization,
		Authorized,
		Token_Changed
	}
}
