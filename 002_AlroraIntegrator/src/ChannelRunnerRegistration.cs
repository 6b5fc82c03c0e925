/*
 * Registers a channel runner process through a WCF duplex call, keeps its callback channel so the
 * host can reach the runner later, and relays the runner's queue, status, definition and channel
 * requests to the host's hub connection. One shared instance handles all calls, so the stored
 * callback belongs to whichever runner registered most recently.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using Alrora.Core;
using Alrora.Integrator.Common;
using Alrora.Integrator.Common.ServiceInterface;
using NLog;
using Alrora.Share.ServiceInterface;

// ReSharper disable PossiblyImpureMethodCallOnReadonlyVariable

namespace Alrora.Integrator
{
    /// <summary>
    /// A single instance serves every client and calls may run in parallel, so ChannelRunner is
    /// shared state that any later RegisterAsync or UnregisterAsync overwrites.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple,
        MaxItemsInObjectGraph = int.MaxValue, UseSynchronizationContext = false, AutomaticSessionShutdown = true)]
    public class ChannelRunnerRegistration : IChannelRunnerRegistration
    {
        private static readonly Logger Log = LogManager.GetLogger("Alrora.Integrator");

        private readonly RemoteAgentServiceHost _remoteAgentServiceHost;
        private IChannelRunner _channelRunner;

        public IChannelRunner ChannelRunner
        {
            get => _channelRunner;
            private set => _channelRunner = value;
        }

        public ChannelRunnerRegistration(RemoteAgentServiceHost remoteAgentServiceHost)
        {
            _remoteAgentServiceHost = remoteAgentServiceHost;
        }

        public Task<RegisterChannelRunnerResponse> RegisterAsync(RegisterChannelRunnerRequest request)
        {
            // The callback is taken here, on the thread of the incoming call, because
            // OperationContext.Current belongs to that call and reading it inside the Task.Run
            // delegate could find no current context.
            var callbackChannel = OperationContext.Current.GetCallbackChannel<IChannelRunner>();
            return Task.Run(() =>
            {
                Log.Debug("Registering {0}", request);
                ChannelRunner = callbackChannel;
                // The no-op is started without being awaited, so registration replies without
                // waiting for the runner to answer it.
                callbackChannel.NoOpOnRemoteAsync();
                return new RegisterChannelRunnerResponse(_remoteAgentServiceHost.Configuration.InstallationThumbprint.Value);
            });
        }

        public Task<UnregisterChannelRunnerResponse> UnregisterAsync(UnregisterChannelRunnerRequest request)
        {
            return Task.Run(() =>
            {
                // This clears the runner no matter which client asks, so ChannelRunnerProxy reads
                // null until the next registration.
                ChannelRunner = null;
                return new UnregisterChannelRunnerResponse();
            });
        }

        public async Task<QueueMessageResponse> QueueMessageAsync(ExternalMessage message)
        {
            // These forwarding methods add nothing, so the hub connection's response or exception
            // reaches the runner unchanged.
            return await _remoteAgentServiceHost.HubConnection.QueueMessageAsync(message);
        }

        public async Task<PushStatusResponse> PushStatusAsync(PushStatusRequest request)
        {
            return await _remoteAgentServiceHost.HubConnection.PushStatusAsync(request);
        }

        public async Task<GetRemoteAgentDefinitionResponse> GetRemoteAgentDefinitionAsync(GetRemoteAgentDefinitionRequest request)
        {
            return await _remoteAgentServiceHost.HubConnection.GetRemoteAgentDefinitionAsync(request);
        }

        public async Task<GetChannelFromDataCenterResponse> GetChannelFromDataCenterAsync(GetChannelFromDataCenterRequest request)
        {
            return await _remoteAgentServiceHost.HubConnection.GetChannelFromDataCenterAsync(request);
        }
    }
}
