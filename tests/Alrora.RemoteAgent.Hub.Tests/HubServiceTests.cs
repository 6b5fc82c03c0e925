using System;
using System.Collections.Generic;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Core.Objects;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Alrora.DataLayer.Tests;
using Alrora.Integrator;
using Alrora.Integrator.Common;
using Alrora.Integrator.Entity;
using Xunit;

namespace Alrora.RemoteAgent.Hub.Tests
{
    public class HubServiceTests
    {
        // Nothing listens on port 1 of this machine; the model checks below never connect.
        private const string ProviderConnectionString = "provider=System.Data.SqlClient;provider connection string=\"Data Source=127.0.0.1,1;Initial Catalog=ELDETOR_AdvancedServices;Connect Timeout=3\"";
        private const string HubModel = "metadata=res://Alrora.Integrator.Hub/Model.csdl|res://Alrora.Integrator.Hub/Model.ssdl|res://Alrora.Integrator.Hub/Model.msl;" + ProviderConnectionString;
        private const string OlderModel = "metadata=res://Alrora.RemoteAgent.Hub/Model.csdl|res://Alrora.RemoteAgent.Hub/Model.ssdl|res://Alrora.RemoteAgent.Hub/Model.msl;" + ProviderConnectionString;

        [Fact]
        public async Task HubCallsForAnAgentGoToTheRegistrationAndNoOpAnswers()
        {
            var hub = new HubService(new RemoteAgentRegistration(), null);
            var key = Guid.NewGuid();
            var unknown = "GetRemoteAgentInstanceByKey - Unknown remoteAgentKey " + key;

            // No integrator of that key has registered, so the registration refuses each call for it.
            Assert.Equal(unknown, Assert.Throws<Exception>(() => hub.InvokeMethod(new InvokeMethodOnRemoteRequest(key, Guid.NewGuid(), Guid.NewGuid(), "Ping", new List<Core.Parameter>()))).Message);
            Assert.Equal(unknown, (await Assert.ThrowsAsync<Exception>(() => hub.InvokeAsyncMethod(new InvokeMethodOnRemoteRequest(key, Guid.NewGuid(), Guid.NewGuid(), "Ping", new List<Core.Parameter>())))).Message);
            Assert.Equal(unknown, (await Assert.ThrowsAsync<Exception>(() => hub.RestartProcessAsync(new RestartProcessRequest(key, RestartProcessType.ChannelRunner)))).Message);
            await hub.NoOpAsync();
        }

        [Fact]
        public async Task RouteCacheAsksOncePerDirectionUntilFlushedAndDoesNotKeepAMissingRoute()
        {
            var known = Guid.NewGuid();
            var asked = new List<string>();
            var cache = new Integrator.RouteCache((key, direction) =>
            {
                asked.Add(direction + " " + (key == known));
                return Task.FromResult(key == known ? new Route { RemoteAgentChannelKey = key } : null);
            });

            Assert.Equal(known, (await cache.FindRemoteAgentToDataCenterRouteAsync(known)).RemoteAgentChannelKey);
            await cache.FindRemoteAgentToDataCenterRouteAsync(known);
            await cache.FindDataCenterToRemoteAgentRouteAsync(known);
            Assert.Null(await cache.FindDataCenterToRemoteAgentRouteAsync(Guid.Empty));
            Assert.Null(await cache.FindDataCenterToRemoteAgentRouteAsync(Guid.Empty));
            cache.FlushRoute(known);
            await cache.FindRemoteAgentToDataCenterRouteAsync(known);

            Assert.Equal(new[] { "RemoteAgentToDataCenter True", "DataCenterToRemoteAgent True", "DataCenterToRemoteAgent False", "DataCenterToRemoteAgent False", "RemoteAgentToDataCenter True" }, asked);
        }

        [Fact]
        public void EmbeddedModelsLoadAndMapOntoTheEntityClasses()
        {
            ModelCheck.AssertModelMapsOntoContext(HubModel, typeof(Integrator.AdvancedServiceContext));
            ModelCheck.AssertModelMapsOntoContext(OlderModel, typeof(AdvancedServiceContext));
        }

        [Fact]
        public void HubServiceQueriesOverTheNavigationsTranslateToSql()
        {
            using (var context = new ObjectContext(new EntityConnection(HubModel)) { DefaultContainerName = "AdvancedServiceContext" })
            {
                var key = Guid.NewGuid();
                var detail = context.CreateObjectSet<Integrator.Entity.RemoteAgent>("RemoteAgents")
                    .Include("Contacts").Include("Hub").Include("Channels")
                    .Where(r => r.RemoteAgentKey == key);
                var routes = context.CreateObjectSet<Route>("Routes").Where(r => r.Channel.RemoteAgentKey == key);
                var channels = context.CreateObjectSet<Channel>("Channels").Include("ChannelConfiguration").Where(c => c.ChannelKey == key);

                Assert.Contains("[dbo].[Contact]", ((ObjectQuery)detail).ToTraceString());
                Assert.Contains("[dbo].[Hub]", ((ObjectQuery)detail).ToTraceString());
                Assert.Contains("[dbo].[Channel]", ((ObjectQuery)routes).ToTraceString());
                Assert.Contains("[dbo].[ChannelConfiguration]", ((ObjectQuery)channels).ToTraceString());
            }
        }

        /// <summary>
        /// The shipped script against the store side of both models: every table and column they map, the key
        /// as primary key, a column the model may leave empty nullable (the database fills identity and
        /// rowversion columns), and a non-nullable column the model does not map with a default.
        /// </summary>
        [Fact]
        public void SchemaScriptCreatesWhatEachModelMaps()
        {
            var script = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Alrora.AdvancedServices", "createdatabase.sql"));
            var tables = Regex.Matches(script, @"CREATE TABLE dbo\.(\w+) \((.*?)\)\r?\nGO", RegexOptions.Singleline).Cast<Match>()
                .ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value.Split('\n').Select(l => l.Trim().TrimEnd(',')).Where(l => l.Length > 0)
                    .ToDictionary(l => l.Split(' ')[0], l => l));

            foreach (var model in new[] { HubModel, OlderModel })
            {
                using (var connection = new EntityConnection(model))
                {
                    foreach (var set in connection.GetMetadataWorkspace().GetItems<EntityContainer>(DataSpace.SSpace).Single().BaseEntitySets.OfType<EntitySet>())
                    {
                        Assert.True(tables.ContainsKey(set.Table ?? set.Name), set.Name + " is not created");
                        var columns = tables[set.Table ?? set.Name];
                        foreach (var property in set.ElementType.Properties)
                        {
                            Assert.True(columns.ContainsKey(property.Name), set.Name + "." + property.Name + " is not created");
                            var column = columns[property.Name];
                            Assert.Equal(set.ElementType.KeyMembers.Contains(property), column.Contains(" PRIMARY KEY"));
                            if (property.Nullable && property.StoreGeneratedPattern == StoreGeneratedPattern.None)
                                Assert.True(column.Contains(" NULL") && !column.Contains(" NOT NULL"), set.Name + "." + property.Name + " must take NULL");
                        }
                        foreach (var column in columns.Where(c => !set.ElementType.Properties.Contains(c.Key) && c.Value.Contains(" NOT NULL") && !c.Value.Contains(" rowversion ")))
                            Assert.True(column.Value.Contains(" DEFAULT "), set.Name + "." + column.Key + " needs a default");
                    }
                }
            }
        }
    }
}
