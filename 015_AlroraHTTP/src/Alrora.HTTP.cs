/*
 * Self-hosts an OWIN web server that serves files and a SignalR hub, and reports hub connects and
 * disconnects to subscribers as connection-id events. The hub forwards its lifecycle calls to the
 * static provider, which raises its handlers with a null sender. SendSignalRStats pushes JSON to a
 * single client by id. Initialize must run before StopServer, which disposes the stored server
 * handle.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Hubs;
using Microsoft.AspNet.SignalR;
using Microsoft.Owin;
using Microsoft.Owin.Cors;
using Owin;
using Microsoft.Owin.Hosting;
using Microsoft.Owin.FileSystems;
using Microsoft.Owin.StaticFiles;

namespace Alrora.HTTP
{
    /// <summary>
    /// Hosts the web server and pushes HTTP statistics to connected clients
    /// </summary>
    public static class HttpStatisticsProvider
    {
        private static IDisposable httpServer;

        public static void Initialize(string address)
        {
            // With no startup type given, WebApp.Start finds the Startup class by OWIN convention.
            httpServer = WebApp.Start(address);
        }

        public static void StopServer()
        {
            // Throws NullReferenceException if Initialize never ran; the field is not cleared
            // afterwards.
            httpServer.Dispose();
        }

        /// <summary>
        /// Public delegate fields rather than events, so any caller can replace or invoke them.
        /// </summary>
        public static EventHandler<HttpClientEventArgs> OnHttpClientConnected;

        public static EventHandler<HttpClientEventArgs> OnHttpClientDisconnected;

        #region Clients

        public static void ConnectClient(HubCallerContext context)
        {
            if (OnHttpClientConnected != null)
                OnHttpClientConnected(null, new HttpClientEventArgs(context.ConnectionId));
        }

        public static void DisconnectClient(HubCallerContext context)
        {
            if (OnHttpClientDisconnected != null)
                OnHttpClientDisconnected(null, new HttpClientEventArgs(context.ConnectionId));
        }

        #endregion

        #region Others

        public static void SendSignalRStats(string clientId, string json)
        {
            // The hub context lets code outside a hub call reach clients; DataRefresh is resolved
            // dynamically by name on the client.
            var hubContext = GlobalHost.ConnectionManager.GetHubContext<httpStatsHub>();
            if (hubContext != null)
                hubContext.Clients.Client(clientId).DataRefresh(json);
        }
        #endregion
    }

    /// <summary>
    /// Event data for an HTTP client connection
    /// </summary>
    public class HttpClientEventArgs : EventArgs
    {
        string _connectionId;

        /// <summary>
        /// Creates the event data for the given connection
        /// </summary>
        public HttpClientEventArgs(string connectionId)
        {
            ConnectionId = connectionId;
        }

        /// <summary>
        /// Connection Id
        /// </summary>
        public string ConnectionId
        {
            get { return _connectionId; }
            private set { _connectionId = value; }
        }

    }

    #region SignalR Config

    /// <summary>
    /// SignalR
    /// </summary>
    public class Startup
    {
        public void Configuration(IAppBuilder app)
        {
            // CORS is registered before SignalR so its headers apply to hub requests at the
            // default /signalr path.
            app.UseCors(CorsOptions.AllowAll).MapSignalR();

            // Paths resolve against the process working directory, and the file server also serves
            // default documents.
            app.UseFileServer(new FileServerOptions
            {
                RequestPath = PathString.Empty,
                FileSystem = new PhysicalFileSystem("./web")
            });

            app.UseStaticFiles(new StaticFileOptions
            {
                RequestPath = new PathString("/js"),
                FileSystem = new PhysicalFileSystem("./web/js")
            });

            // Answers only requests that no earlier middleware handled.
            app.UseWelcomePage();

        }
    }

    public class httpStatsHub : Hub
    {
        public override Task OnConnected()
        {
            // Context supplies the connection id used in the event.
            HttpStatisticsProvider.ConnectClient(Context);
            return base.OnConnected();
        }

        public override Task OnDisconnected(bool stopCalled)
        {          
            HttpStatisticsProvider.DisconnectClient(Context);
            return base.OnDisconnected(stopCalled);
        }

    }

    #endregion
}
