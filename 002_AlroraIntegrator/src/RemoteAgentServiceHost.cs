/*
 * Runs the integrator's local side. It builds the channel runner registration service, the
 * integrator and the hub connection, and wires them to each other. Start opens a named-pipe
 * listener for runner registration and then verifies the hub connection. Stop closes the hub
 * connection and aborts every listener that was opened. The registration service reads this host's
 * Configuration and HubConnection, and ChannelRunnerProxy exposes the last registered runner. The
 * _isStopping flag, set by Start and Stop, decides whether a listener closing or faulting is
 * logged as a warning or as an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Alrora.Integrator.Common;
using Alrora.Integrator.Configuration;
using NLog;
using Alrora.Core;
using Alrora.Share.ServiceInterface;

namespace Alrora.Integrator
{
    public class RemoteAgentServiceHost
    {
        private static readonly Logger Log = LogManager.GetLogger("RemoteAgentServiceHost");

        private readonly HubConnection _hubConnection;
        private readonly Integrator _integrator;
        private readonly ChannelRunnerRegistration _channelRunnerRegistration;

        private readonly List<ServiceHost> _serviceHosts = new List<ServiceHost>();

        private bool _isStopping = false;
        private RemoteAgentConfiguration _remoteAgentConfiguration;

        public RemoteAgentServiceHost(RemoteAgentConfiguration configuration)
        {
            // Configuration is assigned first because HubConnection receives the same
            // configuration, and the registration service reads it through this host when it
            // answers.
            Configuration = configuration;

            _channelRunnerRegistration = new ChannelRunnerRegistration(this);

            _integrator = new Integrator(this);

            _hubConnection = new HubConnection(_integrator, configuration);
        }

        public IChannelRunner ChannelRunnerProxy => _channelRunnerRegistration.ChannelRunner;

        public RemoteAgentConfiguration Configuration
        {
            get => _remoteAgentConfiguration;
            private set => _remoteAgentConfiguration = value;
        }

        public HubConnection HubConnection => _hubConnection;

        public IRemoteAgent Integrator => _integrator;

        public void Start()
        {
            _isStopping = false;
            StartControlListener();

            if (Configuration.HubSecurityType == HubSecurityType.UnTrusted)
            {
                Log.Warn("Untrusted certificates are enabled.");
            }

            _hubConnection.VerifyConnection();
        }

        public void Stop()
        {
            // The flag is raised before anything closes, so Closing events caused by the aborts
            // below are logged as warnings instead of errors.
            _isStopping = true;
            _hubConnection.CloseConnection();

            foreach (var serviceHost in _serviceHosts)
            {
                try
                {
                    // Each abort has its own catch so that one failing host cannot keep the rest
                    // open. The list is cleared afterwards so that a later Start begins empty.
                    serviceHost.Abort();
                }
                catch (Exception ex)
                {
                    Log.Warn("Error closing service host. Exception {0}", ex);
                }
            }

            _serviceHosts.Clear();
        }

        private void StartControlListener()
        {
            try
            {
                // Clearing first makes the count check below reflect this call only.
                _serviceHosts.Clear();

                var controlUri = new UriBuilder("net.pipe://localhost/AlroraV14/ChannelRunnerRegistrationService.svc").Uri;
                // This is a local named pipe with no security mode, no message credentials and no
                // compression.
                StartControlListener("ChannelRunnerRegistrationService", controlUri, _channelRunnerRegistration, typeof(IChannelRunnerRegistration), SecurityMode.None, MessageCredentialType.None, false);

                // An empty list means both attempts in the overload failed.
                if (_serviceHosts.Count == 0)
                    Log.Error("Critical Error - Channel Host Service failed to start properly.");
            }
            catch (Exception ex)
            {
                Log.Error("Critical Error - Channel Host Service failed to start properly: {0}", ex.GetExceptionChain(false));
            }
        }

        private void StartControlListener(String name, Uri controlUri, object instance, Type serviceType, SecurityMode securityMode, MessageCredentialType messageCredentialType, bool useCompression)
        {
            // There are at most two attempts, and success breaks out of the loop. Each failure
            // logs and waits one second, even after the second attempt, when nothing is added and
            // the loop simply ends.
            for (int i = 0; i < 2; i++)
            {
                try
                {
                    ServiceHost serviceHost = WcfHelpers.InitializeWcfService(
                        name,
                        controlUri,
                        instance,
                        serviceType,
                        securityMode,
                        messageCredentialType,
                        null,
                        useCompression,
                        false,
                        null);

                    Log.Debug("'{0}' Started on '{1}'", name, serviceHost.BaseAddresses.FirstOrDefault());

                    // Each handler captures name so that its log line identifies the service, and
                    // NotifyIndividualServerStatus chooses the level.
                    serviceHost.Closing += (sender, eventArgs) => { NotifyIndividualServerStatus(string.Format("'{0}' Closing", name)); };
                    serviceHost.Faulted += (sender, eventArgs) => { NotifyIndividualServerStatus(string.Format("'{0}' Faulted", name)); };
                    serviceHost.UnknownMessageReceived += (sender, eventArgs) => { Log.Warn("Unknown Message Received by '{0}': {1}", name, eventArgs.Message); };

                    _serviceHosts.Add(serviceHost);
                }
                catch (Exception ex)
                {
                    Log.Error("Could not initialize WCF service at '{0}'. {1}", controlUri, ex.GetExceptionChain(false));
                    Thread.Sleep(1000);
                    continue;
                }

                break;
            }
        }

        private void NotifyIndividualServerStatus(string status)
        {
            // During Stop a close is expected, so it is only a warning. At any other time a close
            // or fault means the listener went away while running, so it is logged as an error.
            if (_isStopping)
            {
                Log.Warn(status);
                return;
            }

            Log.Error(status);
        }
    }
}
