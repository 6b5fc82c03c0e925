/*
 * Runs the single, concurrently called WCF service through which remote agents register, push
 * heartbeats, alerts and channel statistics, and queue messages to the data center, and through
 * which the data center forwards calls to a connected agent. RegisterRemoteAgentAsync upserts the
 * agent's RemoteAgent row and stores it in m_RemoteAgentCache with the caller's OperationContext.
 * Most later calls find the agent in that cache by session id or remote agent key and require its
 * communication object to be Opened, so a session must register first. Message routing goes
 * through m_RouteCache, whose loader reads the Routes table by source channel key and direction.
 * When applied as a service behavior, the class also turns exceptions into faults that carry the
 * exception chain.
 */
namespace Alrora.Integrator
{
    #region Using Directives

    using System;
    using System.Collections.ObjectModel;
    using System.Data.Entity;
    using System.Data.SqlClient;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Description;
    using System.ServiceModel.Dispatcher;
    using System.Text;
    using Common;
    using Alrora.Core;
    using Alrora.Share.ServiceInterface;
    using Entity;
    using Share.Logger;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    #endregion

    /// <summary>
    /// Single instance with Multiple concurrency means one object serves every call at the same
    /// time, so the fields below, such as m_LastRowversion and m_ExternalQueueService, are shared
    /// by all concurrent calls.
    /// </summary>
    [ServiceBehavior(
          InstanceContextMode = InstanceContextMode.Single,
          ConcurrencyMode = ConcurrencyMode.Multiple,
          MaxItemsInObjectGraph = Int32.MaxValue,
          UseSynchronizationContext = false,
          AutomaticSessionShutdown = true,
          AddressFilterMode = AddressFilterMode.Any)]
    public class RemoteAgentRegistration : IRemoteAgentRegistration, IServiceBehavior, IErrorHandler
    {
        #region Members

        private static readonly ILogger Logger = LogManager.GetLogger("RemoteAgentRegistration");
        /// <summary>
        /// Filled lazily by the loader delegate built in the constructor; FlushRoute evicts entries
        /// so they reload from the database.
        /// </summary>
        private readonly RouteCache m_RouteCache;
        /// <summary>
        /// Maps both session ids and remote agent keys to the connected RemoteAgentInstance; an
        /// entry is added by registration and closed by unregistration.
        /// </summary>
        private readonly RemoteAgentCache m_RemoteAgentCache = new RemoteAgentCache();
        /// <summary>
        /// Resolved from ServiceProvider on the first QueueMessageToDataCenterAsync call rather
        /// than at construction.
        /// </summary>
        private IExternalQueue m_ExternalQueueService;
        /// <summary>
        /// Lower bound passed to RefreshStats' query while no rowversion has been seen yet.
        /// </summary>
        public static readonly byte[] EmptyRowversion = new byte[0];
        /// <summary>
        /// Highest RemoteAgent rowversion read so far; RefreshStats only fetches rows newer than
        /// this.
        /// </summary>
        private byte[] m_LastRowversion;

        #endregion

        #region Private Constants

        /// <summary>
        /// Base of the location lookup used by UpdateLocation; the agent's IP address is appended
        /// as the final query value, and the reply is read as XML.
        /// </summary>
        private const string URI = "http://www.infosniper.net/xml.php?k=YOUR_API_KEY&ip_address=";

        #endregion

        #region Constructor

        public RemoteAgentRegistration()
        {
            // The loader receives a channel key and a direction and returns the matching Route, or
            // null when there is none; callers turn null into an exception.
            m_RouteCache = new RouteCache(async (Guid sourceChannelKey, RouteDirection routeDirection) =>
            {
                // Each lookup opens and disposes its own context, so loaded routes are detached
                // objects held only by the cache.
                using (var context = GetContext())
                {
                    // Which end of the route are we looking for?
                    if (routeDirection == RouteDirection.DataCenterToRemoteAgent)
                    {
                        // Where we know the source (i.e. at the SELECT), but we want to know about the destinations, so we can 
                        // -- FORWARD the select to the relevant remote agent.
                        var routeToRemoteAgent = await context.Routes.Include(r => r.Channel).FirstOrDefaultAsync(r => r.AlroraChannelKey == sourceChannelKey);
                        // for routes to remote agent, we need the remote agent key as well as the route's destination channel key
                        if (routeToRemoteAgent==null || routeToRemoteAgent.Channel==null)
                        {
                            // A missing route and a route with no channel both log and return
                            // null.
                            Logger.ErrorFormat(5749, "Could not find a route for AlroraChannelKey {0}", sourceChannelKey);
                            return null;
                        }
                        // The route is loaded with Include because GetContext disables lazy
                        // loading; copying the channel's agent key onto the route lets
                        // QueueMessageToRemoteAgentAsync pick the agent to forward to.
                        routeToRemoteAgent.RemoteAgentKey = routeToRemoteAgent.Channel.RemoteAgentKey;
                        return routeToRemoteAgent;
                    }
                    else
                    {
                        // Where we know the desination (e.g. in an INSERT), but we want to know about the sources, so that we can 
                        // -- FORWARD on the Insert-ed message to the remote agents
                        return await context.Routes.FirstOrDefaultAsync(r => r.RemoteAgentChannelKey == sourceChannelKey);
                    }
                }
            });
        }

        /// <summary>
        /// The ServiceHost associated with RemoteAgentRegistration
        /// </summary>
        public ServiceHost ServiceHost { get; set; }

        #endregion

        /// <summary>
        /// Registration is an upsert keyed on InstallationKey and thumbprint; the session id of the
        /// calling channel is what later calls use to find this agent.
        /// </summary>
        public async Task<RegisterResponse> RegisterRemoteAgentAsync(RegisterRequest request)
        {
            // Both keys are required because they drive the row lookup below.
            if (request.InstallationKey == Guid.Empty)
                throw new ArgumentException("RegisterRemoteAgentAsync: InstallationKey cannot be Guid.Empty");
            if (request.InstallationThumbrintKey == Guid.Empty)
                throw new ArgumentException("RegisterRemoteAgentAsync: InstallationThumbrintKey cannot be Guid.Empty");

            // A session is required because the cache binds the agent to this OperationContext and
            // later calls resolve it by SessionId.
            var opContext = OperationContext.Current;
            if (GetSessionKey(opContext) == null)
                throw new Exception("OperationContext or session id is empty.");

            // The caller's address is optional; if the property is missing or the lookup throws,
            // fromAddress stays null and IPAddress is saved as an empty string.
            RemoteEndpointMessageProperty fromAddress = null;
            try
            {
                if (opContext.IncomingMessageProperties != null)
                {
                    fromAddress = (RemoteEndpointMessageProperty)opContext.IncomingMessageProperties[RemoteEndpointMessageProperty.Name];
                }
                // Ignore errors -- it's just useful information
            }
            catch
            {
            }
            Logger.InfoFormat("Received Remote Integrator registration request from {0}, {1}",request.InstallationKey,request.MachineName);
            try
            {
                using (var context = GetContext())
                {
                    // One timestamp is used for both CreatedDateTime and LastConnectionDateTime so
                    // a new row records the same moment in both.
                    var now = DateTime.UtcNow;
                    // First, find the remote agent with the sent key.
                    var dbRemoteAgent = await context.RemoteAgents.Where(r => r.InstallationKey == request.InstallationKey &&
                                                                               r.InstallationThumbprint == request.InstallationThumbrintKey).FirstOrDefaultAsync();
                    // Second try: a row with this InstallationKey whose thumbprint is still null
                    // is claimed by writing the sent thumbprint into it. If the only row for the
                    // key has a different, non-null thumbprint, neither query matches and a new
                    // row with the same InstallationKey is created.
                    if (dbRemoteAgent == null)
                    {
                        // Try to find one with a null certificate
                        dbRemoteAgent = await context.RemoteAgents.Where(r => r.InstallationKey == request.InstallationKey &&
                                                                               r.InstallationThumbprint == null).FirstOrDefaultAsync();
                        if (dbRemoteAgent == null)
                        {
                            // SiteName falls back to MachineName when the agent sends none.
                            dbRemoteAgent = new RemoteAgent
                            {
                                RemoteAgentKey = Guid.NewGuid(),
                                SiteName = request.SiteName ?? request.MachineName,
                                InstallationKey = request.InstallationKey,
                                InstallationThumbprint = request.InstallationThumbrintKey,
                                CreatedByUser = "SYSTEM",
                                CreatedDateTime = now,
                                HubKey = request.HubKey,
                                Keywords = ""
                            };
                            context.RemoteAgents.Add(dbRemoteAgent);
                        }
                        // Runs for both the claimed row and the new one, so after this block the
                        // row always carries the sent thumbprint.
                        dbRemoteAgent.InstallationThumbprint = request.InstallationThumbrintKey;
                    }
                    // These fields are refreshed on every registration, and IsDeleted is reset so
                    // a soft-deleted agent is brought back when it registers again.
                    dbRemoteAgent.MachineName = request.MachineName;
                    dbRemoteAgent.SoftwareVersion = request.SoftwareVersion;
                    dbRemoteAgent.IPAddress = fromAddress != null ? fromAddress.Address : string.Empty;
                    dbRemoteAgent.RemoteDateTimeOffset = request.RemoteDateTimeOffset;
                    dbRemoteAgent.IsDeleted = false;

                    // Update last connection datetime
                    dbRemoteAgent.LastConnectionDateTime = now;

                    if (fromAddress != null)
                    {
                        dbRemoteAgent.IPAddress = fromAddress.Address;
                    }
                    // The location is looked up only while City is null; a failed lookup leaves
                    // City null, so the next registration tries again. The call blocks on an HTTP
                    // request inside this handler.
                    if (dbRemoteAgent.City == null)
                    {
                        UpdateLocation(dbRemoteAgent);
                    }

                    // Saving before caching means the cached agent carries its persisted key.
                    await context.SaveChangesAsync();

                    // From here on this session id and the agent key both resolve to this agent
                    // through the cache.
                    m_RemoteAgentCache.AddOrUpdate(dbRemoteAgent,opContext);

                    // The agent learns its key and whether it is authorized; unauthorized agents
                    // are rejected by GetAuthorizedRemoteAgentInstance and get no channels from
                    // GetRemoteAgentDefinitionAsync.
                    return new RegisterResponse(dbRemoteAgent.RemoteAgentKey, dbRemoteAgent.IsAuthorized);
                }
            }
            catch (Exception ex)
            {
                // Rethrowing lets ProvideFault send the exception chain back to the agent as a
                // fault.
                Logger.ErrorFormat(5682, "Error Registering Remote Integrator {0}", ex.GetExceptionChain());
                throw;
            }
        }

        public Task<UnregisterResponse> UnregisterRemoteAgentAsync(UnregisterRequest request)
        {
            return Task.Run<UnregisterResponse>(() =>
            {
                // Asks the cache to close the entry tied to the current operation context.
                m_RemoteAgentCache.Close(OperationContext.Current);
                return new UnregisterResponse();
            });
        }

        public GetOperationalStatusResponse GetOperationalStatusAsync(GetOperationalStatusRequest request)
        {
            long status;
            // The cache builds the list from the caller's version and also supplies the status
            // value returned with it.
            var remoteAgents = m_RemoteAgentCache.GetOperationalStats(request.Version,out status);
            return new GetOperationalStatusResponse(status, remoteAgents);
        }

        /// <summary>
        /// Incremental refresh: rows come back in ascending rowversion order, so the last row holds
        /// the highest value and becomes the next lower bound; with no new rows the bound is
        /// unchanged and the cache receives an empty list.
        /// </summary>
        public async Task RefreshStats(AdvancedServiceContext context)
        {
            // Retrieve new remoteagent items
            var remoteAgents = await context.Database.SqlQuery<RemoteAgent>("SELECT * FROM RemoteAgent WHERE Rowversion > {0} order by RowVersion", m_LastRowversion ?? EmptyRowversion).ToListAsync();

            // Update rowcount from last record retrieved
            var remoteAgent = remoteAgents.LastOrDefault();
            if (remoteAgent != null)
            {
                m_LastRowversion = remoteAgent.Rowversion;
            }
            // Add or update cache
            m_RemoteAgentCache.AddOrUpdateOperationalStatsCache(remoteAgents);
        }

        public async Task<QueueMessageResponse> QueueMessageToDataCenterAsync(QueueMessageRequest request)
        {
            // The call only validates: GetAuthorizedRemoteAgentInstance throws unless the session
            // belongs to an open, authorized, not deleted agent with a thumbprint, and its return
            // value is not used.
            var opContext = OperationContext.Current;
            // Validate that it's one of our remote agents making this call
            GetAuthorizedRemoteAgentInstance(opContext.SessionId);

            // The route found for the message's source channel supplies the queue the message is
            // stamped with before it is handed to the external queue service.
            var route = await m_RouteCache.FindRemoteAgentToDataCenterRouteAsync(request.Message.SourceChannelKey);
            if (route==null) throw new Exception(string.Format("No route record found with target channel key '{0}' and Remote Integrator key '{1}'.",request.Message.SourceChannelKey,request.RemoteAgentKey));
            request.Message.QueueKey = route.DestinationQueueKey;
            if (m_ExternalQueueService == null)
                m_ExternalQueueService = ServiceProvider.GetInstance<IExternalQueue>();
            await m_ExternalQueueService.InternalQueueMessageAsync(request.Message,opContext);
            return new QueueMessageResponse();
        }

        /// <summary>
        /// Handles the agent's periodic status push: alerts are inserted, channel statistics are
        /// written through stored procedures, and the heartbeat is recorded either by that batch or
        /// by a direct update.
        /// </summary>
        public async Task<PushStatusResponse> PushStatusAsync(PushStatusRequest request)
        {
            using (var dbContext = GetContext())
            {
                var response = new PushStatusResponse();
                // Validate the guid has been registered
                var ra = m_RemoteAgentCache.TryGetRemoteAgentInstance(OperationContext.Current.SessionId);
                // An unknown session or a closed channel does not throw; MustReRegister tells the
                // agent to call RegisterRemoteAgentAsync again.
                if (ra == null || ra.CommunicationObject == null || ra.CommunicationObject.State != CommunicationState.Opened)
                {
                    response.MustReRegister = true;
                    return response;
                }
                var heartbeatUpdated = false;
                var stats = request.GetStatistics();
                if (stats != null)
                {
                    if (stats.Alerts != null && stats.Alerts.Count > 0)
                    {
                        foreach (var alert in stats.Alerts)
                        {
                            dbContext.Alerts.Add(new Alert{
                                RemoteAgentKey = ra.RemoteAgent.RemoteAgentKey, 
                                ChannelKey = alert.ChannelKey, 
                                DeviceKey = alert.DeviceKey, 
                                EventId = alert.EventId, 
                                EventSeverity = alert.EventSeverity, 
                                AlertText = alert.AlertText, 
                                EventDateTime = alert.EventDateTime,
                                CreatedDateTime = DateTime.UtcNow
                            });
                        }
                        // All alerts in the push are saved together in one SaveChanges.
                        await dbContext.SaveChangesAsync();
                    }

                    if (stats.ChannelStatistics != null && stats.ChannelStatistics.Count > 0)
                    {
                        // When channel statistics are sent, UpdateRemoteAgentFromChannels at the
                        // end of the batch is taken to record the heartbeat, so the plain UPDATE
                        // below is skipped.
                        heartbeatUpdated = true;
                        // One command text holds an UpdateChannelStatus call per channel and every
                        // value is passed as a numbered parameter. With two channels that both
                        // have versions, the channels use @p0 to @p19 (ten each) and the final
                        // call uses @p20 to @p22; a channel with no version uses nine, because its
                        // version is written as a literal null.
                        var sqlBuilder = new StringBuilder();
                        var parameters = new List<SqlParameter>();
                        foreach (var channelStat in stats.ChannelStatistics)
                        {
                            // The agent key is added again as a new parameter for each channel
                            // rather than reusing one.
                            sqlBuilder.AppendFormat("exec UpdateChannelStatus @RemoteAgentKey = {0}", AddSqlParameter(parameters, ra.RemoteAgent.RemoteAgentKey));
                            sqlBuilder.AppendFormat(",@ChannelKey = {0}", AddSqlParameter(parameters, channelStat.ChannelKey));
                            sqlBuilder.Append(",@ConfigurationKeyAtRemoteAgent = ");
                            if (channelStat.ChannelVersion.HasValue)
                            {
                                sqlBuilder.Append(AddSqlParameter(parameters, Convert.ToString(channelStat.ChannelVersion)));
                            }
                            else
                            {
                                sqlBuilder.Append("null");
                            }
                            sqlBuilder.AppendFormat(",@ActualStateTypeCode = {0}", AddSqlParameter(parameters, Convert.ToString(channelStat.ActualState)));
                            sqlBuilder.AppendFormat(",@Queued = {0}", AddSqlParameter(parameters, channelStat.Queued));
                            sqlBuilder.AppendFormat(",@Processed = {0}", AddSqlParameter(parameters, channelStat.Processed));
                            sqlBuilder.AppendFormat(",@Errored = {0}", AddSqlParameter(parameters, channelStat.Errored));
                            // Missing dates come back null from GetSqlDateTimeValue and are sent
                            // as DBNull.
                            sqlBuilder.AppendFormat(",@LastQueuedDateTime = {0}", AddSqlParameter(parameters, GetSqlDateTimeValue(channelStat.LastQueuedDateTime)));
                            sqlBuilder.AppendFormat(",@LastProcessedDateTime = {0}", AddSqlParameter(parameters, GetSqlDateTimeValue(channelStat.LastProcessedDateTime)));
                            sqlBuilder.AppendFormat(",@LastErroredDateTime = {0}\n\n", AddSqlParameter(parameters, GetSqlDateTimeValue(channelStat.LastErroredDateTime)));
                        }
                        // The offset is formatted with the invariant culture, including hundredths
                        // of a second and the zone offset, so the text does not depend on the
                        // server's culture.
                        sqlBuilder.AppendFormat("exec UpdateRemoteAgentFromChannels {0}, {1}, {2}", AddSqlParameter(parameters, ra.RemoteAgent.RemoteAgentKey), AddSqlParameter(parameters, request.LastStatsReceiveRateInBytesPerSecond), 
                            AddSqlParameter(parameters, request.RemoteDateTimeOffset.ToString("yyyy-MM-dd HH:mm:ss.ff zzz", CultureInfo.InvariantCulture)));

                        await dbContext.Database.ExecuteSqlCommandAsync(sqlBuilder.ToString(), parameters.ToArray());
                    }
                }
                if (!heartbeatUpdated)
                {
                    // Without channel statistics only the heartbeat time and remote offset are
                    // updated; the {0} and {1} placeholders become parameters in Entity
                    // Framework's ExecuteSqlCommandAsync.
                    await dbContext.Database.ExecuteSqlCommandAsync("UPDATE RemoteAgent SET LastHeartbeatDateTime = SYSUTCDATETIME(), RemoteDateTimeOffset = {0} WHERE RemoteAgentKey = {1}",
                        request.RemoteDateTimeOffset, ra.RemoteAgent.RemoteAgentKey);
                }
                return new PushStatusResponse();
            }
        }

        /// <summary>
        /// Null stays null; otherwise the value is cut to whole seconds.
        /// </summary>
        private string GetSqlDateTimeValue(DateTime? dateTime)
        {
            if (!dateTime.HasValue)
            {
                return null;
            }
            return dateTime.Value.ToString("yyyy-MM-dd HH:mm:ss");
        }

        private static string AddSqlParameter(List<SqlParameter> parameters, object value)
        {
            var name = "@p" + parameters.Count.ToString(CultureInfo.InvariantCulture);
            parameters.Add(new SqlParameter(name, value ?? DBNull.Value));
            return name;
        }

        /// <summary>
        /// The next lookup for this channel reloads the route from the database.
        /// </summary>
        public void FlushRoute(Guid sourceChannelKey)
        {
            m_RouteCache.FlushRoute(sourceChannelKey);
        }

        /// <summary>
        /// Forwards a data center message to the agent that owns the route's destination channel;
        /// the loader set route.RemoteAgentKey, and GetRemoteAgentInstanceByKey throws if that
        /// agent is not connected.
        /// </summary>
        public async Task<QueueMessageResponse> QueueMessageToRemoteAgentAsync(Alrora.Core.ExternalMessage message)
        {
            var route = await m_RouteCache.FindDataCenterToRemoteAgentRouteAsync(message.SourceChannelKey);
            if (route == null) 
                throw new Exception(string.Format("No route record found with target channel key '{0}'.", message.SourceChannelKey));
            message.QueueKey = route.DestinationQueueKey;

            var request = new Alrora.Core.QueueMessageRequest(message, route.RemoteAgentKey);
            return await GetRemoteAgentInstanceByKey(route.RemoteAgentKey).RemoteAgentProxy.QueueMessageAsync(request);
        }

        /// <summary>
        /// Pass-through: the agent is resolved by key and must have an open channel, or the lookup
        /// throws.
        /// </summary>
        public Task<UpdateSoftwareResponse> UpdateRemoteAgentSoftwareAsync(UpdateSoftwareRequest request)
        {
            return GetRemoteAgentInstanceByKey(request.RemoteAgentKey).RemoteAgentProxy.UpdateSoftwareAsync(request);
        }

        public Task<GetSystemInformationResponse> GetRemoteAgentStatusAsync(GetSystemInformationRequest request)
        {
            return GetRemoteAgentInstanceByKey(request.RemoteAgentKey).RemoteAgentProxy.GetSystemInformationAsync(request);
        }

        /// <summary>
        /// Lookup by agent key that throws for an unknown key or a channel that is not Opened, so
        /// callers never receive null.
        /// </summary>
        internal RemoteAgentInstance GetRemoteAgentInstanceByKey(Guid remoteAgentKey)
        {
            var instance = m_RemoteAgentCache.TryGetRemoteAgentInstance(remoteAgentKey);
            if (instance == null)
                throw new Exception(string.Format("GetRemoteAgentInstanceByKey - Unknown remoteAgentKey {0}", remoteAgentKey));
            if (instance.CommunicationObject == null || instance.CommunicationObject.State != CommunicationState.Opened)
            {
                throw new Exception(string.Format("GetRemoteAgentInstanceByKey - A communications channel could not be established with Remote Integrator {0}, key = {1}", instance.RemoteAgent.SiteName, instance.RemoteAgent.RemoteAgentKey));
            }
            return instance;
        }

        /// <summary>
        /// Same checks as the key lookup, but keyed by the calling session id.
        /// </summary>
        internal RemoteAgentInstance GetRemoteAgentInstanceBySessionId(string sessionId)
        {
            // Find it
            var instance = m_RemoteAgentCache.TryGetRemoteAgentInstance(sessionId);
            if (instance == null)
                throw new Exception(string.Format("GetRemoteAgentInstanceBySessionId - Unknown session id {0}", sessionId));
            if (instance.CommunicationObject == null || instance.CommunicationObject.State != CommunicationState.Opened)
            {
                throw new Exception(string.Format("GetRemoteAgentInstanceBySessionId - A communications channel could not be established with Remote Integrator {0}, key = {1}", instance.RemoteAgent.SiteName, instance.RemoteAgent.RemoteAgentKey));
            }
            return instance;
        }

        /// <summary>
        /// Adds authorization to the session lookup: the agent must be authorized, not deleted and
        /// have a thumbprint.
        /// </summary>
        internal RemoteAgentInstance GetAuthorizedRemoteAgentInstance(string sessionId)
        {
            // Find it
            var instance = m_RemoteAgentCache.TryGetRemoteAgentInstance(sessionId);
            if (instance == null) 
                throw new Exception(string.Format("GetAuthorizedRemoteAgentInstance - Unknown session id {0}", sessionId));
            if (instance.CommunicationObject == null || instance.CommunicationObject.State != CommunicationState.Opened)
            {
                throw new Exception(string.Format("GetAuthorizedRemoteAgentInstance - A communications channel could not be established with Remote Integrator {0}, key = {1}", instance.RemoteAgent.SiteName, instance.RemoteAgent.RemoteAgentKey));
            }
            if (!instance.RemoteAgent.IsAuthorized || instance.RemoteAgent.IsDeleted || instance.RemoteAgent.InstallationThumbprint == null)
            {
                throw new Exception(string.Format("GetAuthorizedRemoteAgentInstance - session id {0} is not authorized for this call", sessionId));
            }
            return instance;
        }

        public Task<SaveChannelResponse> SaveChannelToRemoteAsync(SaveChannelRequest request)
        {
            // Unlike the other forwarders, this reads the cache directly and does not go through
            // the open-channel check.
            var remoteAgentInstance = m_RemoteAgentCache.TryGetRemoteAgentInstance(request.RemoteAgentKey);
            return remoteAgentInstance.RemoteAgentProxy.SaveChannelToRemoteAsync(request);
        }

        public async Task<Common.ServiceInterface.GetChannelFromDataCenterResponse> GetChannelFromDataCenterAsync(GetChannelFromDataCenterRequest request)
        {
            using (var context = GetContext())
            {
                // ChannelConfiguration is included explicitly because GetContext turns lazy
                // loading off.
                var channel = await context.Channels.Include(c => c.ChannelConfiguration).FirstOrDefaultAsync(c => c.ChannelKey == request.ChannelKey);
                if (channel == null)
                {
                    throw new Exception(string.Format("Channel with key='{0}' does not exist",request.ChannelKey));
                }
                return new Common.ServiceInterface.GetChannelFromDataCenterResponse(channel);                
            }
        }

        public async Task<GetRemoteAgentDefinitionResponse> GetRemoteAgentDefinitionAsync(GetRemoteAgentDefinitionRequest request)
        {
            using (var context = GetContext())
            {

                // The session lookup throws for unknown or closed sessions; an authorized agent
                // then receives only its own channels that are not deleted, and an unauthorized
                // one gets an empty list.
                var ra = GetRemoteAgentInstanceBySessionId(OperationContext.Current.SessionId);
                if (ra == null || !ra.RemoteAgent.IsAuthorized)
                {
                    return new GetRemoteAgentDefinitionResponse(new List<Channel>());
                }
                var channels = await context.Channels.Where(c => c.RemoteAgentKey == ra.RemoteAgent.RemoteAgentKey && !c.IsDeleted).ToListAsync();

                return new GetRemoteAgentDefinitionResponse(channels);
            }
        }

        /// <summary>
        /// Pass-through forwarders: each resolves the agent by key with the open-channel check and
        /// relays the request to its proxy.
        /// </summary>
        public Task<RestartProcessResponse> RestartProcessAsync(RestartProcessRequest request)
        {
            return GetRemoteAgentInstanceByKey(request.RemoteAgentInstanceKey).RemoteAgentProxy.RestartProcessAsync(request);
        }

        public InvokeMethodOnRemoteResponse InvokeMethod(InvokeMethodOnRemoteRequest onRemoteRequest)
        {
            return GetRemoteAgentInstanceByKey(onRemoteRequest.RemoteAgentKey).RemoteAgentProxy.InvokeMethod(onRemoteRequest);
        }

        public Task<InvokeMethodOnRemoteResponse> InvokeAsyncMethod(InvokeMethodOnRemoteRequest onRemoteRequest)
        {
            return GetRemoteAgentInstanceByKey(onRemoteRequest.RemoteAgentKey).RemoteAgentProxy.InvokeAsyncMethod(onRemoteRequest);
        }

        public Task<UpdateRemoteAgentEndpointResponse> UpdateRemoteAgentEndpointAsync(UpdateRemoteAgentEndpointRequest request)
        {
            return GetRemoteAgentInstanceByKey(request.RemoteAgentKey).RemoteAgentProxy.UpdateRemoteAgentEndpointAsync(request);
        }

        #region IErrorHandler Implementation
        /// <summary>
        /// Replaces the outgoing fault with one whose reason is the full exception chain, so the
        /// caller sees the server-side error text; the error is logged at debug level only.
        /// </summary>
        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            var exceptionChain = error.GetExceptionChain();
            var faultException = new FaultException(exceptionChain);
            var messageFault = faultException.CreateMessageFault();
            fault = Message.CreateMessage(version, messageFault, faultException.Action);
            Logger.DebugFormat("RemoteAgentRegistration exception. '{0}'", exceptionChain);
        }

        public bool HandleError(Exception error)
        {
            // Returning true tells WCF the error has been handled.
            return true;
        }
        #endregion

        #region IServiceBehavior Implementation

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase) { }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase,
                                         Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters) { }

        /// <summary>
        /// Adds this instance as error handler on each channel dispatcher, which is what routes
        /// exceptions through ProvideFault.
        /// </summary>
        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (var dispatcherBase in serviceHostBase.ChannelDispatchers)
            {
                var dispatcher = (ChannelDispatcher)dispatcherBase;
                dispatcher.ErrorHandlers.Add(this);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Fills Country, State and City from the lookup reply; true means either no IP to look up
        /// or a complete read, false means the lookup failed.
        /// </summary>
        private static bool UpdateLocation(RemoteAgent remoteAgent)
        {
            // No address means no lookup, and the location stays unset.
            if (string.IsNullOrEmpty(remoteAgent.IPAddress))
                return true;
            try
            {
                // Create web request 
                var myReq = WebRequest.Create(URI + remoteAgent.IPAddress) as HttpWebRequest;
                // The request is synchronous, so the calling registration waits for the reply.
                using (var httpWResp = myReq.GetResponse() as HttpWebResponse)
                {
                    // Get streaming response
                    if (httpWResp != null)
                    {
                        var respStreamReader = new StreamReader(httpWResp.GetResponseStream());

                        // Read XML from stream
                        var doc = new System.Xml.XmlDocument();
                        // With no resolver, the document loads without fetching external
                        // resources.
                        doc.XmlResolver = null;
                        doc.Load(respStreamReader);

                        // A missing node throws NullReferenceException, which the catch below
                        // logs; fields set before that stay set. If country is present but state
                        // is missing, Country is filled while City stays null, so registration
                        // retries later.
                        remoteAgent.Country = doc.SelectSingleNode("/results/result/country").InnerText;
                        remoteAgent.State = doc.SelectSingleNode("/results/result/state").InnerText;
                        remoteAgent.City = doc.SelectSingleNode("/results/result/city").InnerText;

                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.DebugFormat("Error looking up location information for Remote Site {0} . {1}", remoteAgent.RemoteAgentKey, e.GetExceptionChain());
            }
            return false;
        }

        /// <summary>
        /// Returns null for no context; SessionId itself is null on a sessionless binding, which
        /// registration also rejects.
        /// </summary>
        private string GetSessionKey(OperationContext context)
        {
            if (context != null)
            {
                return context.SessionId;
            }
            return null;
        }
        /// <summary>
        /// Lazy loading and proxy creation are off so loaded entities are plain objects that can be
        /// returned in responses after the context is disposed; related data must be loaded with
        /// Include.
        /// </summary>
        private AdvancedServiceContext GetContext()
        {
            return new AdvancedServiceContext
            {
                Configuration =
                {
                    LazyLoadingEnabled = false,
                    ProxyCreationEnabled = false
                }
            };
        }
        #endregion
    }
}
