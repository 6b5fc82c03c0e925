/*
 * Receives statistics callbacks from a duplex WCF service and raises them as the
 * OnOperationalStatusReceived event on a thread-pool task. The same object is a WCF error handler.
 * ApplyClientBehavior, or ApplyDispatchBehavior for a host, adds it to a channel dispatcher's
 * ErrorHandlers. ProvideFault then turns exceptions into fault messages, and HandleError marks
 * them handled.
 */
using System;
using System.Collections.ObjectModel;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading.Tasks;
using Alrora.Core;
using Alrora.Share.Logger;

namespace Alrora.Share
{
    /// <summary>
    /// With Multiple concurrency and no synchronization context, callbacks can run at once on any
    /// thread, so subscribers must tolerate concurrent calls.
    /// </summary>
    [CallbackBehavior(UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ClientCallback: IClientCallback, IErrorHandler, IEndpointBehavior
    {
        private static readonly ILogger log =
            LogManager.GetLogger("RemoteControlClientCallback");


        public EventHandler<UpdateStatisticsRequest> OnOperationalStatusReceived;

        public Task UpdateStatisticsAsync(UpdateStatisticsRequest request)
        {
            // Subscribers run on the thread pool rather than the WCF dispatch thread, and the task
            // goes through IgnoreExceptions before it is returned.
            return Task.Run(() =>
                  {
                      if (OnOperationalStatusReceived != null)
                      {
                          OnOperationalStatusReceived(this, request);
                      }
                  })
                  .IgnoreExceptions();
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            var reason = error.GetExceptionChain(false);
            // Wraps the text from GetExceptionChain(false) in an untyped fault, so the remote side
            // receives a FaultException with that reason.
            var faultEx = new FaultException(reason);
            var message = faultEx.CreateMessageFault();
            fault = Message.CreateMessage(version, message, faultEx.Action);
            log.WarnFormat(5759, "A fault occurred in the client proxy host: {0}", reason);
        }

        public bool HandleError(Exception error)
        {
            // Returning true tells WCF the error is dealt with, so the session and instance
            // context are not aborted.
            return true;
        }


        public void Validate(ServiceDescription serviceDescription, System.ServiceModel.ServiceHostBase serviceHostBase)
        {
            
        }
        

        public void AddBindingParameters(ServiceDescription serviceDescription, System.ServiceModel.ServiceHostBase serviceHostBase, Collection<System.ServiceModel.Description.ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
            
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, System.ServiceModel.ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcherBase dispatcherBase in serviceHostBase.ChannelDispatchers)
            {
                // The cast throws InvalidCastException for any dispatcher that is not a
                // ChannelDispatcher.
                var cd = (ChannelDispatcher) dispatcherBase;

                cd.ErrorHandlers.Add(this);
            }
        }
        

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
          
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, System.ServiceModel.Dispatcher.ClientRuntime clientRuntime)
        {
            // Registering on the callback channel's dispatcher routes errors raised while handling
            // incoming callbacks to ProvideFault and HandleError.
            clientRuntime.CallbackDispatchRuntime.ChannelDispatcher.ErrorHandlers.Add(this);
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
         
        }

        public void Validate(ServiceEndpoint endpoint)
        {
           
        }
    }
}
