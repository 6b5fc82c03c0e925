using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using Alrora.Core;
using Alrora.Share.Logger;

namespace Alrora.Share
{
    /// <summary>
    /// The statistics clients connected to this server, by id; PushStatsToConnectedClients sends
    /// each one what changed since the version it last received, and drops clients whose push fails.
    /// </summary>
    public static class ClientCallbackManager
    {
        private static readonly ILogger Log = LogManager.GetLogger(typeof(ClientCallbackManager));
        private static readonly ConcurrentDictionary<string, IStatClient> Clients = new ConcurrentDictionary<string, IStatClient>();

        public static void RegisterClient(IStatClient client)
        {
            client.LastRegister = DateTime.UtcNow;
            Clients[client.ClientId] = client;
        }

        public static void UnregisterClient(string clientId)
        {
            IStatClient removed;
            Clients.TryRemove(clientId, out removed);
        }

        public static IStatClient GetClient(string clientId)
        {
            IStatClient client;
            return clientId != null && Clients.TryGetValue(clientId, out client) ? client : null;
        }

        /// <summary>The state argument is unused; it lets the method serve as a timer callback.</summary>
        public static void PushStatsToConnectedClients(object state)
        {
            foreach (var client in Clients.Values.ToList())
            {
                client.PushStatistics(null).ContinueWith(t =>
                {
                    Log.WarnFormat(5631, "Pushing statistics to client {0} failed; it is disconnected: {1}", client.ClientId, t.Exception.GetExceptionChain(false));
                    UnregisterClient(client.ClientId);
                }, TaskContinuationOptions.OnlyOnFaulted);
            }
        }
    }

    /// <summary>
    /// A WPF client connected over WCF: statistics go to its callback channel as protobuf bytes.
    /// </summary>
    public class WpfClient : IStatClient
    {
        private readonly IClientCallback m_Callback;
        private readonly Func<long, OperationalStatus> m_GetStatus;
        private readonly Guid? m_InstanceKey;

        /// <summary>A client of a remote server's statistics, which this server relays.</summary>
        public WpfClient(OperationContext context, RemoteEldetor remoteEldetor, long statisticsVersion)
            : this(context, version => remoteEldetor.StatisticsManager.GetOperationalStatus(version), statisticsVersion)
        {
            m_InstanceKey = remoteEldetor.InstanceKey;
        }

        public WpfClient(OperationContext context, Func<long, OperationalStatus> getOperationalStatus, long statisticsVersion)
        {
            ClientId = context.SessionId;
            m_Callback = context.GetCallbackChannel<IClientCallback>();
            m_GetStatus = getOperationalStatus;
            StatsVersion = statisticsVersion;
        }

        public string ClientId { get; private set; }

        public DateTime LastRegister { get; set; }

        public bool IsSignalR => false;

        /// <summary>The statistics version the client has received.</summary>
        public long StatsVersion { get; set; }

        public async Task PushStatistics(Dictionary<Guid, Dictionary<long, TempStatsCache>> cache)
        {
            var status = m_GetStatus(StatsVersion);
            await m_Callback.UpdateStatisticsAsync(new UpdateStatisticsRequest(m_InstanceKey, Serialization.ProtoSerialize(status)));
            StatsVersion = status.Version;
        }

        public void Register(IStatClient client)
        {
            LastRegister = DateTime.UtcNow;
        }
    }

    /// <summary>
    /// A browser dashboard connected over SignalR: the statistics of each server are sent as JSON.
    /// </summary>
    public class HttpDashboard : IStatClient
    {
        private readonly ConcurrentDictionary<Guid, RemoteEldetor> m_Servers;
        private readonly Action<string, string> m_Send;
        private readonly ConcurrentDictionary<Guid, long> m_Versions = new ConcurrentDictionary<Guid, long>();

        public HttpDashboard(string connectionId, ConcurrentDictionary<Guid, RemoteEldetor> servers, Action<string, string> send)
        {
            ClientId = connectionId;
            m_Servers = servers;
            m_Send = send;
        }

        public string ClientId { get; private set; }

        public DateTime LastRegister { get; set; }

        public bool IsSignalR => true;

        public Task PushStatistics(Dictionary<Guid, Dictionary<long, TempStatsCache>> cache)
        {
            return Task.Run(() =>
            {
                foreach (var server in m_Servers)
                {
                    long newVersion;
                    var json = server.Value.GetStatisticsJson(m_Versions.GetOrAdd(server.Key, 0), out newVersion);
                    m_Send(ClientId, json);
                    m_Versions[server.Key] = newVersion;
                }
            });
        }

        public void Register(IStatClient client)
        {
            LastRegister = DateTime.UtcNow;
        }
    }

    /// <summary>
    /// A WPF dashboard connected over WCF: the statistics of each server of this one are sent to its
    /// callback channel, each as protobuf bytes with the server's instance key.
    /// </summary>
    public class WpfDashboard : IStatClient
    {
        private readonly IClientCallback m_Callback;
        private readonly ConcurrentDictionary<Guid, RemoteEldetor> m_Servers;
        private readonly ConcurrentDictionary<Guid, long> m_Versions = new ConcurrentDictionary<Guid, long>();

        public WpfDashboard(OperationContext context, ConcurrentDictionary<Guid, RemoteEldetor> servers)
        {
            ClientId = context.SessionId;
            m_Callback = context.GetCallbackChannel<IClientCallback>();
            m_Servers = servers;
        }

        public string ClientId { get; private set; }

        public DateTime LastRegister { get; set; }

        public bool IsSignalR => false;

        public async Task PushStatistics(Dictionary<Guid, Dictionary<long, TempStatsCache>> cache)
        {
            foreach (var server in m_Servers)
            {
                long newVersion;
                var bytes = server.Value.GetStatisticsBytes(m_Versions.GetOrAdd(server.Key, 0), out newVersion);
                await m_Callback.UpdateStatisticsAsync(new UpdateStatisticsRequest(server.Key, bytes));
                m_Versions[server.Key] = newVersion;
            }
        }

        public void Register(IStatClient client)
        {
            LastRegister = DateTime.UtcNow;
        }
    }
}
