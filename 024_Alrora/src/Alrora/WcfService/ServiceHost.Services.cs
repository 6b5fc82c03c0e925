using System;
using System.ServiceModel;
using Alrora.Share;
using Alrora.Share.Interface;
using Alrora.Share.ServiceInterface;
using Alrora.Integrator;
using Alrora.Integrator.Common;
using Alrora.RemoteAgent;

namespace Alrora.WcfService
{
    public partial class ServiceHost
    {
        /// <summary>
        /// Opens the WCF endpoints of the services built in the constructor, all on this machine, and starts the
        /// routing connections and the application server loop. An endpoint that cannot open is logged by
        /// <see cref="OpenWcfService"/> and the others still open.
        /// </summary>
        private void InitializeServices()
        {
            var port = _installConfiguration.AlroraServicePrimaryPort;

            OpenWcfService("ChannelService", new Uri(string.Format("net.tcp://localhost:{0}/AlroraV14/ChannelService.svc", port)), _channelService,
                typeof(IChannelService), SecurityMode.TransportWithMessageCredential, MessageCredentialType.Windows, new WcfSecurityManager(), false);

            OpenWcfService("RoutingService", new Uri(string.Format("net.tcp://localhost:{0}/RouteThis/", port)), _routingService,
                typeof(IRoutingService), SecurityMode.Transport, MessageCredentialType.Certificate, null, false);

            OpenWcfService("ProcessManager", new Uri(NetPipeEndPointAddress), _routingService,
                typeof(IProcessManager), SecurityMode.None, MessageCredentialType.None, null, false);

            OpenWcfService("LoggerService", new Uri(ProcessLoggerNetPipeEndPointAddress), _loggerService,
                typeof(ILoggerService), SecurityMode.None, MessageCredentialType.None, null, false);

            OpenWcfService("ExternalQueueService", new Uri(string.Format("net.tcp://localhost:{0}/AlroraV14/ExternalQueueService.svc", _installConfiguration.ExternalQueueServicePort)), _externalQueueService,
                typeof(IExternalQueue), SecurityMode.None, MessageCredentialType.None, null, false);

            if (_installConfiguration.UnitTestApiEnabled)
                OpenWcfService("UnitTestApi", new Uri(string.Format("net.tcp://localhost:{0}/AlroraV14/UnitTestApi.svc", _installConfiguration.ApiServicePort)), _unitTestApi,
                    typeof(Alrora.Core.WebApi.IUnitTestApi), SecurityMode.None, MessageCredentialType.None, null, false);

            InitializeAdvancedServices();
            ConnectToMasterInstance();

            _routingServiceConnectionManager.Start();
            _appServerHost.Start();
        }

        /// <summary>
        /// The remote integrator hub, when advanced services are enabled: the integrators register on the
        /// advanced-services hub port, with the hub certificate; the management UI reaches the hub service, which
        /// hands on to the same registration, on the primary port. Both read the advanced-services database.
        /// </summary>
        private void InitializeAdvancedServices()
        {
            if (!_installConfiguration.AdvancedServicesEnabled)
                return;

            var remoteAgentRegistration = new RemoteAgentRegistration();
            remoteAgentRegistration.ServiceHost = OpenWcfService("RemoteAgentRegistrationService", new Uri(string.Format("net.tcp://localhost:{0}/AlroraV14/RemoteAgentRegistrationService.svc", _installConfiguration.AdvancedServicesHubServicePort)), remoteAgentRegistration,
                typeof(IRemoteAgentRegistration), SecurityMode.Transport, MessageCredentialType.Certificate, null, false, false, _installConfiguration.AdvancedServicesHubCertificateName);

            OpenWcfService("RemoteAgentHubService", new Uri(string.Format("net.tcp://localhost:{0}/AlroraV14/RemoteAgentHubService.svc", _installConfiguration.AlroraServicePrimaryPort)), new HubService(remoteAgentRegistration, _channelService),
                typeof(IHub), SecurityMode.TransportWithMessageCredential, MessageCredentialType.Windows, new WcfSecurityManager(), false);
        }

        /// <summary>
        /// A remote instance registers with the master's server service (the address the install stored, at the
        /// path the master's <see cref="DistributedService.Server.DistributedEldetorHost"/> opens), with the channel
        /// service as the callback and this server's key; the manager connects in the background and retries.
        /// </summary>
        private void ConnectToMasterInstance()
        {
            if (!_installConfiguration.EnableDistributedServices || !_installConfiguration.IsRemoteInstance)
                return;

            var master = _installConfiguration.ExternalAlroraUri;
            _connectionManager.EstablishConnection(new EndpointAddress(new UriBuilder("net.tcp", master.Host, master.Port, "AlroraServer/").Uri),
                _channelService, AlroraApplication.ApplicationServerKey);
        }
    }
}
