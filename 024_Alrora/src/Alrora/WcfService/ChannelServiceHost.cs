/*
 * Hosts the channel service over WCF net.tcp and forwards execution-group, channel, channel-group
 * and is-alive events from the event broker to an operation statistics service. The constructor
 * builds the channel, statistics, external queue and distributed connection services, registers
 * the channel service as the IChannelService instance and subscribes this object to the broker.
 * Start opens the WCF host and Stop aborts it. A flag set by Stop decides whether a later host
 * close or fault is logged as a warning or an error.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Selectors;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.Threading;
using Alrora.Core;
using Alrora.Provisioning;
using Alrora.Share;
using Alrora.Share.Broker;
using Alrora.Share.Logger;
using Alrora.Share.ServiceInterface;

namespace Alrora.WcfService
{
    public class ChannelServiceHost : IStartable
    {
        private static readonly ILogger ms_log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);   
        /// <summary>
        /// Holds only hosts whose Open succeeded; Stop aborts each of them and then empties the
        /// list.
        /// </summary>
        private readonly List<ServiceHost> m_serviceHosts = new List<ServiceHost>();
        private readonly ChannelService m_channelService;
        private readonly ExternalQueueService m_externalQueueService;
        private readonly InstallConfiguration m_installConfig;
        private class UserNameValidator : UserNamePasswordValidator
        {
            public override void Validate(string userName, string password)
            {
                ms_log.InfoFormat("UserName= {0}", userName);
            }
        }

        /// <summary>
        /// Set only by Stop and never reset, so once Stop has run, any later close or fault is
        /// logged as a warning instead of an error.
        /// </summary>
        private bool m_stopRequested;
        private readonly OperationStatisticsService m_operationStatisticsService;
        private readonly DistributedConnectionManager m_distributedConnectionManager;


        public ChannelServiceHost()
        {
            m_channelService = new ChannelService(this);
            // Registered as the single IChannelService instance, and this happens before the other
            // services are created.
            Initializer.RegisterSingle<IChannelService>(m_channelService);

            m_operationStatisticsService = new OperationStatisticsService(this);
            
            m_externalQueueService = new ExternalQueueService();

            m_distributedConnectionManager = new DistributedConnectionManager(this);

            m_installConfig = Initializer.GetInstance<InstallConfiguration>();

            var eventBroker = Initializer.GetInstance<IEventBroker>();
            // Registering with the broker is what routes the topics named on the EventSubscription
            // methods below to this object. It comes after m_operationStatisticsService is
            // assigned because every handler uses that field.
            eventBroker.Register(this);
        }

        public OperationStatisticsService OperationStatisticsService
        {
            get { return m_operationStatisticsService; }
        }


        public DistributedConnectionManager DistributedConnectionManager
        {
            get { return m_distributedConnectionManager; }
        }


        public InstallConfiguration InstallConfiguration
        {
            get { return m_installConfig; }
        }


        public void Start()
        {
            // StartWcfHost logs failures rather than throwing, so Start returns normally even when
            // no host could be opened.
            StartWcfHosts();
        }


        [EventSubscription("topic://ExecutionGroupStartingEvent")]
        public void OnExecutionGroupStarting(object sender, ExecutionGroupEventArgs args)
        {
            m_operationStatisticsService.StatisticsManager.ProcessStarted(args.ExecutionGroupKey, args.ProcessId);
        }


        [EventSubscription("topic://ExecutionGroupStoppingEvent")]
        public void OnExecutionGroupStopping(object sender, ExecutionGroupEventArgs args)
        {
            // Process start is recorded by group key and process id, but exit is recorded by group
            // key alone.
            m_operationStatisticsService.StatisticsManager.ProcessExited(args.ExecutionGroupKey);
        }


        [EventSubscription("topic://ChannelEvent")]
        public void OnChannelChanged(object sender, ChannelEventArgs args)
        {
            m_operationStatisticsService.UpdateChannelEvents(args.EventInfo);
        }


        [EventSubscription("topic://ChannelGroup/Delete", HandlerType.Publisher)]
        public void OnChannelGroupStopped(object sender, ChannelGroupDeletedEventArgs args)
        {
            m_operationStatisticsService.Update(args);
        }


        [EventSubscription("topic://IsAliveEvent")]
        public void OnIsAliveChanged(object sender, IsAliveEventArgs args)
        {
            // Passes the requested and actual state codes and the last error separately rather
            // than the whole event args.
            m_operationStatisticsService.UpdateChannelEvents(args.ChannelKey, args.RequestedStateTypeCode, args.ActualStateTypeCode, args.LastError);
        }



        private void StartWcfHosts()
        {
            StartWcfHost("ChannelService", IceAddresses.ChannelServiceAddress, m_channelService, typeof(IChannelService), SecurityMode.None, MessageCredentialType.None);
        }


        private void StartWcfHost(string descriptiveName, Uri uri, Object wcfServiceObject, Type contractType, SecurityMode securityMode, MessageCredentialType credentialType )
        {
            // Both handlers are built once, outside the retry loop, so whichever attempt succeeds
            // attaches delegates that carry the same descriptive name.
            EventHandler onClose = (sender, args) => OnHostClose(String.Format("{0} host closing", descriptiveName));
            EventHandler onFaulted = (sender, args) => OnHostClose(String.Format("{0} host faulted", descriptiveName));            
            
            // At most two attempts. If the first Open throws, the error is logged, the thread
            // sleeps one second and i becomes 1. If the second also throws, the loop ends with no
            // host added and no exception raised. A success on either attempt reaches the break.
            for (int i=0;i<2;i++)
            {
                
                try
                {
                    var host = new ServiceHost(wcfServiceObject, uri);
                    host.AddServiceEndpoint(contractType, WcfHelpers.CreateNetTcpBinding(securityMode, credentialType), uri );

                    WcfHelpers.TurnOnExceptionHandling(host);
                    WcfHelpers.TurnOnSecurityAuditing(host);

                    // Only Windows message credentials get the certificate, authorization manager
                    // and Windows group principal mode. The channel service is started with None,
                    // so it skips this branch.
                    if (credentialType == MessageCredentialType.Windows)
                    {
                        host.Credentials.ServiceCertificate.SetCertificate(StoreLocation.LocalMachine, StoreName.My, X509FindType.FindByIssuerDistinguishedName, "CN=203.0.113.10");
                        host.Authorization.ServiceAuthorizationManager = new WcfSecurityManager();
                        host.Authorization.PrincipalPermissionMode = PrincipalPermissionMode.UseWindowsGroups;
                    }

                    host.Open();
                    ms_log.DebugFormat("WCF service {0} started at address {1}", descriptiveName, host.BaseAddresses.FirstOrDefault());

                    // The handlers are attached only after Open, so a failure during Open surfaces
                    // as the exception caught below rather than through these events.
                    host.Closing += onClose;
                    host.Faulted += onFaulted;
                    host.UnknownMessageReceived += (sender, eventArgs) => ms_log.WarnFormat(5062, "Unknown message recieved by {0}: {1}", descriptiveName, eventArgs.Message);

                    // Reached only after a successful Open, so Stop never handles a host that
                    // failed to open.
                    m_serviceHosts.Add(host);
                }
                catch (Exception ex)
                {
                    ms_log.ErrorFormat(5063, "Error starting WCF hosts for {0}. Error message is: {1}", uri, ex.GetExceptionChain(false));
                    Thread.Sleep(1000);
                    continue;
                }
                // Reached only when the try block completed; a failure skips it through continue.
                break;

            }

        }



        public void Stop()
        {
            m_stopRequested = true;
            
            foreach (ServiceHost serviceHost in m_serviceHosts)
            {
                try
                {
                    // Abort tears the host down at once instead of waiting for calls in progress.
                    // The try around each call keeps one failing host from stopping the rest.
                    serviceHost.Abort();
                }
                catch (Exception ex)
                {
                    ms_log.WarnFormat(5141, "Ignoring error trying to stop WCF host: {0}", ex);
                }
            }
            
            m_serviceHosts.Clear();
            // Statistics are stopped only after every host is gone and the list is cleared.
            m_operationStatisticsService.Stop();
        }


        private void OnHostClose(string callerDescription)
        {
            // For example, a host faulting during normal running logs "ChannelService host
            // faulted" as error 5066. The same fault after Stop logs it as warning 5065.
            if (m_stopRequested)
                ms_log.Warn(5065, callerDescription);
            else
                ms_log.Error(5066, callerDescription);
        }
    }
}
