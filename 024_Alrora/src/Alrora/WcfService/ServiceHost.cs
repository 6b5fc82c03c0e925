using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.ServiceModel;
using System.Threading;
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Logger;
using Alrora.Share.ServiceInterface;

namespace Alrora.WcfService
{
    public partial class ServiceHost : IStartable
    {
        public ServiceHost()
        {
            // This instance is registered as a singleton before the other services are built, and
            // it is stopped last in Stop.
            _appServerHost = new AppServerHost();
            Initializer.RegisterSingle(_appServerHost);

            _loggerService = new LoggerService();
            // The routing connection manager is created before ChannelService, which takes it as a
            // constructor argument.
            _routingServiceConnectionManager = new RoutingServiceConnectionManager(this);

            _channelService = new ChannelService(this, _routingServiceConnectionManager);
            _unitTestApi = new UnitTestApi(this, _channelService);
            Initializer.RegisterSingle<IChannelService>(_channelService);

            _routingService = new RoutingService(this);
            _operationStatisticsService = new OperationStatisticsService(this);

            _externalQueueService = new ExternalQueueService();
            Initializer.RegisterSingle<IExternalQueue>(_externalQueueService);

            _connectionManager = new DistributedConnectionManager(this);
            // This is read from the container, so InstallConfiguration must already be registered
            // before a ServiceHost is constructed.
            _installConfiguration = Initializer.GetInstance<InstallConfiguration>();
        }

        internal AppServerHost ProcessManagerHandle
        {
            get { return _appServerHost; }
        }

        internal OperationStatisticsService Statistics
        {
            get { return _operationStatisticsService; }
        }

        internal DistributedConnectionManager ConnectionManager
        {
            get { return _connectionManager; }
        }

        internal InstallConfiguration Configuration
        {
            get { return _installConfiguration; }
        }

        internal IRoutingService RoutingServiceHandle
        {
            get { return _routingService; }
        }

        public void Start()
        {            
            InitializeServicesAsync();
        }

        private void InitializeServicesAsync()
        {
            var resetEvent = new ManualResetEvent(false);
            Exception failure = null;
            var thread = new Thread(
                () => {
                    try
                    {
                        InitializeServices();
                    }
                    catch (Exception ex)
                    {
                        failure = ex;
                    }
                    finally
                    {
                        // Set runs in finally, so the waiting thread wakes as soon as
                        // InitializeServices ends, even when it throws. The exception itself is
                        // captured and rethrown to the caller of Start.
                        resetEvent.Set();
                    }
                });
            thread.Start();

            // Start blocks for at most 30 seconds. On timeout the worker thread is aborted and a
            // TimeoutException reaches the caller of Start, so a slow InitializeServices stops
            // startup.
            if ( ! resetEvent.WaitOne(TimeSpan.FromSeconds(30)))
            {
                thread.Abort();
                throw new TimeoutException();
            }
            if (failure != null)
            {
                ExceptionDispatchInfo.Capture(failure).Throw();
            }
        }

        /// <summary>
        /// Opens a WCF service endpoint at the specified base address.
        /// </summary>
        /// <param name="loggerName">Name of the logger used to log service events. This should be unique per service.</param>
        /// <param name="baseAddress">Base address of the WCF service endpoint.</param>
        /// <param name="service">The service instance.</param>
        /// <param name="contractType">The type of the service contract interface.</param>
        /// <param name="securityMode">The security mode.</param>
        /// <param name="credentialType">The type of the credential.</param>
        /// <param name="serviceAuthorizationManager">The service authorization manager.</param>
        /// <param name="validateProcessServiceContext">if set to <c>true</c> will validate the execution context is of the process</param>
        /// <param name="singlethredded"><see cref="ServiceBehaviorAttribute.UseSynchronizationContext"/></param>
        /// <param name="serviceProtocol">The protocol that the WCF service is listening on, the default value of null signifies the default protocol.</param>
        private System.ServiceModel.ServiceHost OpenWcfService(
            string loggerName,
            Uri baseAddress,
            object service,
            Type contractType,
            SecurityMode      securityMode,
            MessageCredentialType   credentialType,
            ServiceAuthorizationManager serviceAuthorizationManager,
            bool validateProcessServiceContext,
            bool singlethredded = false,
            string serviceProtocol = null)
        {
            // Two attempts in all, with a one-second pause after each failure. When both fail,
            // null is returned instead of an exception, so callers must check the result.
            for (var attempt = 0; attempt < 2; attempt++)
            {
                try
                {
                    var host = WcfHelpers.InitializeWcfService(loggerName, baseAddress, service, contractType, securityMode, credentialType,
                        serviceAuthorizationManager, validateProcessServiceContext, singlethredded, serviceProtocol);
                    Logger.DebugFormat("{0} openened at {1} {2}",
                        loggerName, 
                        host.BaseAddresses.FirstOrDefault(), 
                        validateProcessServiceContext ? "(guarded)" : "(NOT guarded)");
                    // Closing and Faulted are routed through LogShutdown so that they are logged
                    // as errors only while the host is not stopping.
                    host.Closing += (_, __) => LogShutdown(string.Format("Service closing for WCF service {0}", loggerName));
                    host.Faulted += (_, __) => LogShutdown(string.Format("Service is faulted for WCF service {0}", loggerName));
                    // The message argument is passed after the only placeholder, so it does not
                    // appear in the formatted text.
                    host.UnknownMessageReceived += (_, e) => Logger.WarnFormat(5062, "Unknown Message received for WCF service {0}", loggerName, e.Message);
                    // Only hosts that opened are tracked here. Stop later aborts exactly this
                    // list.
                    _serviceHosts.Add(host);
                    return host;
                }
                catch (Exception ex)
                {
                    Logger.ErrorFormat(5063, "There was a problem initializing service AlroraService at {0}, exception was: {1}", baseAddress, ex.GetExceptionChain());
                    Thread.Sleep(1000);
                }
            }
            return null;
        }

        /// <summary>
        /// Stops this instance. This carefully shutsdown all services.
        /// </summary>
        public void Stop()
        {
            // This flag must be set before any host is aborted. The Closing and Faulted handlers
            // read it, and they then log the closures at debug level, not as errors.
            _stopping = true;

            // A remote instance closes its connection to the master first; a failure is logged and the stop goes on.
            if (_installConfiguration.EnableDistributedServices && _installConfiguration.IsRemoteInstance)
            {
                try
                {
                    _connectionManager.CloseConnection();
                }
                catch (Exception ex)
                {
                    Logger.WarnFormat(5141, "Error closing the connection to the master instance: {0}", ex.Message);
                }
            }

            // The routing connection manager is stopped next. Only then are the service hosts
            // aborted, the statistics service stopped, and the process manager host stopped last.
            _routingServiceConnectionManager.Stop();
            foreach (var sh in _serviceHosts)
            {
                try
                {
                    // Abort is used rather than Close, so in-flight calls are dropped and shutdown
                    // does not wait on clients. A failure on one host is logged and the loop moves
                    // on to the rest.
                    sh.Abort();
                }
                catch (Exception ex)
                {
                    Logger.WarnFormat(5141, "Error aborting service host: {0}", ex);
                }
            }
            // The list is cleared so that a second Stop does not abort the same hosts again.
            _serviceHosts.Clear();
            _operationStatisticsService.Stop();

            _appServerHost.Stop();
        }

        /// <summary>
        /// Logs the shutdown.
        /// </summary>
        /// <param name="message">The message.</param>
        private void LogShutdown(string message)
        {
            // This flag separates an expected shutdown from an unexpected close or fault of a
            // host.
            if (_stopping)
            {
                Logger.Debug(message);
            }
            else
            {
                Logger.Error(5066, message);
            }
        }
        
        
        public const string NetPipeEndPointAddress = @"net.pipe://localhost/AlroraV14/ProcessManager.svc";
        public const string ProcessLoggerNetPipeEndPointAddress = @"net.pipe://localhost/AlroraV14/LoggerService.svc";
        private readonly ChannelService _channelService;
        private readonly ExternalQueueService _externalQueueService;

        private static readonly ILogger Logger = LogManager.GetLogger(typeof(ServiceHost));
        private readonly List<System.ServiceModel.ServiceHost> _serviceHosts = new List<System.ServiceModel.ServiceHost>();
        private readonly InstallConfiguration _installConfiguration;
        private bool _stopping;
        private readonly OperationStatisticsService _operationStatisticsService;
        private readonly DistributedConnectionManager _connectionManager;
        private readonly RoutingService _routingService;
        private readonly LoggerService _loggerService;
        private readonly RoutingServiceConnectionManager _routingServiceConnectionManager;
        private readonly UnitTestApi _unitTestApi;
        private readonly AppServerHost _appServerHost;
    }
}
