/*
 * ManagementUI is 0, the value uninitialized fields take.
 */
namespace Alrora.Share
{
	public enum ClientTypes
	{
		ManagementUI,
		WpfDashboard
	}
}
