/*
 * Caches routes per source channel key in two independent maps, one for each direction, filling a
 * miss by awaiting the supplied provider and storing any non-null result. FlushRoute removes a key
 * from both maps, so the next lookup in either direction asks the provider again.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Alrora.RemoteAgent.Entity;
using Route = Alrora.RemoteAgent.Entity.Route;

namespace Alrora.RemoteAgent
{
    public class RouteCache {
        private readonly Func<Guid, Task<Route>> m_FuncRouteProvider;
        private readonly ConcurrentDictionary<Guid, Route> m_RemoteAgentToDataCenterRoutes
            = new ConcurrentDictionary<Guid, Route>();
        private readonly ConcurrentDictionary<Guid, Route> m_DataCenterToRemoteAgentRoutes
            = new ConcurrentDictionary<Guid, Route>();

        public RouteCache(Func<Guid, Task<Route>> routeProvider) {
            m_FuncRouteProvider = routeProvider;
        }

        public void FlushRoute(Guid sourceChannelKey) {
            Route routeHolder;
            m_RemoteAgentToDataCenterRoutes.TryRemove(sourceChannelKey,out routeHolder);
            m_DataCenterToRemoteAgentRoutes.TryRemove(sourceChannelKey,out routeHolder);
        }

        public async Task<Route> FindRemoteAgentToDataCenterRouteAsync(Guid sourceChannelKey)
        {
            return await FindRoutesAsync(m_RemoteAgentToDataCenterRoutes, sourceChannelKey);
        }

        public async Task<Route> FindDataCenterToRemoteAgentRouteAsync(Guid sourceChannelKey)
        {
            return await FindRoutesAsync(m_DataCenterToRemoteAgentRoutes, sourceChannelKey);
        }

        private async Task<Route> FindRoutesAsync(ConcurrentDictionary<Guid, Route> dictionary, Guid sourceChannelKey) {
            Route route;
            if (!dictionary.TryGetValue(sourceChannelKey, out route)) {
                // Without a provider, route keeps the default null that TryGetValue left, so a
                // miss returns null.
                if (m_FuncRouteProvider != null) {
                    route = await m_FuncRouteProvider(sourceChannelKey);
                }

                // Null results are not cached, so a later lookup for the same key calls the
                // provider again.
                if (route == null) { 
                    return null;
                }

                // If a concurrent lookup stored this key first, TryAdd keeps that entry, but this
                // call still returns the route it fetched itself.
                dictionary.TryAdd(sourceChannelKey, route);
            }

            return route; 
        }
    }
}
