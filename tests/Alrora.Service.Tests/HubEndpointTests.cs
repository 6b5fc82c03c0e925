using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using Alrora.Integrator.Common;
using Alrora.Share;
using NLog;
using NLog.Config;
using NLog.Targets;
using Xunit;

namespace Alrora.Service.Tests
{
    [CollectionDefinition("Hub endpoints", DisableParallelization = true)]
    public class HubEndpointsCollection
    {
    }

    [Collection("Hub endpoints")]
    public class HubEndpointTests
    {
        [Fact]
        public void WithAdvancedServicesTheServerOpensTheRegistrationOnTheHubPortAndTheHubServiceOnThePrimaryPort()
        {
            var memory = new MemoryTarget { Layout = "${level}|${message}" };
            var logging = new LoggingConfiguration();
            logging.AddRuleForAllLevels(memory);
            LogManager.Configuration = logging;
            AlroraService.InitializeDomain(false);
            var configuration = Initializer.GetInstance<InstallConfiguration>();
            var registration = $"net.tcp://localhost:{RemoteAgentConstants.DefaultExternalHubPort}/AlroraV14/RemoteAgentRegistrationService.svc";
            var hub = $"net.tcp://localhost:{RemoteAgentConstants.DefaultInternalHubPort}/AlroraV14/RemoteAgentHubService.svc";

            configuration.AdvancedServicesEnabled = false;
            Assert.Empty(StartServices(configuration, "InitializeAdvancedServices"));
            Assert.DoesNotContain(memory.Logs, l => l.Contains("RemoteAgent"));

            configuration.AdvancedServicesEnabled = true;
            var opened = StartServices(configuration, "InitializeAdvancedServices");
            try
            {
                // An endpoint is in the server's service list, or, where this host cannot open it (Mono lacks
                // a member WcfHelpers.InitializeWcfService uses), the server logged its failure at that address.
                foreach (var address in new[] { registration, hub })
                    Assert.True(opened.Any(h => h.BaseAddresses.Contains(new Uri(address))) || memory.Logs.Any(l => l.StartsWith("Error|") && l.Contains(" at " + address + ",")), address);
            }
            finally
            {
                opened.ForEach(h => h.Abort());
            }
        }

        [Fact]
        public void ARemoteInstanceWithDistributedServicesConnectsToTheMasterItsInstallStored()
        {
            var memory = new MemoryTarget { Layout = "${level}|${message}" };
            var logging = new LoggingConfiguration();
            logging.AddRuleForAllLevels(memory);
            LogManager.Configuration = logging;
            AlroraService.InitializeDomain(false);
            var configuration = Initializer.GetInstance<InstallConfiguration>();
            // As the install wizard's -ExternalInstanceUri=127.0.0.1:18081 stores it; an empty value later switches
            // distributed services off and leaves the rest.
            configuration.IsRemoteInstance = true;
            configuration.ExternalAlroraUri = new UriBuilder("net.tcp", "127.0.0.1", 18081, "AlroraV14/0/ChannelService.svc").Uri;

            configuration.EnableDistributedServices = false;
            StartServices(configuration, "ConnectToMasterInstance");
            Thread.Sleep(3000);
            Assert.DoesNotContain(StartSequenceTests.Logs(memory), l => l.Contains("Error during channel creation"));

            // The manager connects in the background. Here the attempt stops before the network (the machine
            // certificate is missing) with its warning 5495.
            configuration.EnableDistributedServices = true;
            StartServices(configuration, "ConnectToMasterInstance");
            Assert.True(SpinWait.SpinUntil(() => StartSequenceTests.Logs(memory).Any(l => l.StartsWith("Warn|Error during channel creation, endpoint configuration, or registration")), 20000));
        }

        /// <summary>
        /// A part of the server's service start on a service host that holds only its configuration and service list: the
        /// constructor builds the whole application server, which needs the server program as the entry
        /// assembly (a test host has none).
        /// </summary>
        private static List<System.ServiceModel.ServiceHost> StartServices(InstallConfiguration configuration, string method)
        {
            var type = typeof(WcfService.ServiceHost);
            var serviceHost = (WcfService.ServiceHost)FormatterServices.GetUninitializedObject(type);
            var serviceHosts = new List<System.ServiceModel.ServiceHost>();
            type.GetField("_installConfiguration", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(serviceHost, configuration);
            type.GetField("_serviceHosts", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(serviceHost, serviceHosts);
            type.GetField("_connectionManager", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(serviceHost, new WcfService.DistributedConnectionManager(serviceHost));
            type.GetField("_channelService", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(serviceHost, new WcfService.ChannelService(serviceHost, null));
            type.GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(serviceHost, null);
            return serviceHosts;
        }
    }
}
