/*
 * Tracks the remote agents connected to a WCF duplex service, along with a versioned snapshot of
 * their database records. Each agent gets one RemoteAgentInstance. The stats map reaches it by its
 * Guid key, and while it has a session the session map reaches it by session id; both maps hold
 * the same object. AddOrUpdate binds a session's callback channel to an agent, Close unbinds it,
 * and AddOrUpdateOperationalStatsCache stamps refreshed records with a rising version that
 * GetOperationalStats filters on. Every map access happens under one lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Alrora.Integrator.Common;
using Alrora.Integrator.Entity;

namespace Alrora.Integrator
{
    public class RemoteAgentCache
    {
        private readonly object m_SyncRoot = new object();
        /// <summary>
        /// Maps session id to agent. A null session id is stored under the empty string, so only
        /// one sessionless agent can be reached here.
        /// </summary>
        private readonly Dictionary<string, RemoteAgentInstance> m_RemoteAgents = new Dictionary<string, RemoteAgentInstance>();
        /// <summary>
        /// Maps agent key to agent. Entries are never removed, so agents stay listed after their
        /// session closes.
        /// </summary>
        private readonly Dictionary<Guid, RemoteAgentInstance> m_OperationalStatsCache = new Dictionary<Guid, RemoteAgentInstance>();
        private long m_OperationalStatsVersion = 0;

        public void AddOrUpdate(RemoteAgent dbRemoteAgent, OperationContext opContext)
        {
            IRemoteAgent oldRemoteAgentProxy = null;

            lock (m_SyncRoot)
            {
                var sessionId = opContext.SessionId ?? string.Empty;
                RemoteAgentInstance remoteAgentInstance;
                // On first contact for this key, the instance is created and bound to the caller's
                // session, displacing any instance that session id already mapped to.
                if (!m_OperationalStatsCache.TryGetValue(dbRemoteAgent.RemoteAgentKey, out remoteAgentInstance))
                {
                    remoteAgentInstance = new RemoteAgentInstance(dbRemoteAgent);
                    m_OperationalStatsCache.Add(dbRemoteAgent.RemoteAgentKey, remoteAgentInstance);
                    remoteAgentInstance.RemoteAgentProxy = opContext.GetCallbackChannel<IRemoteAgent>();
                    remoteAgentInstance.SessionId = opContext.SessionId;
                    m_RemoteAgents.Remove(sessionId);
                    m_RemoteAgents.Add(sessionId, remoteAgentInstance);
                }
                else
                {
                    // Same agent on a new session, for example a reconnect from A to B: entry A is
                    // dropped, the new callback replaces the old one (the setter closes the old
                    // channel) and B is added. On the same session only the record is refreshed.
                    if (remoteAgentInstance.SessionId != opContext.SessionId)
                    {
                        // The old proxy is kept so it can be closed once more after the lock is
                        // released. It stays null when the session does not change, and that final
                        // close is then skipped.
                        oldRemoteAgentProxy = remoteAgentInstance.RemoteAgentProxy;
                        m_RemoteAgents.Remove(remoteAgentInstance.SessionId ?? string.Empty);
                        remoteAgentInstance.RemoteAgentProxy = opContext.GetCallbackChannel<IRemoteAgent>();
                        remoteAgentInstance.SessionId = opContext.SessionId;
                        m_RemoteAgents.Remove(sessionId);
                        m_RemoteAgents.Add(sessionId, remoteAgentInstance);
                    }

                    remoteAgentInstance.RemoteAgent = dbRemoteAgent;
                }
            }

            ((ICommunicationObject)oldRemoteAgentProxy)?.Close();
        }

        public void AddOrUpdateOperationalStatsCache(IEnumerable<RemoteAgent> remoteAgentInstallations)
        {
            lock (m_SyncRoot)
            {
                // Increment returns the new value, for example 3 after 2, and every agent in this
                // batch is stamped with it.
                var nextVersion = Interlocked.Increment(ref m_OperationalStatsVersion);

                foreach (var dbRemoteAgent in remoteAgentInstallations)
                {
                    RemoteAgentInstance remoteAgentInstance;
                    if (!m_OperationalStatsCache.TryGetValue(dbRemoteAgent.RemoteAgentKey, out remoteAgentInstance))
                    {
                        remoteAgentInstance = new RemoteAgentInstance(dbRemoteAgent);
                        m_OperationalStatsCache.Add(dbRemoteAgent.RemoteAgentKey, remoteAgentInstance);
                    }
                    else
                    {
                        remoteAgentInstance.RemoteAgent = dbRemoteAgent;
                    }

                    // Agents missing from this batch keep their older version, and agents added
                    // only by AddOrUpdate keep version 0.
                    remoteAgentInstance.Version = nextVersion;
                }
            }
        }

        internal RemoteAgentInstance TryGetRemoteAgentInstance(string sessionId)
        {
            lock (m_SyncRoot)
            {
                RemoteAgentInstance remoteAgentInstance;
                m_RemoteAgents.TryGetValue(sessionId ?? string.Empty, out remoteAgentInstance);
                return remoteAgentInstance;
            }
        }

        internal RemoteAgentInstance TryGetRemoteAgentInstance(Guid remoteAgentKey)
        {
            lock (m_SyncRoot)
            {
                RemoteAgentInstance remoteAgentInstance;
                m_OperationalStatsCache.TryGetValue(remoteAgentKey, out remoteAgentInstance);
                return remoteAgentInstance;
            }
        }

        /// <summary>
        /// Returns the agents stamped at or after requestedVersion and reports the current version.
        /// Example: batch 1 stamps X and Y, and batch 2 stamps only Y. Requesting 2 yields Y with
        /// version 2, while requesting 0 yields both.
        /// </summary>
        public List<RemoteAgent> GetOperationalStats(long requestedVersion, out long version)
        {
            lock (m_SyncRoot)
            {
                // Exchanging 0 for 0 leaves the counter unchanged, so this is an atomic read.
                version = Interlocked.CompareExchange(ref m_OperationalStatsVersion, 0L, 0L);
                return m_OperationalStatsCache
                    .Values
                    .Where(s => s.Version >= requestedVersion)
                    .Select(r => r.RemoteAgent)
                    .ToList();
            }
        }

        /// <summary>
        /// Unbinds the caller's session and closes its channel. The agent stays in the stats map
        /// with its last record and version.
        /// </summary>
        public void Close(OperationContext opContext)
        {
            lock (m_SyncRoot)
            {
                RemoteAgentInstance remoteAgentInstance;
                var sessionId = opContext.SessionId ?? string.Empty;
                if (m_RemoteAgents.TryGetValue(sessionId, out remoteAgentInstance))
                {
                    m_RemoteAgents.Remove(sessionId);
                    remoteAgentInstance.Close();
                }
            }
        }
    }

    internal class RemoteAgentInstance
    {
        public RemoteAgentInstance(RemoteAgent remoteAgent)
        {
            RemoteAgent = remoteAgent;
        }

        public RemoteAgent RemoteAgent { get; internal set; }

        public long Version { get; internal set; }

        public string SessionId { get; set; }

        public ICommunicationObject CommunicationObject => m_CommunicationObject;

        public IRemoteAgent RemoteAgentProxy
        {
            get { return m_RemoteAgentProxy; }
            // Assigning a different proxy first closes the current channel. The cast requires any
            // non-null value to implement ICommunicationObject.
            set
            {
                if (ReferenceEquals(m_RemoteAgentProxy, value))
                    return;

                Close();
                m_RemoteAgentProxy = value;
                m_CommunicationObject = (ICommunicationObject)value;
            }
        }

        public DateTime LastHeartbeatDateTime { get; set; }

        public override string ToString()
        {
            return $"{RemoteAgent} - SessionId = {SessionId}";
        }

        public void Close()
        {
            if (m_CommunicationObject == null)
                return;

            try
            {
                // A faulted channel is aborted, an open one gets a one-second graceful close, and
                // channels in other states are left alone. Errors are swallowed, so callers
                // holding the cache lock carry on.
                if (m_CommunicationObject.State == CommunicationState.Faulted)
                    m_CommunicationObject.Abort();
                else if (m_CommunicationObject.State == CommunicationState.Opened)
                    m_CommunicationObject.Close(TimeSpan.FromSeconds(1.0));
            }
            // ReSharper disable once EmptyGeneralCatchClause
            catch
            {
            }
        }

        private IRemoteAgent m_RemoteAgentProxy;
        private ICommunicationObject m_CommunicationObject;
    }
}
