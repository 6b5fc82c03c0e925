using System;
using System.ServiceModel;
using System.ServiceModel.Web;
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
            NetTcpBinding healthCheckBinding = new NetTcpBinding();
            healthCheckBinding.Security.Mode = SecurityMode.None;
            healthCheckBinding.OpenTimeout = TimeSpan.FromSeconds(5);
            healthCheckBinding.CloseTimeout = TimeSpan.FromSeconds(5);
            // Lets this endpoint share its TCP port with other net.tcp services through the port
            // sharing service.
            healthCheckBinding.PortSharingEnabled = true;
            healthCheckBinding.SendTimeout = TimeSpan.FromSeconds(Constant.SERVICE_IO_TIMEOUT_RECEIVE_SEND);
            healthCheckBinding.ReceiveTimeout = TimeSpan.FromSeconds(Constant.SERVICE_IO_TIMEOUT_RECEIVE_SEND);
            healthCheckBinding.MaxReceivedMessageSize = Constant.SERVICE_IO_MAX_MESSAGE_SIZE;

            _serviceHost = new System.ServiceModel.ServiceHost(typeof(HealthCheck));
            _serviceHost.AddServiceEndpoint(typeof(IHealthCheck), healthCheckBinding, Constant.HEALTH_CHECK_END_POINT);
            _serviceHost.UnknownMessageReceived += (sender, args) =>
            {
                _log.WarnFormat("Unknown message received for health check service from {0}", args.Message);
            };
            // Open is not caught here, so a failure to open propagates out of Start.
            _serviceHost.Open();
        }

        public void Stop()
        {
            try
            {
                // Abort drops in-flight calls without waiting, and any exception is swallowed so
                // Stop never throws.
                if (_serviceHost != null)
                    _serviceHost.Abort();
            }
            catch { }
        }
    }
}
