/*
 * Route flow; RemoteAgentToDataCenter is 0, the default value.
 */
namespace Alrora.Integrator.Entity
{
	public enum RouteDirection
	{
		RemoteAgentToDataCenter,
		DataCenterToRemoteAgent
	}
}
