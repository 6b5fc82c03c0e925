/*
 * WCF endpoint behavior that, on a client endpoint, installs a HeaderProvider for the given
 * ServerVm as a message inspector. Its other members do nothing, so it changes neither binding
 * parameters nor service-side dispatch.
 */
namespace Alrora.Client
{
    using System.ServiceModel.Description;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Dispatcher;

    public class HeaderProviderBehavior : IEndpointBehavior
    {
        #region Instance Variables
        private readonly ServerVm m_ServerVm;
        #endregion

        #region Constructors and Destructors
        public HeaderProviderBehavior(ServerVm serverVm)
        {
            m_ServerVm = serverVm;
        }
        #endregion

        #region IEndpointBehavior Members
        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            // Each application creates a new inspector that shares the same ServerVm, so the key
            // is read from it at send time.
            var header = new HeaderProvider(m_ServerVm);

            clientRuntime.MessageInspectors.Add(header);
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }
        #endregion
    }
}
