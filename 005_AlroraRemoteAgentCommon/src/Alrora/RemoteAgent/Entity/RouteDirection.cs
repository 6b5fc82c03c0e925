/*
 * Tells which way a route runs; RemoteAgentToDataCenter is the default value.
 */
namespace Alrora.RemoteAgent.Entity
{
    public enum RouteDirection
    {
        RemoteAgentToDataCenter,
        DataCenterToRemoteAgent
    }
}
