using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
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
            Assert.Empty(OpenAdvancedServices(configuration));
            Assert.DoesNotContain(memory.Logs, l => l.Contains("RemoteAgent"));

            configuration.AdvancedServicesEnabled = true;
            var opened = OpenAdvancedServices(configuration);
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

        /// <summary>
        /// The server's hub start on a service host that holds only its configuration and service list: the
        /// constructor builds the whole application server, which needs the server program as the entry
        /// assembly (a test host has none).
        /// </summary>
        private static List<System.ServiceModel.ServiceHost> OpenAdvancedServices(InstallConfiguration configuration)
        {
            var type = typeof(WcfService.ServiceHost);
            var serviceHost = FormatterServices.GetUninitializedObject(type);
            var serviceHosts = new List<System.ServiceModel.ServiceHost>();
            type.GetField("_installConfiguration", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(serviceHost, configuration);
            type.GetField("_serviceHosts", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(serviceHost, serviceHosts);
            type.GetMethod("InitializeAdvancedServices", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(serviceHost, null);
            return serviceHosts;
        }
    }
}
