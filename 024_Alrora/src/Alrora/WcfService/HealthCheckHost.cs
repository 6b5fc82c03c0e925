/*
 * Hosts the HealthCheck service over plain HTTP as a startable component. Start builds a binding
 * with no security and five-second open and close timeouts, binds the endpoint to the installed
 * health check port, and opens the host. Stop aborts the host kept in the field, and it does
 * nothing if Start never ran.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Web;
using Alrora.Share;
using Alrora.Share.Logger;
using Alrora.Core;

namespace Alrora.WcfService
{
    public class HealthCheckHost : IStartable
    {
        private static readonly ILogger _log = LogManager.GetLogger("HealthCheckHost");

        private System.ServiceModel.ServiceHost _serviceHost;
        public void Start()
        {
            InternalStart();
        }

        private void InternalStart()
        {
            // A web probe: IHealthCheck answers a plain HTTP GET with a status code, on the health
            // check port the installer reserves for http://+:<port>/AlroraV14.
            WebHttpBinding healthCheckBinding = new WebHttpBinding();
            healthCheckBinding.Security.Mode = WebHttpSecurityMode.None;
            healthCheckBinding.OpenTimeout = TimeSpan.FromSeconds(5);
            healthCheckBinding.CloseTimeout = TimeSpan.FromSeconds(5);
            healthCheckBinding.SendTimeout = TimeSpan.FromSeconds(Constant.SERVICE_IO_TIMEOUT_RECEIVE_SEND);
            healthCheckBinding.ReceiveTimeout = TimeSpan.FromSeconds(Constant.SERVICE_IO_TIMEOUT_RECEIVE_SEND);
            healthCheckBinding.MaxReceivedMessageSize = Constant.SERVICE_IO_MAX_MESSAGE_SIZE;

            _serviceHost = new System.ServiceModel.ServiceHost(typeof(HealthCheck));
            // The URI keeps the path of HEALTH_CHECK_END_POINT but forces the http scheme and the
            // configured port, and WebHttpBehavior maps plain HTTP requests onto the contract's
            // operations.
            _serviceHost.AddServiceEndpoint(typeof(IHealthCheck), healthCheckBinding, new UriBuilder(Constant.HEALTH_CHECK_END_POINT) { Scheme = Uri.UriSchemeHttp, Port = Initializer.GetInstance<InstallConfiguration>().AlroraHealthCheckPort }.Uri).Behaviors.Add(new WebHttpBehavior());
            _serviceHost.UnknownMessageReceived += (sender, args) =>
            {
                _log.WarnFormat("Unknown message received for health check service from {0}", args.Message);
            };
            _serviceHost.Open();
        }

        public void Stop()
        {
            try
            {
                // Abort is used rather than a graceful close, and any error is swallowed, so
                // shutdown neither waits on nor fails because of this host.
                if (_serviceHost != null)
                    _serviceHost.Abort();
            }
            catch { }
        }
    }
}
