/*
 * Owns the WCF host for the process service on a local named-pipe address, keeping one service
 * instance and one callback manager that the service reaches back through. Construction builds the
 * service and registers this host with the initializer as a single instance. Start hands off to
 * Initialize and Stop aborts the host. Host closed and faulted events are logged as errors during
 * normal running, but only as warnings once Stop has set the aborted flag.
 */
using System;
using System.ServiceModel;
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Logger;

namespace Alrora.WcfService
{
    public partial class ProcessServiceHost : IStartable
    {
        public const string NetPipeEndPointAddress = "net.pipe://localhost/AlroraV14/ProcessService";

        private static readonly ILogger Logger = LogManager.GetLogger(typeof(ProcessServiceHost).FullName);

        private readonly ProcessCallbackManager _processCallbackManager = new ProcessCallbackManager();

        private System.ServiceModel.ServiceHost _serviceHost;

        private readonly ProcessService _processService;

        private bool _aborted;


        public ProcessServiceHost()
        {
            // The service keeps this host to reach the callback manager on each register or
            // unregister call.
            _processService = new ProcessService(this);

            Initializer.RegisterSingle<ProcessServiceHost>(this);
        }

        public ProcessCallbackManager ProcessCallbackManager
        {
            get { return _processCallbackManager; }
        }

        private void OnError(string message)
        {
            if (_aborted)
            {
                Logger.Warn(5542, message);
            }
            else
            {
                Logger.Error(5543, message);
            }
        }

        public void Start()
        {
            Initialize();
        }

        public void Stop()
        {
            // Set before Abort so that Closed or Faulted events raised by the abort are logged as
            // warnings instead of errors.
            _aborted = true;
            // Any exception thrown by Abort is only logged, so Stop itself does not throw.
            try { _serviceHost.Abort(); } catch (Exception ex) { Logger.WarnFormat(5546, "Failed to abort the process service host: {0}.", ex); }
        }

        private void ServiceHostOnFaulted(object sender, EventArgs eventArgs)
        {
            OnError("Faulted");
        }

        private void ServiceHostOnClosed(object sender, EventArgs eventArgs)
        {
            OnError("Closed");
        }

        private static void ServiceHostOnUnknownMessageReceived(object sender, UnknownMessageReceivedEventArgs unknownMessageReceivedEventArgs)
        {
            Logger.WarnFormat(5544, "Unknown message received: {0}.", unknownMessageReceivedEventArgs.Message);
        }
    }
}
