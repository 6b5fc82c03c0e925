using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Alrora.Integrator.Entity;

namespace Alrora.Integrator
{
    /// <summary>
    /// Caches the route of each source channel, one table per direction; the provider is asked
    /// for a route the cache does not hold, and a missing route is not cached.
    /// </summary>
    public class RouteCache
    {
        private readonly Func<Guid, RouteDirection, Task<Route>> m_FuncRouteProvider;
        private readonly ConcurrentDictionary<Guid, Route> m_RemoteAgentToDataCenterRoutes = new ConcurrentDictionary<Guid, Route>();
        private readonly ConcurrentDictionary<Guid, Route> m_DataCenterToRemoteAgentRoutes = new ConcurrentDictionary<Guid, Route>();

        public RouteCache(Func<Guid, RouteDirection, Task<Route>> routeProvider)
        {
            m_FuncRouteProvider = routeProvider;
        }

        public void FlushRoute(Guid sourceChannelKey)
        {
            Route routeHolder;
            m_RemoteAgentToDataCenterRoutes.TryRemove(sourceChannelKey, out routeHolder);
            m_DataCenterToRemoteAgentRoutes.TryRemove(sourceChannelKey, out routeHolder);
        }

        public Task<Route> FindRemoteAgentToDataCenterRouteAsync(Guid sourceChannelKey)
        {
            return FindRouteAsync(m_RemoteAgentToDataCenterRoutes, sourceChannelKey, RouteDirection.RemoteAgentToDataCenter);
        }

        public Task<Route> FindDataCenterToRemoteAgentRouteAsync(Guid sourceChannelKey)
        {
            return FindRouteAsync(m_DataCenterToRemoteAgentRoutes, sourceChannelKey, RouteDirection.DataCenterToRemoteAgent);
        }

        private async Task<Route> FindRouteAsync(ConcurrentDictionary<Guid, Route> dictionary, Guid sourceChannelKey, RouteDirection routeDirection)
        {
            Route route;
            if (!dictionary.TryGetValue(sourceChannelKey, out route))
            {
                route = await m_FuncRouteProvider(sourceChannelKey, routeDirection);
                if (route == null)
                    return null;

                dictionary.TryAdd(sourceChannelKey, route);
            }

            return route;
        }
    }
}
