// Stand-in for Microsoft.AspNet.SignalR.Core (Hub, HubCallerContext, GlobalHost, hub contexts, MapSignalR).
// Transport: long polling over plain HTTP under /signalr (connect, poll, abort); messages are JSON {H, M, A}.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using Microsoft.AspNet.SignalR.Hubs;
using Microsoft.Owin;

namespace Microsoft.AspNet.SignalR.Hubs
{
    public interface IHub
    {
        HubCallerContext Context { get; set; }
    }

    public class HubCallerContext
    {
        public HubCallerContext(string connectionId)
        {
            ConnectionId = connectionId;
        }

        public string ConnectionId { get; }
    }
}

namespace Microsoft.AspNet.SignalR
{
    public abstract class Hub : IHub
    {
        public HubCallerContext Context { get; set; }

        public virtual Task OnConnected() => Task.FromResult(0);

        public virtual Task OnDisconnected(bool stopCalled) => Task.FromResult(0);
    }

    public interface IHubContext
    {
        HubClients Clients { get; }
    }

    /// <summary>The clients of one hub; Client(id) returns a proxy whose method calls are sent to that client.</summary>
    public class HubClients
    {
        private readonly string _hubName;

        internal HubClients(string hubName) { _hubName = hubName; }

        public dynamic Client(string connectionId) => new ClientProxy(_hubName, connectionId);

        private sealed class ClientProxy : DynamicObject
        {
            private readonly string _hubName;
            private readonly string _connectionId;

            public ClientProxy(string hubName, string connectionId)
            {
                _hubName = hubName;
                _connectionId = connectionId;
            }

            public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
            {
                GlobalHost.Connections.Send(_connectionId, new Dictionary<string, object> { ["H"] = _hubName, ["M"] = binder.Name, ["A"] = args });
                result = Task.FromResult(0);
                return true;
            }
        }
    }

    public interface IConnectionManager
    {
        IHubContext GetHubContext<T>() where T : IHub;
    }

    public static class GlobalHost
    {
        internal static readonly ConnectionTable Connections = new ConnectionTable();

        public static IConnectionManager ConnectionManager { get; } = new DefaultConnectionManager();

        private sealed class DefaultConnectionManager : IConnectionManager
        {
            public IHubContext GetHubContext<T>() where T : IHub => new HubContext(typeof(T).Name);
        }

        private sealed class HubContext : IHubContext
        {
            public HubContext(string hubName) { Clients = new HubClients(hubName); }
            public HubClients Clients { get; }
        }
    }

    /// <summary>Open connections, each with its hub instance and its queue of messages not yet polled.</summary>
    internal sealed class ConnectionTable
    {
        private static readonly TimeSpan StaleAfter = TimeSpan.FromSeconds(60);
        private readonly ConcurrentDictionary<string, Connection> _connections = new ConcurrentDictionary<string, Connection>();
        private readonly Timer _sweep;

        public ConnectionTable()
        {
            _sweep = new Timer(_ => Sweep(), null, 15000, 15000);
        }

        internal sealed class Connection
        {
            public Hub Hub;
            public readonly ConcurrentQueue<object> Messages = new ConcurrentQueue<object>();
            public readonly SemaphoreSlim Signal = new SemaphoreSlim(0);
            public DateTime LastSeenUtc = DateTime.UtcNow;
        }

        public async Task<string> Connect(Type hubType)
        {
            var id = Guid.NewGuid().ToString();
            var hub = (Hub)Activator.CreateInstance(hubType);
            hub.Context = new HubCallerContext(id);
            _connections[id] = new Connection { Hub = hub };
            await hub.OnConnected();
            return id;
        }

        public void Send(string connectionId, object message)
        {
            if (connectionId != null && _connections.TryGetValue(connectionId, out var connection))
            {
                connection.Messages.Enqueue(message);
                connection.Signal.Release();
            }
        }

        /// <summary>Waits up to <paramref name="wait"/> for messages; null when the connection is unknown.</summary>
        public async Task<List<object>> Poll(string connectionId, TimeSpan wait)
        {
            if (connectionId == null || !_connections.TryGetValue(connectionId, out var connection))
                return null;
            connection.LastSeenUtc = DateTime.UtcNow;
            if (connection.Messages.IsEmpty)
                await connection.Signal.WaitAsync(wait);
            connection.LastSeenUtc = DateTime.UtcNow;
            var messages = new List<object>();
            while (connection.Messages.TryDequeue(out var message))
                messages.Add(message);
            return messages;
        }

        public Task Disconnect(string connectionId, bool stopCalled)
        {
            if (connectionId != null && _connections.TryRemove(connectionId, out var connection))
                return connection.Hub.OnDisconnected(stopCalled);
            return Task.FromResult(0);
        }

        private void Sweep()
        {
            foreach (var pair in _connections.Where(p => DateTime.UtcNow - p.Value.LastSeenUtc > StaleAfter).ToList())
                Disconnect(pair.Key, false);
        }
    }
}

namespace Owin
{
    using Microsoft.AspNet.SignalR;
    using AppFunc = Func<IDictionary<string, object>, Task>;

    public static class OwinExtensions
    {
        private static readonly PathString SignalRPath = new PathString("/signalr");

        /// <summary>Serves the hubs of the loaded assemblies under /signalr.</summary>
        public static IAppBuilder MapSignalR(this IAppBuilder app)
        {
            return app.Use(new Func<AppFunc, AppFunc>(next => async env =>
            {
                var context = new OwinContext(env);
                if (!context.Request.Path.StartsWithSegments(SignalRPath, out var rest))
                {
                    await next(env);
                    return;
                }
                var serializer = new JavaScriptSerializer();
                context.Response.ContentType = "application/json; charset=utf-8";
                switch (rest.Value)
                {
                    case "/connect":
                        var hubType = FindHub(context.Request.Query("hub"));
                        if (hubType == null)
                        {
                            context.Response.StatusCode = 404;
                            return;
                        }
                        var id = await GlobalHost.Connections.Connect(hubType);
                        await context.Response.WriteAsync(serializer.Serialize(new Dictionary<string, object> { ["ConnectionId"] = id }));
                        return;
                    case "/poll":
                        var messages = await GlobalHost.Connections.Poll(context.Request.Query("connectionId"), TimeSpan.FromSeconds(20));
                        if (messages == null)
                        {
                            context.Response.StatusCode = 404;
                            return;
                        }
                        await context.Response.WriteAsync(serializer.Serialize(messages));
                        return;
                    case "/abort":
                        await GlobalHost.Connections.Disconnect(context.Request.Query("connectionId"), true);
                        await context.Response.WriteAsync("{}");
                        return;
                    default:
                        context.Response.StatusCode = 404;
                        return;
                }
            }));
        }

        private static Type FindHub(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(a => { try { return a.GetExportedTypes(); } catch { return Type.EmptyTypes; } })
                .FirstOrDefault(t => typeof(Hub).IsAssignableFrom(t) && !t.IsAbstract && string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
