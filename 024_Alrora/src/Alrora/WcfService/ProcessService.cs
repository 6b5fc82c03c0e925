/*
 * Exposes a WCF service through which processes register or unregister by execution group key,
 * handing the caller's operation context to the host's callback manager. The attributes make one
 * instance serve every call concurrently, so anything it touches must tolerate parallel calls. The
 * same object is also a service behavior that installs itself as the error handler on each channel
 * dispatcher, so operation exceptions are logged and turned into plain faults.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Logger;

namespace Alrora.WcfService
{
    /// <summary>
    /// DataSet is declared as a known type so DataSet instances can be serialized where an
    /// operation declares a looser type.
    /// </summary>
    [ServiceKnownType(typeof(DataSet))]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ProcessService : IProcessService, IServiceBehavior, IErrorHandler
    {
        private static readonly ILogger Logger = LogManager.GetLogger(typeof(ProcessService).FullName);

        private readonly ProcessServiceHost _processServiceHost;
        private System.Runtime.Serialization.ExtensionDataObject _extensionData;

        public ProcessService(ProcessServiceHost processServiceHost)
        {
            _processServiceHost = processServiceHost;
        }

        #region IErrorHandler Interface

        /// <summary>
        /// Every exception, whatever its type, becomes an untyped FaultException whose reason is
        /// the exception chain text, so clients get the details but no typed fault contract.
        /// </summary>
        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            string description = error.GetExceptionChain(false);
            FaultException faultException = new FaultException(description);
            MessageFault messageFault = faultException.CreateMessageFault();
            fault = Message.CreateMessage(version, messageFault, faultException.Action);
            Logger.ErrorFormat(5217, "Fault: {0}.", description);
        }

        /// <summary>
        /// Returning false tells WCF the error was not handled here, so its default handling still
        /// goes on after logging.
        /// </summary>
        public bool HandleError(Exception error)
        {
            Logger.ErrorFormat(5503, "Unhandled Exception: {0}.", error);
            return false;
        }

        #endregion

        #region IServiceBehavior Interface

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        /// <summary>
        /// Adding this object to each dispatcher is what makes ProvideFault and HandleError run for
        /// errors on that dispatcher.
        /// </summary>
        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcher dispatcher in serviceHostBase.ChannelDispatchers)
            {
                dispatcher.ErrorHandlers.Add(this);
            }
        }

        #endregion

        #region IExtensibleDataObject Interface

        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get { return _extensionData; } set { _extensionData = value; } }

        #endregion

        #region IProcessService Interface

        /// <summary>
        /// OperationContext.Current belongs to the incoming call, so it is read here on the calling
        /// thread and passed along with the key.
        /// </summary>
        public void Register(Guid executionGroupKey)
        {
            _processServiceHost.ProcessCallbackManager.RegisterProcess(executionGroupKey, OperationContext.Current);
        }

        public void Unregister(Guid executionGroupKey)
        {
            _processServiceHost.ProcessCallbackManager.UnregisterClient(executionGroupKey);
        }

        #endregion
    }
}
