using System;
using System.ServiceModel;
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.ServiceInterface;

namespace Alrora.WcfService
{
    public partial class ProcessServiceHost
    {
        /// <summary>
        /// Opens the process service on its named pipe; a failure to open is logged and leaves the host closed.
        /// </summary>
        private void Initialize()
        {
            try
            {
                _serviceHost = new System.ServiceModel.ServiceHost(_processService, new Uri(NetPipeEndPointAddress));
                _serviceHost.AddServiceEndpoint(typeof(IProcessService), WcfHelpers.CreateNamedPipeBinding(), NetPipeEndPointAddress);
                _serviceHost.Faulted += ServiceHostOnFaulted;
                _serviceHost.Closed += ServiceHostOnClosed;
                _serviceHost.UnknownMessageReceived += ServiceHostOnUnknownMessageReceived;
                _serviceHost.Open();
                Logger.DebugFormat("Process service opened at {0}", NetPipeEndPointAddress);
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat(5545, "Failed to open the process service at {0}: {1}", NetPipeEndPointAddress, ex.GetExceptionChain());
            }
        }
    }
}
