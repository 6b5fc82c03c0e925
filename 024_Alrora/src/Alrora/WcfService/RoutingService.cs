/*
 * A single shared WCF service instance takes concurrent calls and routes device and
 * execution-group requests to processes that registered through a duplex callback channel.
 * RegisterProcess stores the caller's callback channel under the request's execution group key.
 * Later forwarded requests look up that key and call the same operation on the stored channel.
 * Restart and reconfigure requests go to the host's process manager instead. The class also
 * installs itself as the error handler on the channel dispatchers, so exceptions become faults
 * that carry the exception chain. A group must be registered before any forwarded call for it, or
 * the lookup throws.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading.Tasks;
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Logger;
using Alrora.Share.ServiceInterfaces.DTO;
using Alrora.Share.ServiceInterfaces.RoutingService.DTO;

namespace Alrora.WcfService
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single,
        ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class RoutingService : IRoutingService, IChannelManager, IProcessManager, IServiceBehavior, IErrorHandler
    {
        /// <summary>
        /// Shared by all concurrent calls and keyed by execution group key. Registering the same
        /// key again replaces the earlier entry.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, RegisteredProcess> m_callbacks =
            new ConcurrentDictionary<Guid, RegisteredProcess>();

        private readonly ServiceHost _serviceHost;

        private static readonly ILogger Log = LogManager.GetLogger( "Alrora" );

        public RoutingService( ServiceHost serviceHost )
        {
            _serviceHost = serviceHost;
        }

        /// <summary>
        /// Replaces the outgoing fault with one whose reason is the full exception chain, and logs
        /// a warning with the same text.
        /// </summary>
        public void ProvideFault( Exception error, MessageVersion version, ref Message fault )
        {
            var errorMsg = error.GetExceptionChain();
            var faultException = new FaultException( errorMsg );
            var messageFault = faultException.CreateMessageFault();

            fault = Message.CreateMessage( version, messageFault, faultException.Action );
            Log.WarnFormat( 5503, LogMessage.TheServer_HasEncounteredAnError_The_ErrorMessageWas_, errorMsg );
        }

        /// <summary>
        /// Returning false tells WCF this handler did not handle the error, so WCF keeps its
        /// default handling for the failed channel.
        /// </summary>
        public bool HandleError( Exception error )
        {
            return false;
        }

        public void Validate( ServiceDescription serviceDescription,
            ServiceHostBase serviceHostBase )
        {
        }

        public void AddBindingParameters( ServiceDescription serviceDescription,
            ServiceHostBase serviceHostBase,
            Collection<ServiceEndpoint> endpoints,
            BindingParameterCollection bindingParameters )
        {
        }

        public void ApplyDispatchBehavior( ServiceDescription serviceDescription,
            ServiceHostBase serviceHostBase )
        {
            // plugin the error handler
            foreach ( var dispatcherBase in serviceHostBase.ChannelDispatchers )
            {
                // The direct cast expects each dispatcher to be a ChannelDispatcher; any other
                // type would throw here while the host opens.
                var channelDispatcher = ( ChannelDispatcher )dispatcherBase;
                channelDispatcher.ErrorHandlers.Add( this );
            }
        }

        private ExtensionDataObject _extensionDataObject;

        public ExtensionDataObject ExtensionData
        {
            get { return _extensionDataObject; }
            set { _extensionDataObject = value; }
        }

        /// <summary>
        /// Throws instead of returning null when no process has registered the group, so callers
        /// get either a channel or an exception.
        /// </summary>
        private IChannelManager GetCallbackAsDispatch( IRoutableRequest request )
        {
            if ( m_callbacks.TryGetValue( request.ExecutionGroupKey, out var callback ) )
            {
                return callback.ChannelManager;
            }

            throw new Exception(
                $"Couldn't find execution group in routing service for [{request.ExecutionGroupKey}]" );
        }

        public ProcessRegisterResponse RegisterProcess( ProcessRegisterRequest request )
        {
            try
            {
                // Works only inside a duplex operation, because it takes the callback channel of
                // the current caller.
                var channelManager = OperationContext.Current.GetCallbackChannel<IChannelManager>();
                var callbackMessage = new RegisteredProcess()
                {
                    ChannelManager = channelManager,
                    LastSeen = DateTime.UtcNow
                };
                // Adds the entry, or overwrites an existing one for the same key, so the newest
                // registration always wins.
                m_callbacks.AddOrUpdate( request.ExecutionGroupKey, callbackMessage, ( key, value ) => callbackMessage );
                // Calls the new channel once right away. If this call fails, the exception is only
                // logged: the entry stays stored and an empty response is still returned.
                callbackMessage.ChannelManager.NoOp();
            }
            catch ( Exception e )
            {
                Log.ErrorFormat( 5650, LogMessage.Error_registering_group_, e.GetExceptionChain() );
            }

            return new ProcessRegisterResponse();
        }

        public ProcessRegisterResponse UnregisterProcess( ProcessRegisterRequest request )
        {
            // A key that is not registered is ignored, and the removed entry is discarded.
            m_callbacks.TryRemove( request.ExecutionGroupKey, out var registeredProcess );
            return new ProcessRegisterResponse();
        }

        public void NoOp() { }

        public InvokeMethodResponse InvokeDeviceMethod( InvokeMethodRequest request )
        {
            try
            {
                var channel = GetCallbackAsDispatch( request );
                if ( channel == null )
                    throw new Exception( $"Could not find CallbackManager for {request.DeviceKey}" );

                return channel.InvokeDeviceMethod( request );
            }
            catch ( Exception e )
            {
                // Turns any failure, including an unregistered group, into a FaultException whose
                // text is the exception chain.
                throw new FaultException( e.GetExceptionChain() );
            }
        }

        public async Task<InvokeMethodResponse> InvokeDeviceAsyncMethod( InvokeMethodRequest request )
        {
            try
            {
                var channel = GetCallbackAsDispatch( request );
                if ( channel == null )
                    throw new Exception( $"Could not find CallbackManager for {request.DeviceKey}" );

                return await channel.InvokeDeviceAsyncMethod( request );
            }
            catch ( Exception e )
            {
                throw new FaultException( e.GetExceptionChain() );
            }
        }

        public RefreshExecutionGroupResponse RefreshExecutionGroup(
            RefreshExecutionGroupRequest request )
        {
            // This method has no try/catch, so a missing group surfaces through ProvideFault as a
            // fault.
            return GetCallbackAsDispatch( request ).RefreshExecutionGroup( request );
        }

        public UpdateChannelResponse UpdateChannel( Alrora.Share.ServiceInterfaces.RoutingService.DTO.UpdateChannelRequest request )
        {
            return GetCallbackAsDispatch( request ).UpdateChannel( request );
        }

        public RestartExecutionGroupResponse RestartExecutionGroup(
            RestartExecutionGroupRequest request )
        {
            // Handled by the host's process manager, not forwarded to a registered process.
            return _serviceHost.ProcessManagerHandle.HandleRestartExecutionGroup( request );
        }

        public StartStopDeviceResponse StartStopDevice( StartStopDeviceRequest request )
        {
            return GetCallbackAsDispatch( request ).StartStopDevice( request );
        }

        public List<DeviceStatistic> GetDeviceStatistics( Guid repoKey )
        {
            var deviceStatistics = new List<DeviceStatistic>();

            var sync = new object();
            // Queries every registered process in parallel and merges the results in no fixed
            // order. A process whose call throws is skipped, so with three registered and one
            // failing, only the statistics of two come back.
            System.Threading.Tasks.Parallel.ForEach( m_callbacks, x =>
            {
                try
                {
                    var channelStats = x.Value.ChannelManager.GetDeviceStatistics( repoKey );
                    // The lock is needed because List is not thread-safe and AddRange runs on
                    // several threads.
                    lock ( sync )
                        deviceStatistics.AddRange( channelStats );
                }
                catch
                {
                }
            } );

            return deviceStatistics;
        }

        public ReconfigureAppServerResponse ReconfigureAppServer(
            ReconfigureAppServerRequest request )
        {
            return _serviceHost.ProcessManagerHandle.HandleReconfigure( request );
        }
        
        public RestartAppServerResponse RestartAppServer(
            RestartAppServerRequest request )
        {
            return _serviceHost.ProcessManagerHandle.HandleRestartAppServer( request );
        }

        public Task QueueMessageToRemoteAgentAsync( ExternalMessage externalMessage )
        {
            // Always throws, because this service does not support queuing messages to remote
            // agents.
            throw new Exception( "QueueMessageToRemoteAgentAsync is not a messaging center method" );
        }

        /// <summary>
        /// LastSeen is set at registration and is not read anywhere in this class.
        /// </summary>
        private class RegisteredProcess
        {
            public IChannelManager ChannelManager { get; set; }
            public DateTime LastSeen { get; set; }
        }
    }
}
