/*
 * Hands out IRoutingService proxies, one cached per application server key. GetProxy resolves the
 * target server from the request's channel group, execution group or application server key, in
 * that order, and writes the server's machine name, port and key back into the request. The server
 * matching the host's configured key gets the host's in-process handle. Any other server gets a
 * net.tcp channel factory whose Closing or Faulted events drop its cache entry. Start arms a
 * one-shot timer that pings every cached proxy and evicts those that fail, then re-arms itself;
 * Stop disarms it, closes all channels and empties the cache.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Alrora.Core;
using Alrora.DataLayer;
using Alrora.Share;
using Alrora.Share.Entity;
using Alrora.Share.ServiceInterface;
using Alrora.Share.ServiceInterfaces.DTO;

namespace Alrora.WcfService
{

    public class RoutingServiceConnectionManager : IStartable
    {
        /// <summary>
        /// Entries leave through PurgeProxyFromCache, a failed ping, factory Closing or Faulted
        /// events, or Stop.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, ProxyWrapper> m_ProxyCache = new ConcurrentDictionary<Guid, ProxyWrapper>();

        // Interval between liveness checks of the cached proxies.
        const int LIFESPAN_MS = 60000;

        // The host in which this manager is running.
        readonly ServiceHost m_Host;

        // Used to periodically check the cached proxies.

        readonly Timer m_LivelinessKeeper;

        public RoutingServiceConnectionManager(ServiceHost serviceHost)
        {
            m_Host = serviceHost;
            // The callback-only constructor leaves the timer disabled until Start sets a due time.
            m_LivelinessKeeper = new Timer(OnTimerElapsed);
        }

        /// <summary>
        /// Read by the timer callback on a pool thread to decide whether to re-arm.
        /// </summary>
        private bool m_IsStopping;

        public void Start()
        {
            m_IsStopping = false;
            // Period is Infinite, so each run fires once and the callback re-arms it, which keeps
            // passes from overlapping.
            m_LivelinessKeeper.Change(LIFESPAN_MS, Timeout.Infinite);
        }

        public void Stop()
        {
            // Set before disarming, so a callback that reaches its final check after this point
            // does not re-arm the timer.
            m_IsStopping = true;
            m_LivelinessKeeper.Change(Timeout.Infinite, Timeout.Infinite);

            // Closing a remote factory raises Closing, which also removes its entry; local
            // wrappers have no factory and stay until the Clear below.
            m_ProxyCache.Values.ForEach(
                w =>
                {
                    w.CloseChannel();
                });

            m_ProxyCache.Clear();
        }

        /// <summary>
        /// If all three keys are empty, nothing is resolved and the null check below throws.
        /// </summary>
        public IRoutingService GetProxy(IRoutableRequest request)
        {
            ApplicationServer applicationServer = null;

            if (request.ChannelGroupKey != Guid.Empty)
            {
                ChannelGroup channelGroup = ChannelMethods.Instance.GetChannelGroupByChannelGroupKey(request.ChannelGroupKey);
                if (channelGroup == null) { throw new Exception(String.Format("No configuration data for ChannelGroupKey: {0}.", request.ChannelGroupKey)); }

                // A caller-supplied execution group wins; the channel group's key only fills an
                // empty one.
                if (request.ExecutionGroupKey == Guid.Empty)
                    request.ExecutionGroupKey = channelGroup.ExecutionGroupKey;

                // The channel group's server key always overrides whatever the request carried.
                request.ApplicationServerKey = channelGroup.ApplicationServerKey;
                applicationServer = GetAppServerEntity(request.ApplicationServerKey);
            }
            else if (request.ExecutionGroupKey != Guid.Empty)
            {
                if (request.ApplicationServerKey == Guid.Empty)
                    applicationServer = ChannelMethods.Instance.GetAppServerByExecutionGroupKey(request.ExecutionGroupKey);
                else
                    applicationServer = GetAppServerEntity(request.ApplicationServerKey);
            }
            else if (request.ApplicationServerKey != Guid.Empty)
            {
                applicationServer = GetAppServerEntity(request.ApplicationServerKey);
            }

            // GetAppServerEntity throws on its own, so a null here comes from the execution-group
            // lookup or from no key being set.
            if (applicationServer == null)
                throw new Exception(String.Format("No ApplicationServer for request: {0}.",
                                                    Serialization.Serialize(request, false)));

            // Update this for any callees so that they can know what app server I'm talking to.
            request.MachineName = applicationServer.MachineName;
            request.Port = applicationServer.ServicePort;
            request.ApplicationServerKey = applicationServer.ApplicationServerKey;

            ProxyWrapper proxyWrapper;
            if (!m_ProxyCache.TryGetValue(applicationServer.ApplicationServerKey, out proxyWrapper))
            {
                // Matching the host's own configured key marks the server as the one this process
                // hosts.
                if (applicationServer.ApplicationServerKey == m_Host.Configuration.ApplicationServerKey)
                {
                    // This is a local channel so it can use intra-process communication.
                    proxyWrapper = new ProxyWrapper(applicationServer, m_Host.RoutingServiceHandle);
                }
                else
                {
                    // Its remote so create new channel from a channel factory and cache it
                    proxyWrapper = new ProxyWrapper(applicationServer);
                    // Dropping the entry on close or fault makes the next GetProxy for this server
                    // build a fresh factory.
                    proxyWrapper.ChannelFactory.Closing += (sender, e) =>
                    {
                        ProxyWrapper removed;
                        m_ProxyCache.TryRemove(applicationServer.ApplicationServerKey, out removed);
                    };
                    proxyWrapper.ChannelFactory.Faulted += (sender, e) =>
                    {
                        ProxyWrapper removed;
                        m_ProxyCache.TryRemove(applicationServer.ApplicationServerKey, out removed);
                    };
                }
                m_ProxyCache.TryAdd(applicationServer.ApplicationServerKey, proxyWrapper);
            }

            return proxyWrapper.Proxy;
        }

        /// <summary>
        /// An unknown key does nothing; a found entry is removed first, then its channel is closed.
        /// </summary>
        public void PurgeProxyFromCache(Guid applicationServerKey)
        {
            ProxyWrapper proxyWrapper;
            if (m_ProxyCache.TryRemove(applicationServerKey, out proxyWrapper))
            {
                proxyWrapper.CloseChannel();
            }
        }

        /// <summary>
        /// A cached wrapper's entity is returned without a lookup, so stored changes to that server
        /// are not seen until its entry is evicted.
        /// </summary>
        private ApplicationServer GetAppServerEntity(Guid applicationServerKey)
        {
            ProxyWrapper proxyWrapper;

            if (m_ProxyCache.TryGetValue(applicationServerKey, out proxyWrapper))
            {
                return proxyWrapper.ApplicationServer;
            }

            ApplicationServer appServer = ChannelMethods.Instance.GetApplicationServer(applicationServerKey);
            if (appServer == null)
                throw new Exception(String.Format("Error retrieving AppServer {0} for GetProxy", applicationServerKey));

            return appServer;
        }

        void OnTimerElapsed(object state)
        {
            // Keys are copied first because pings and evictions change the cache during the loop.
            var keys = m_ProxyCache.Keys.ToList();

            foreach (var key in keys)
            {
                try
                {
                    ProxyWrapper proxyWrapper;
                    if (m_ProxyCache.TryGetValue(key, out proxyWrapper))
                    {
                        ((IChannelManager)proxyWrapper.Proxy).NoOp();
                    }
                }
                catch (Exception)
                {
                    ProxyWrapper proxyWrapper;
                    if (m_ProxyCache.TryRemove(key, out proxyWrapper))
                    {
                        proxyWrapper.CloseChannel();
                    }
                }
            }

            if (!m_IsStopping)
            {
                // Re-arming after the full pass makes the 60000 ms gap run from the end of one
                // pass to the start of the next.
                m_LivelinessKeeper.Change(LIFESPAN_MS, Timeout.Infinite);
            }
        }


        /// <summary>
        /// Holds the server entity plus either a supplied proxy, for the local server, or a channel
        /// built from its own factory; ChannelFactory is null in the local case.
        /// </summary>
        class ProxyWrapper
        {
            private readonly ChannelFactory<IRoutingService> m_ChannelFactory;
            private readonly IRoutingService m_Proxy;
            private readonly ApplicationServer m_ApplicationServer;

            public ProxyWrapper(ApplicationServer applicationServer, IRoutingService proxy = null)
            {
                m_ApplicationServer = applicationServer;
                m_Proxy = proxy;

                if (proxy == null)
                {
                    EndpointAddress address = new EndpointAddress(string.Format("net.tcp://{0}:{1}/RouteThis/", ApplicationServer.MachineName,
                                                                                                               ApplicationServer.ServicePort));
                    EndpointIdentity identity = EndpointIdentity.CreateDnsIdentity("RoutingServiceCertName");
                    // Same URI, now carrying the DNS identity the service certificate must match.
                    EndpointAddress endpointAddress = new EndpointAddress(address    .Uri, identity);
                    var binding = WcfHelpers.CreateNetTcpBinding(SecurityMode.Transport, MessageCredentialType.Certificate);

                    m_ChannelFactory = new ChannelFactory<IRoutingService>(binding, endpointAddress);
                    // A service certificate passes if it is in the trusted people store or chains
                    // to a trusted root.
                    m_ChannelFactory.Credentials.ServiceCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.PeerOrChainTrust;
                    // Opening here means a connection failure throws out of GetProxy before
                    // anything is cached.
                    m_ChannelFactory.Open();

                    m_Proxy = m_ChannelFactory.CreateChannel();
                }
            }

            public ApplicationServer ApplicationServer
            {
                get { return m_ApplicationServer; }
            }

            public ChannelFactory<IRoutingService> ChannelFactory
            {
                get { return m_ChannelFactory; }
            }

            public IRoutingService Proxy
            {
                get { return m_Proxy; }
            }

            /// <summary>
            /// Tries a graceful Close, falls back to Abort, and swallows errors so Stop, purges and
            /// the timer loop keep going; does nothing for local wrappers.
            /// </summary>
            public void CloseChannel()
            {
                try
                {
                    if (m_ChannelFactory != null)
                    {
                        m_ChannelFactory.Close();
                    }
                }
                catch
                {
                    try
                    {
                        m_ChannelFactory.Abort();
                    }
                    catch { }
                }
            }
        }

    }

}
