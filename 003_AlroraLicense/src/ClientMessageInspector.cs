/*
 * Serves as the configuration extension, the endpoint behavior and the message inspector at once.
 * CreateBehavior returns this same object, and applying it to a client endpoint adds it to the
 * runtime's inspector list. Its hooks leave requests and replies as they are. The null returned by
 * BeforeSendRequest is the correlation state that WCF hands to AfterReceiveReply.
 */
using System;
using System.ServiceModel.Configuration;
using System.Security.Cryptography;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;
using System.ServiceModel;
using System.ServiceModel.Security;

namespace Alrora.License
{
    class ClientMessageInspector : BehaviorExtensionElement, IClientMessageInspector, IEndpointBehavior
    {
        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
        }

        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            return null;
        }

        public override Type BehaviorType
        {
            get { return this.GetType(); }
        }

        protected override object CreateBehavior()
        {
            return this;
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, System.ServiceModel.Channels.BindingParameterCollection bindingParameters)
        {

        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, System.ServiceModel.Dispatcher.ClientRuntime clientRuntime)
        {
            // Only the client runtime gets the inspector; the dispatch side is not touched.
            clientRuntime.MessageInspectors.Add(this);
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, System.ServiceModel.Dispatcher.EndpointDispatcher endpointDispatcher)
        {

        }

        public void Validate(ServiceEndpoint endpoint)
        {

        }
    }
}
