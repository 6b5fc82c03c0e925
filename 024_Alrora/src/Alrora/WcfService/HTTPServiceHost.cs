/*
 * Exposes service statistics over HTTP. Start fetches the install configuration from the service
 * provider and then starts the listener. Each client that connects gets a dashboard callback
 * registered under its connection id, which is removed again when it disconnects.
 */
using Alrora.Core;
using Alrora.HTTP;
using Alrora.Provisioning;
using Alrora.Share;
using System.Collections.Concurrent;

namespace Alrora.WcfService
{
    public partial class HTTPServiceHost : IStartable
    {
        private static readonly ILogger logger = Alrora.Share.Logger.LogManager.GetLogger("HTTPServiceHost");
        private InstallConfiguration configuration;

        public void Start()
        {
            // Fetched before the listener starts because initHttpListener reads the port from it.
            configuration = ServiceProvider.GetInstance<InstallConfiguration>();

            startHttpListener();
        }

        public void Stop()
        {
            // Any exception from stopping the server is discarded, so Stop never throws.
            try
            {
                HttpStatisticsProvider.StopServer();
            }
            catch
            {
            }
        }

        private void initHttpListener()
        {
            int port = configuration.HttpPort == 0 ? 8083 : configuration.HttpPort;
            HttpStatisticsProvider.Initialize(string.Format("http://+:{0}/service/stats/", port));
            logger.InfoFormat("Alrora.WcfService.InitHttpListener - HTTP Listener started {0}", port);

            HttpStatisticsProvider.OnHttpClientConnected = HttpOnEldetorAdded;
            HttpStatisticsProvider.OnHttpClientDisconnected = HttpOnEldetorRemoved;
        }

        void HttpOnEldetorAdded(object sender, HttpClientEventArgs e)
        {
            // The connection id is also the key that HttpOnEldetorRemoved uses to unregister this
            // callback.
            var cb = new HttpDashboard(e.ConnectionId, RemoteEldetorManager.RemoteCxns, HttpStatisticsProvider.SendSignalRStats);
            ClientCallbackManager.RegisterClient(cb);
        }

        void HttpOnEldetorRemoved(object sender, HttpClientEventArgs e)
        {
            ClientCallbackManager.UnregisterClient(e.ConnectionId);
        }
    }
}
