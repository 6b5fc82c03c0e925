namespace Alrora.Integrator.Common
{
	/// <summary>
	/// Centralized ENUM.
	/// </summary>
	public enum ClientTypes
	{ 
		/// <summary>
		/// Explicit numeric values: renumbering changes what any stored integer means.
		/// </summary>
		ManagementUI = 0,
		HubUI = 1
	}
}
