using System;
using System.Collections.Generic;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.Core.Objects;
using System.Linq;
using System.Threading.Tasks;
using Alrora.Core;
using Alrora.DataLayer.Tests;
using Alrora.RemoteAgent.Common;
using Alrora.RemoteAgent.Entity;
using Xunit;
using QueueMessageRequest = Alrora.RemoteAgent.Common.QueueMessageRequest;
using QueueMessageResponse = Alrora.RemoteAgent.Common.QueueMessageResponse;

namespace Alrora.RemoteAgent.Hub.Tests
{
    public class HubServiceTests
    {
        // Nothing listens on port 1 of this machine; the model checks below never connect.
        private const string EntityConnectionString =
            "metadata=res://Alrora.RemoteAgent.Hub/Model.csdl|res://Alrora.RemoteAgent.Hub/Model.ssdl|res://Alrora.RemoteAgent.Hub/Model.msl;" +
            "provider=System.Data.SqlClient;provider connection string=\"Data Source=127.0.0.1,1;Initial Catalog=ELDETOR_AdvancedServices;Connect Timeout=3\"";

        [Fact]
        public async Task QueueMessageAndInvokeMethodGoThroughTheRegistrationAndNoOpAnswers()
        {
            var registration = new Registration();
            var hub = new HubService(registration, null);
            var message = new ExternalMessage { SourceChannelKey = Guid.NewGuid() };

            await hub.QueueMessageAsync(new QueueMessageRequest(message));
            var invoke = new InvokeMethodRequest(Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), "Ping", new List<Common.Parameter>());
            var response = await hub.InvokeAsyncMethod(invoke);
            await hub.NoOpAsync();

            Assert.Same(message, registration.Queued);
            Assert.Same(invoke, registration.Invoked);
            Assert.Equal("pong", response.SerializedResponse);
        }

        [Fact]
        public async Task RouteCacheAsksOnceUntilFlushedAndDoesNotKeepAMissingRoute()
        {
            var known = Guid.NewGuid();
            var asked = new List<Guid>();
            var cache = new RouteCache(key =>
            {
                asked.Add(key);
                return Task.FromResult(key == known ? new Route { RemoteAgentChannelKey = key } : null);
            });

            Assert.Equal(known, (await cache.FindRemoteAgentToDataCenterRouteAsync(known)).RemoteAgentChannelKey);
            await cache.FindRemoteAgentToDataCenterRouteAsync(known);
            Assert.Null(await cache.FindDataCenterToRemoteAgentRouteAsync(Guid.Empty));
            Assert.Null(await cache.FindDataCenterToRemoteAgentRouteAsync(Guid.Empty));
            cache.FlushRoute(known);
            await cache.FindRemoteAgentToDataCenterRouteAsync(known);

            Assert.Equal(new[] { known, Guid.Empty, Guid.Empty, known }, asked);
        }

        [Fact]
        public void EmbeddedModelLoadsAndMapsOntoTheEntityClasses()
        {
            ModelCheck.AssertModelMapsOntoContext(EntityConnectionString, typeof(AdvancedServiceContext));
        }

        [Fact]
        public void HubServiceQueriesOverTheNavigationsTranslateToSql()
        {
            using (var context = new ObjectContext(new EntityConnection(EntityConnectionString)) { DefaultContainerName = "AdvancedServiceContext" })
            {
                var key = Guid.NewGuid();
                var detail = context.CreateObjectSet<Entity.RemoteAgent>("RemoteAgents")
                    .Include("Contacts").Include("Hub").Include("Channels").Include("RemoteAgentStatus")
                    .Where(r => r.RemoteAgentKey == key);
                var routes = context.CreateObjectSet<Route>("Routes").Where(r => r.Channel.RemoteAgentKey == key);
                var channels = context.CreateObjectSet<Channel>("Channels").Include("ChannelConfiguration").Where(c => c.ChannelKey == key);

                Assert.Contains("[dbo].[Contact]", ((ObjectQuery)detail).ToTraceString());
                Assert.Contains("[dbo].[RemoteAgentStatus]", ((ObjectQuery)detail).ToTraceString());
                Assert.Contains("[dbo].[Channel]", ((ObjectQuery)routes).ToTraceString());
                Assert.Contains("[dbo].[ChannelConfiguration]", ((ObjectQuery)channels).ToTraceString());
            }
        }

        private class Registration : IRemoteAgentRegistration
        {
            public ExternalMessage Queued;
            public InvokeMethodRequest Invoked;

            public Task<QueueMessageResponse> QueueMessageToRemoteAgentAsync(ExternalMessage message)
            {
                Queued = message;
                return Task.FromResult(new QueueMessageResponse());
            }

            public Task<InvokeMethodResponse> InvokeAsyncMethod(InvokeMethodRequest request)
            {
                Invoked = request;
                return Task.FromResult(new InvokeMethodResponse(typeof(string), "pong"));
            }

            public InvokeMethodResponse InvokeMethod(InvokeMethodRequest request) => throw new NotSupportedException();
            public Task<RegisterResponse> RegisterRemoteAgentAsync(RegisterRequest request) => throw new NotSupportedException();
            public Task<UnregisterResponse> UnregisterRemoteAgentAsync(UnregisterRequest request) => throw new NotSupportedException();
            public Task<QueueMessageResponse> QueueMessageAsync(QueueMessageRequest request) => throw new NotSupportedException();
            public Task<PushStatusResponse> PushStatusAsync(PushStatusRequest request) => throw new NotSupportedException();
            public Task<UpdateChannelResponse> UpdateChannelAsync(UpdateChannelRequest request) => throw new NotSupportedException();
            public void FlushRoute(Guid sourceChannelKey) => throw new NotSupportedException();
        }
    }
}
