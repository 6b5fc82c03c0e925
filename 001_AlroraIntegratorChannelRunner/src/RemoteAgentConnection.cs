/*
 * Keeps a WCF duplex named-pipe link to a local registration service and forwards four calls
 * through it, connecting only when needed. Each of the four forwarding methods first awaits
 * AutoConnect, which under syncLock rebuilds the link through GetWcfLink when there is no proxy or
 * connectionFaultedOrClosed is set. It then registers the new link. A ProtocolException from a
 * call, a failed registration, or the proxy's Faulted or Closed events set that flag, so the next
 * call reconnects. CloseConnection releases the proxy and channel factory and also runs at the
 * start of every rebuild.
 */
using Alrora.Core;
using Alrora.Integrator.Common;
using Alrora.Share;
using Alrora.Share.Logger;
using Alrora.Share.ServiceInterface;
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading.Tasks;

namespace Alrora.Integrator.ChannelRunner
{
    public class RemoteAgentConnection
    {
        #region IChannelRunner proxy implementation

        public async Task<PushStatusResponse> PushStatusAsync(PushStatusRequest request)
        {
            try
            {
                await AutoConnect();
                var response = await channelRunnerRegistrator.PushStatusAsync(request);
                logger.Trace("PushStatus succeeded");
                return response;
            }
            catch (ProtocolException)
            {
                // Only a ProtocolException marks the link for rebuilding. Any other exception
                // passes through with the flag unchanged, and both are rethrown to the caller.
                connectionFaultedOrClosed = true;
                throw;
            }
        }

        public async Task<QueueMessageResponse> QueueMessageAsync(ExternalMessage message)
        {
            try
            {
                await AutoConnect();
                return await channelRunnerRegistrator.QueueMessageAsync(message);
            }
            catch (ProtocolException)
            {
                connectionFaultedOrClosed = true;
                throw;
            }
        }

        public async Task<GetRemoteAgentDefinitionResponse> GetRemoteAgentDefinitionAsync(GetRemoteAgentDefinitionRequest request)
        {
            try
            {
                await AutoConnect();
                return await channelRunnerRegistrator.GetRemoteAgentDefinitionAsync(request);
            }
            catch (ProtocolException)
            {
                connectionFaultedOrClosed = true;
                throw;
            }
        }

        public async Task<Common.ServiceInterface.GetChannelFromDataCenterResponse> GetChannelFromDataCenterAsync(GetChannelFromDataCenterRequest request)
        {
            try
            {
                await AutoConnect();
                return await channelRunnerRegistrator.GetChannelFromDataCenterAsync(request);
            }
            catch (ProtocolException)
            {
                connectionFaultedOrClosed = true;
                throw;
            }
        }

        public void CloseConnection()
        {
            lock (syncLock)
            {
                // When the flag is already set, the proxy is neither closed nor cleared here.
                // GetWcfLink overwrites the field afterwards. Closing a healthy proxy raises its
                // Closed event, which sets the flag.
                if (channelRunnerRegistrator != null && !connectionFaultedOrClosed)
                {
                    try
                    {
                        ((ICommunicationObject)channelRunnerRegistrator).Close(TimeSpan.FromSeconds(1));
                    }
                    catch { }

                    channelRunnerRegistrator = null;
                }

                if (duplexClient != null)
                {
                    try
                    {
                        // The factory gets one second to close. A failure is only logged at debug
                        // level, and the client is dropped either way.
                        duplexClient.ChannelFactory.Close(TimeSpan.FromSeconds(1));
                    }
                    catch (Exception e)
                    {
                        logger.DebugFormat("Error closing ChannelFactory {0}", e.GetExceptionChain());
                    }
                    duplexClient = null;
                }
            }
        }

        #endregion IChannelRunner proxy implementation

        /// <summary>
        /// Called by AutoConnect while it holds syncLock. The nested CloseConnection takes the same
        /// lock again, which works because a C# lock is reentrant on the same thread.
        /// </summary>
        private void GetWcfLink()
        {
            try
            {
                CloseConnection();
                {
                    var wcfBinding = WcfHelpers.CreateNamedPipeBinding();
                    wcfBinding.CloseTimeout = TimeSpan.FromSeconds(1);

                    // The callback object receives the service's calls back over this duplex
                    // channel.
                    duplexClient = new DuplexClient(
             channelRunnerCallback, wcfBinding,
                        new EndpointAddress(channelRunnerRegistratorAddressFull));
                    // The callback (the ChannelManager) is also the error handler of the Integrator's calls back to it.
                    if (channelRunnerCallback is IEndpointBehavior callbackBehavior)
                        duplexClient.Endpoint.Behaviors.Add(callbackBehavior);

                    // opening explicitly gives more details about errors when fails
                    duplexClient.Open();
                    // get the proxy for the service interface
                    channelRunnerRegistrator = duplexClient.ChannelFactory.CreateChannel();

                    // make this proxy accessible to the rest of the application
                    Initializer.RegisterSingle(channelRunnerRegistrator);

                    logger.DebugFormat("Established connection to '{0}'", channelRunnerRegistratorAddressFull);
                    // The flag is cleared only once the proxy exists and has been registered. The
                    // handlers below set it again if the channel later faults or closes, including
                    // when CloseConnection closes it.
                    connectionFaultedOrClosed = false;

                    var communicationObject = (ICommunicationObject)channelRunnerRegistrator;
                    communicationObject.Faulted += (wcfObject, eventArgs) => connectionFaultedOrClosed = true;
                    communicationObject.Closed += (wcfObject, eventArgs) => connectionFaultedOrClosed = true;
                }
            }
            catch (Exception e)
            {
                logger.WarnFormat(5681, "Failed to establish connection to primary WCF host: {0}", e.GetExceptionChain());
                // Rethrown so that AutoConnect, and the forwarding method that called it, fail
                // instead of using a broken link.
                throw;
            }
        }

        private async Task AutoConnect()
        {
            // The lock covers only the check and the rebuild, because C# does not allow await
            // inside a lock statement. Registration therefore runs after the lock is released.
            lock (syncLock) // if more than one call could get here, don't allow them all.
            {
                // A live proxy returns early, so registration is sent only once for each newly
                // built link.
                if (channelRunnerRegistrator != null && !connectionFaultedOrClosed)
                    return;
                GetWcfLink();
            }
            try
            {
                await channelRunnerRegistrator.RegisterAsync(new RegisterChannelRunnerRequest());
            }
            catch
            {
                // A failed registration marks the link broken so the next call reconnects and
                // registers again.
                connectionFaultedOrClosed = true;
                throw;
            }
        }

        /// <summary>
        /// No connection is opened here. The first forwarding call builds it, and the stored
        /// callback is handed to every DuplexClient created later.
        /// </summary>
        public RemoteAgentConnection(IChannelRunner channelRunnerCallback)
        {
            this.channelRunnerCallback = channelRunnerCallback;
            Initializer.RegisterSingle(this);
        }

        /// <summary>
        /// Fixed local named-pipe endpoint, so the service must run on the same machine.
        /// </summary>
        private const string channelRunnerRegistratorAddressFull = "net.pipe://localhost/AlroraV14/ChannelRunnerRegistrationService.svc";
        private readonly IChannelRunner channelRunnerCallback;
        private IChannelRunnerRegistration channelRunnerRegistrator;
        private DuplexClient duplexClient;
        private bool connectionFaultedOrClosed = false;
        /// <summary>
        /// Thin subclass that only exposes the DuplexClientBase constructor taking a callback
        /// instance, binding and address.
        /// </summary>
        private class DuplexClient : DuplexClientBase<IChannelRunnerRegistration>
        {
            public DuplexClient(object callbackInstance, System.ServiceModel.Channels.Binding binding,
                EndpointAddress remoteAddress)
                : base(callbackInstance, binding, remoteAddress)
            { }
        }
        private readonly object syncLock = new object(); // when connecting an reconnecting lock so that only one reconnect happens
        private static readonly ILogger logger = LogManager.GetLogger("RemoteAgentConnection");
    }
}
