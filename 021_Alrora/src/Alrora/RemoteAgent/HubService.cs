using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading.Tasks;
using Alrora.Core;
using Alrora.Integrator;
using Alrora.Integrator.Common;
using Alrora.Integrator.Common.ServiceInterface;
using Alrora.Integrator.Entity;
using Alrora.Share;
using Alrora.Share.Logger;
using Alrora.Share.ServiceInterface;
using Insight.Database;
using Channel = Alrora.Integrator.Entity.Channel;
using Contact = Alrora.Integrator.Entity.Contact;
using GetChannelsRequest = Alrora.Integrator.Common.GetChannelsRequest;
using GetChannelResponse = Alrora.Integrator.Common.GetChannelResponse;
using SaveChannelRequest = Alrora.Integrator.Common.SaveChannelRequest;
using SaveChannelResponse = Alrora.Integrator.Common.SaveChannelResponse;

namespace Alrora.RemoteAgent
{
  /// <summary>
  /// A single instance serves all calls concurrently, so state on this object must be safe to
  /// share. Each call creates its own context and connection.
  /// </summary>
  [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple,
      MaxItemsInObjectGraph = int.MaxValue, UseSynchronizationContext = false)]
  public class HubService :
      IHub
  {
    private static Logger Logger = LogManager.GetLogger("HubService");

    private static readonly byte[] EmptyRowversion = new byte[0];
    private string m_ConnectionString;
    private readonly RemoteAgentRegistration m_RemoteAgentRegistration;
    private readonly IChannelService m_ChannelService;

    public HubService(
        RemoteAgentRegistration remoteAgentRegistration,
        IChannelService channelService)
    {
      m_RemoteAgentRegistration = remoteAgentRegistration;
      m_ChannelService = channelService;
    }

    #region ConnectionString

    private string ConnectionString
    {
      get
      {
        // The connection string is taken once from a context's configuration so Insight queries
        // hit the same database as Entity Framework. Concurrent first calls may each compute it,
        // which yields the same value.
        if (m_ConnectionString == null)
        {
          var context = GetContext();
          {
            m_ConnectionString = context.Database.Connection.ConnectionString;
          }
        }

        return m_ConnectionString;
      }
    }

    #endregion

    #region GetConnection/GetContext

    private DbConnection GetConnection()
    {
      return new SqlConnection(ConnectionString);
    }

    /// <summary>
    /// Lazy loading and proxies are off so entities serialise over WCF as plain objects. Related
    /// data appears only where Include or an explicit load asks for it.
    /// </summary>
    private Integrator.AdvancedServiceContext GetContext()
    {
      return new Integrator.AdvancedServiceContext
      {
        Configuration =
        {
          LazyLoadingEnabled = false,
          ProxyCreationEnabled = false
        }
      };
    }

    #endregion

    #region AddHubAsync

    public async Task AddHubAsync(Hub hub)
    {
      using (var context = GetContext())
      {
        if (hub.HubKey == Guid.Empty)
          throw new Exception("HubKey cannot be Guid.Empty");

        hub.CreatedDateTime = DateTime.UtcNow;
        context.Hubs.Add(hub);
        await context.SaveChangesAsync();
      }
    }

    #endregion

    #region DeleteHub

    public void DeleteHubAndRemoteAgents(Guid hubKey)
    {
      using (var context = GetContext())
      {
        // Channels go first, then agents, then the hub, so foreign keys from children are removed
        // before their parents. The three statements run separately, not in one transaction.
        context.Database.ExecuteSqlCommand("DELETE c FROM Channel c join RemoteAgent r on r.RemoteAgentKey = c.RemoteAgentKey WHERE r.HubKey = {0}", hubKey);
        context.Database.ExecuteSqlCommand("DELETE FROM RemoteAgent WHERE HubKey = {0}", hubKey);
        context.Database.ExecuteSqlCommand("DELETE FROM Hub WHERE HubKey = {0}", hubKey);
      }
    }

    #endregion

#if OTHER_VERSION_HUB_CONTRACT
    #region FindRemoteAgentsAsync

    public async Task<FindRemoteAgentsResponse> FindRemoteAgentsAsync(FindRemoteAgentsRequest request)
    {
      // A key lookup ignores Rowversion. If no agent matches, the response holds a single null
      // element rather than an empty list.
      if (request.RemoteAgentKey != null)
      {
        using (var context = GetContext())
        {
          return new FindRemoteAgentsResponse(new[]
          {
            await context.RemoteAgents.FirstOrDefaultAsync(r => r.RemoteAgentKey == request.RemoteAgentKey.Value)
          });
        }
      }

      // Incremental fetch: only rows whose rowversion is above the caller's last seen value. A
      // null value sends the empty array and returns all rows.
      IList<Entity.RemoteAgent> remoteAgents = await GetConnection()
          .QuerySqlAsync<Entity.RemoteAgent>("SELECT * FROM RemoteAgentSummaryView WHERE Rowversion > @Rowversion",
                new
                {
                  Rowversion = request.Rowversion ?? EmptyRowversion
                });

      return new FindRemoteAgentsResponse(remoteAgents);
    }

    #endregion
#endif

    #region FindHubsAsync

    public async Task<FindHubsResponse> FindHubsAsync(FindHubsRequest request)
    {
      IList<Hub> hubs = await GetConnection().QuerySqlAsync<Hub>("SELECT * FROM Hub");
      return new FindHubsResponse(hubs);
    }

    #endregion

    #region SaveHubAsync

    public async Task<SaveHubResponse> SaveHubAsync(SaveHubRequest request)
    {
      using (var context = GetContext())
      {
        var hub = await context.Hubs.FirstOrDefaultAsync(h => h.HubKey == request.Hub.HubKey);
        // An unknown key inserts the request's hub as sent. For an existing hub only ExternalUri
        // and ModifiedDateTime change.
        if (hub == null)
          context.Hubs.Add(request.Hub);
        else
        {
          hub.ExternalUri = request.Hub.ExternalUri;
          hub.ModifiedDateTime = DateTime.UtcNow;
        }

        await context.SaveChangesAsync();
      }

      return new SaveHubResponse();
    }

    #endregion

#if OTHER_VERSION_HUB_CONTRACT
    #region AddRemoteAgentAsync

    public async Task<AddRemoteAgentResponse> AddRemoteAgentAsync(AddRemoteAgentRequest request)
    {
      await AddOrUpdateRemoteAgentAsync(request.RemoteAgent, throwIfExists: true);
      return new AddRemoteAgentResponse();
    }

    #endregion AddRemoteAgentAsync
#endif

    #region UpdateRemoteAgentAsync

    public async Task<UpdateRemoteAgentInstallationResponse> UpdateRemoteAgentAsync(UpdateRemoteAgentInstallationRequest request)
    {
      await AddOrUpdateRemoteAgentAsync(request.RemoteAgent, throwIfExists: false);
      return new UpdateRemoteAgentInstallationResponse();
    }

    #endregion UpdateRemoteAgentAsync

    #region Provision/FindPending/Authorize

    public async Task<ProvisionRemoteAgentResponse> ProvisionRemoteAgentAsync(ProvisionRemoteAgentRequest request)
    {
      // A provisioned agent is a new row awaiting its first connection (Awaiting_Connection); it is
      // authorized only through UpdateRemoteAgentAuthorizationAsync.
      request.RemoteAgent.AuthorizedByUser = null;
      request.RemoteAgent.AuthorizedDateTime = null;
      var remoteAgent = await AddOrUpdateRemoteAgentAsync(request.RemoteAgent, throwIfExists: true);
      return new ProvisionRemoteAgentResponse(remoteAgent);
    }

    public async Task<FindPendingRemoteAgentResponse> FindPendingRemoteAgentAsync(FindPendingRemoteAgentRequest request)
    {
      using (var context = GetContext())
      {
        // Pending are the agents not authorized yet (Awaiting_Connection, Awaiting_Authorization)
        // that are not deleted.
        var remoteAgents = await context.RemoteAgents
          .Where(r => !r.IsAuthorized && !r.IsDeleted)
          .ToListAsync();
        return new FindPendingRemoteAgentResponse(remoteAgents);
      }
    }

    public async Task<UpdateRemoteAgentAuthorizationResponse> UpdateRemoteAgentAuthorizationAsync(UpdateRemoteAgentAuthorizationRequest authorizationRequest)
    {
      var dateTime = DateTime.UtcNow;
      using (var context = GetContext())
      {
        var remoteAgent = await context.RemoteAgents.FirstOrDefaultAsync(r => r.RemoteAgentKey == authorizationRequest.RemoteAgentKey);
        if (remoteAgent == null)
          throw new Exception($"A RemoteAgent with RemoteAgentKey = '{authorizationRequest.RemoteAgentKey}' does not exists");

        if (authorizationRequest.AuthorizationRequestType == AuthorizationRequestType.Authorize)
        {
          // An installation has one authorized agent: a site installed again is authorized only
          // after the agent it replaces is deauthorized.
          if (await context.RemoteAgents.AnyAsync(r => r.InstallationKey == remoteAgent.InstallationKey && r.RemoteAgentKey != remoteAgent.RemoteAgentKey &&
                                                      r.IsAuthorized && !r.IsDeleted))
            throw new DuplicateAuthorizedRemoteAgentException($"There is already an authorized RemoteAgent with InstallationKey = '{remoteAgent.InstallationKey}'");

          remoteAgent.IsAuthorized = true;
          remoteAgent.AuthorizedByUser = WcfHelpers.GetUserFromContext();
          remoteAgent.AuthorizedDateTime = dateTime;
        }
        else if (authorizationRequest.AuthorizationRequestType == AuthorizationRequestType.Deauthorize)
          remoteAgent.IsAuthorized = false;

        remoteAgent.ModifiedDateTime = dateTime;
        await context.SaveChangesAsync();
        return new UpdateRemoteAgentAuthorizationResponse(remoteAgent.RemoteAgentKey, remoteAgent.IsAuthorized);
      }
    }

    #endregion

    #region GetOperationalStatusAsync

    public async Task<GetOperationalStatusResponse> GetOperationalStatusAsync(GetOperationalStatusRequest request)
    {
      // The registration keeps the agents' operational statistics; the rows changed since its last
      // refresh are read first, then the agents changed since the caller's version are returned.
      using (var context = GetContext())
      {
        await m_RemoteAgentRegistration.RefreshStats(context);
      }

      return m_RemoteAgentRegistration.GetOperationalStatusAsync(request);
    }

    #endregion

    #region GetRemoteAgentDetailAsync

    public async Task<GetRemoteAgentDetailResponse> GetRemoteAgentDetailAsync(GetRemoteAgentDetailRequest request)
    {
      using (var context = GetContext())
      {
        var remoteAgentDetail = await context.RemoteAgents
          .Include(i => i.Contacts)
          .Include(i => i.Hub)
          .Include(i => i.Channels)
          .FirstOrDefaultAsync(i => i.RemoteAgentKey == request.RemoteAgentKey);
        return new GetRemoteAgentDetailResponse(remoteAgentDetail, DateTime.UtcNow);
      }
    }

    #endregion

    #region FindAlertsAsync

    public async Task<FindAlertsResponse> FindAlertsAsync(FindAlertsRequest request)
    {
      // NOTE: Enitity Framework generates constants of type NVarchar causing SQL Server to not use indexes
      // http://stackoverflow.com/questions/7212847/entity-framework-performance-and-sql-parameters-nvarchar-vs-varchar
      // http://stackoverflow.com/questions/28017817/efs-defaulttypemapping-unexpectedly-reverses-inefficient-nvarchar-type-mapping
      using (var context = GetContext())
      {
        StringBuilder sql = new StringBuilder(1024);
        var parameters = new List<object>
        {
          new SqlParameter("@MaxCount", request.MaxCount)
        };
        // Paging is keyset based: the caller passes the last AlertId seen as PagingId and gets at
        // most MaxCount newer ids. Explicit SqlParameters keep the column types instead of the
        // nvarchar constants described above.
        sql.Append("SELECT TOP(@MaxCount) * FROM Alert WHERE ");
        AppendAlertFilters(request, sql, parameters);
        sql.Append(" ORDER BY AlertId");
        var alerts = await context.Database.SqlQuery<Alert>(sql.ToString(), parameters.ToArray()).ToListAsync();
        return new FindAlertsResponse(alerts);
      }
    }

    /// <summary>
    /// The conditions of the filters the request sets, joined by AND. The date bounds are
    /// inclusive; OlderThanDays keeps alerts created that many days ago or earlier.
    /// </summary>
    private static void AppendAlertFilters(FindAlertsRequest request, StringBuilder sql, List<object> parameters)
    {
      sql.Append("AlertId > @PageId");
      parameters.Add(new SqlParameter("@PageId", request.PagingId ?? 0));
      if (request.RemoteAgentKey != null)
      {
        sql.Append(" AND RemoteAgentKey = @RemoteAgentKey");
        parameters.Add(new SqlParameter("@RemoteAgentKey", request.RemoteAgentKey.Value));
      }
      if (request.ChannelKey != null)
      {
        sql.Append(" AND ChannelKey = @ChannelKey");
        parameters.Add(new SqlParameter("@ChannelKey", request.ChannelKey.Value));
      }
      if (request.DeviceKey != null)
      {
        sql.Append(" AND DeviceKey = @DeviceKey");
        parameters.Add(new SqlParameter("@DeviceKey", request.DeviceKey.Value));
      }
      if (request.EventId != null)
      {
        sql.Append(" AND EventId = @EventId");
        parameters.Add(new SqlParameter("@EventId", request.EventId.Value));
      }
      if (request.Severity != null)
      {
        sql.Append(" AND EventSeverity = @EventSeverity");
        parameters.Add(new SqlParameter("@EventSeverity", (int)request.Severity));
      }
      // SqlDateTime fails for dates before 1753, so out-of-range filter dates throw here rather
      // than in SQL.
      if (request.StartDateTimeRange != null)
      {
        sql.Append(" AND CreatedDateTime >= @StartDateTime");
        parameters.Add(new SqlParameter("@StartDateTime", new SqlDateTime(request.StartDateTimeRange.Value)));
      }
      if (request.EndDateTimeRange != null)
      {
        sql.Append(" AND CreatedDateTime <= @EndDateTime");
        parameters.Add(new SqlParameter("@EndDateTime", new SqlDateTime(request.EndDateTimeRange.Value)));
      }
      if (request.OlderThanDays != null)
      {
        sql.Append(" AND CreatedDateTime <= @CreatedDateTime");
        parameters.Add(new SqlParameter("@CreatedDateTime", new SqlDateTime(DateTime.UtcNow.AddDays(-request.OlderThanDays.Value))));
      }
    }

    #endregion

    #region DeleteAlertsAsync

    public async Task<DeleteAlertsResponse> DeleteAlertsAsync(DeleteAlertsRequest request)
    {
      // NOTE: Enitity Framework generates constants of type NVarchar causing SQL Server to not use indexes
      // http://stackoverflow.com/questions/7212847/entity-framework-performance-and-sql-parameters-nvarchar-vs-varchar
      // http://stackoverflow.com/questions/28017817/efs-defaulttypemapping-unexpectedly-reverses-inefficient-nvarchar-type-mapping  
      using (var context = GetContext())
      {
        var sql = new StringBuilder(1024);
        var parameters = new List<object>();
        // The request filters as a query does. Without a RemoteAgentKey the delete applies to
        // alerts of all agents.
        sql.Append("DELETE FROM Alert WHERE ");
        AppendAlertFilters(request, sql, parameters);
        await context.Database.ExecuteSqlCommandAsync(sql.ToString(), parameters.ToArray());
        return new DeleteAlertsResponse();
      }
    }

    #endregion

    #region SoftwareVersions

    public async Task<GetSoftwareVersionsResponse> GetSoftwareVersionsAsync(GetSoftwareVersionsRequest request)
    {
      using (var context = GetContext())
      {
        // The projection leaves SoftwareBytes out so the list does not carry every binary.
        var softwareVersions = await context.SoftwareVersions
          .Select(s => new SoftwareVersion
          {
            Version = s.Version,
            CreatedDateTime = s.CreatedDateTime
          })
          .ToListAsync();
        return new GetSoftwareVersionsResponse(softwareVersions);
      }
    }

    public async Task<AddSoftwareVersionResponse> AddSoftwareVersionAsync(AddSoftwareVersionRequest request)
    {
      using (var context = GetContext())
      {
        // The check and the insert are not atomic, so two concurrent adds of one version can both
        // pass.
        if (await context.SoftwareVersions.AnyAsync(s => s.Version == request.SoftwareVersion.Version))
          throw new Exception("Version already exists");

        context.SoftwareVersions.Add(new SoftwareVersion
        {
          Version = request.SoftwareVersion.Version,
          SoftwareBytes = request.SoftwareVersion.SoftwareBytes,
          CreatedDateTime = DateTime.UtcNow
        });

        await context.SaveChangesAsync();
        return new AddSoftwareVersionResponse();
      }
    }

    public async Task<DeleteSoftwareVersionResponse> DeleteSoftwareVersionAsync(DeleteSoftwareVersionRequest request)
    {
      using (var context = GetContext())
      {
        int count = await context.Database.ExecuteSqlCommandAsync("DELETE FROM SoftwareVersion WHERE Version={0}", request.SoftwareVersion);
        return new DeleteSoftwareVersionResponse(count);
      }
    }

    #endregion SoftwareVersions

    #region Channel

    public async Task<GetChannelResponse> GetChannelsAsync(GetChannelsRequest request)
    {
      using (var context = GetContext())
      {
        // ChannelKey wins over RemoteAgentKey. A key lookup also returns deleted channels, while
        // the agent lookup hides them.
        if (request.ChannelKey != null)
        {
          var channels = await context.Channels
          .Include(c => c.ChannelConfiguration)
          .Where(c => c.ChannelKey == request.ChannelKey.Value)
          .ToListAsync();
          return new GetChannelResponse(channels);
        }

        if (request.RemoteAgentKey != null)
        {
          var channels = await context.Channels
          .Include(c => c.ChannelConfiguration)
          .Where(c => c.RemoteAgentKey == request.RemoteAgentKey.Value && !c.IsDeleted)
          .ToListAsync();
          return new GetChannelResponse(channels);
        }

        throw new Exception("A channel key or RemoteAgent key must be supplied.");
      }
    }

    public async Task<SaveChannelResponse> SaveChannelToRemoteAsync(SaveChannelRequest request)
    {
      // Registration is updated before the database, so a failure below leaves the two out of
      // step.
      var response = await m_RemoteAgentRegistration.SaveChannelToRemoteAsync(request);

      var channel = request.Channel;
      // Configuration bytes are stored only through UpdateChannelConfigurationAsync, once the
      // channel row is saved; they are taken off here so this save cannot insert a configuration.
      var configuration = channel.ChannelConfiguration;
      channel.ChannelConfiguration = null;
      using (var context = GetContext())
      {
        if (channel.ChannelKey == Guid.Empty)
          throw new Exception("ChannelKey cannot be Guid.Empty");

        if(channel.Rowversion == null)
        {
          channel.Rowversion = EmptyRowversion;
        }

        var dateTime = DateTime.UtcNow;
        var c = await context.Channels.FirstOrDefaultAsync(ch => ch.ChannelKey == channel.ChannelKey);
        if (c == null)
        {
          c = new Channel
          {
            ChannelKey = channel.ChannelKey,
            RemoteAgentKey = channel.RemoteAgentKey,
            Rowversion = channel.Rowversion,
            CreatedDateTime = dateTime,
            ModifiedDateTime = dateTime
          };
          context.Channels.Add(c);
        }

        var hasChanges = false;
        // ReSharper disable once ImplicitlyCapturedClosure
        PropertyChangedEventHandler setModified = (o, e) => hasChanges = true;
        c.PropertyChanged += setModified;

        c.ActiveChannelConfigurationKey = channel.ActiveChannelConfigurationKey;
        c.ChannelName = channel.ChannelName;
        c.RequestedState = channel.RequestedState;
        c.IsProduction = channel.IsProduction;
        c.IsDeleted = channel.IsDeleted;

        // When a field differs, ModifiedDateTime is set to now.
        if (hasChanges)
        {
          c.ModifiedDateTime = dateTime;
        }

        try
        {
          await context.SaveChangesAsync();
          if (configuration != null)
          {
            channel.ChannelConfiguration = configuration;
            await UpdateChannelConfigurationAsync(new UpdateChannelConfigurationRequest(channel));
          }

          // Once the channel is saved as deleted, its routes are removed and the registration's
          // cached route is flushed so no traffic is sent to it.
          if (c.IsDeleted)
          {
            context.Database.ExecuteSqlCommand("DELETE FROM Route WHERE RemoteAgentChannelKey = {0}", c.ChannelKey);
            if (m_RemoteAgentRegistration != null)
            {
              m_RemoteAgentRegistration.FlushRoute(c.ChannelKey);
            }
          }
        }
        catch (Exception ex)
        {
          Console.Write(ex);
          throw;
        }

        return response;
      }
    }

    public async Task<UpdateChannelConfigurationResponse> UpdateChannelConfigurationAsync(UpdateChannelConfigurationRequest request)
    {
      var channel = request.Channel;

      if (channel.ChannelConfiguration == null)
        throw new Exception("ChannelConfiguration cannot be null when calling UpdateChannelChannelConfigurationAsync");

      if (channel.ChannelKey == Guid.Empty)
        throw new Exception("ChannelKey cannot be Guid.Empty");

      if (channel.ChannelConfiguration.ChannelConfigurationKey == Guid.Empty)
        throw new Exception("ChannelConfigurationKey cannot be Guid.Empty");

      // The configuration sent must be the one the channel points to; only that key is checked and
      // inserted below.
      if (channel.ChannelConfiguration.ChannelConfigurationKey != channel.ActiveChannelConfigurationKey)
        throw new Exception("Channel.ActiveChannelConfigurationKey must equal ChannelConfiguration.ChannelConfigurationKey");

      if (channel.ChannelConfiguration.ExportedModifiedDateTime == DateTime.MinValue)
        throw new Exception("ExportedModifiedDateTime cannot be equal to DateTime.MinValue");

      if (channel.Rowversion == null)
      {
        channel.Rowversion = EmptyRowversion;
      }

      using (var context = GetContext())
      {
        DateTime dateTime = DateTime.UtcNow;

        var c = await context.Channels.FirstOrDefaultAsync(ch => ch.ChannelKey == channel.ChannelKey);
        if (c == null)
          throw new Exception($"A Channel with ChannelKey = '{channel.ChannelKey}' does not exists");

        // Configurations are immutable by key: an existing key is left as is, so resending the
        // same configuration changes nothing.
        if (!context.ChannelConfigurations.Any(cc => cc.ChannelConfigurationKey == channel.ActiveChannelConfigurationKey))
        {
          c.ChannelConfiguration = new ChannelConfiguration
          {
            ChannelConfigurationKey = channel.ChannelConfiguration.ChannelConfigurationKey,
            ExportedModifiedDateTime = channel.ChannelConfiguration.ExportedModifiedDateTime,
            ChannelKey = channel.ChannelKey,
            ChannelBytes = channel.ChannelConfiguration.ChannelBytes,
            CreatedByUser = WcfHelpers.GetUserFromContext(),
            CreatedDateTime = dateTime
          };
          context.ChannelConfigurations.Add(c.ChannelConfiguration);
        }

        await context.SaveChangesAsync();
      }

      return new UpdateChannelConfigurationResponse();
    }

    public async Task<GetChannelHistoryResponse> GetChannelHistoryAsync(GetChannelHistoryRequest request)
    {
      using (var context = GetContext())
      {
        // The request is not used as a filter, so this returns configurations of every channel.
        var list = await context.ChannelConfigurations
                        .Select(c => new ChannelHistory(c.ChannelConfigurationKey, c.CreatedDateTime)).ToListAsync();
        return new GetChannelHistoryResponse(list);
      }
    }

    #endregion

    #region Route

    public async Task<GetRoutesResponse> GetRoutesAsync(GetRoutesRequest request)
    {
      // Filters are tried in a fixed order and only the first supplied one applies.
      if (request.AllRoutes ?? false)
      {
        using (var context = GetContext())
        {
          var list = await context.Routes.ToListAsync();
          return new GetRoutesResponse(list);
        }
      }

      if (request.RemoteAgentChannelKey != null)
      {
        using (var context = GetContext())
        {
          var routes = await context.Routes
            .Where(r => r.RemoteAgentChannelKey == request.RemoteAgentChannelKey.Value)
            .ToListAsync();
          return new GetRoutesResponse(routes);
        }
      }

      if (request.AlroraChannelKey != null)
      {
        using (var context = GetContext())
        {
          var list = await context.Routes
            .Where(r => r.AlroraChannelKey == request.AlroraChannelKey.Value)
            .ToListAsync();
          return new GetRoutesResponse(list);
        }
      }

      if (request.RemoteAgentKey != null)
      {
        using (var context = GetContext())
        {
          var list = await context.Routes
              .Where(r => r.Channel.RemoteAgentKey == request.RemoteAgentKey.Value)
              .ToListAsync();
          return new GetRoutesResponse(list);
        }
      }

      throw new ArgumentException("GetRoutesAsync: No parameters specified in the query");
    }

    public async Task<SaveRouteResponse> SaveRouteAsync(SaveRouteRequest request)
    {
      using (var context = GetContext())
      {
        // NOTE: Channel is a foreign key into Channel table causing the database exceptions
        // being thrown. Simply make the Channel null (the bytes are ignored anyway in SaveRoute)
        request.Route.Channel = null;

        var route = await context.Routes.FirstOrDefaultAsync(r => r.RouteKey == request.Route.RouteKey);
        if (route == null)
          context.Routes.Add(request.Route);
        else
        {
          // Cached routes for both the old channel keys are flushed before they are overwritten.
          // The new keys from the request are flushed as well.
          if (m_RemoteAgentRegistration != null)
          {
            m_RemoteAgentRegistration.FlushRoute(route.AlroraChannelKey);
            m_RemoteAgentRegistration.FlushRoute(route.RemoteAgentChannelKey);
            m_RemoteAgentRegistration.FlushRoute(request.Route.AlroraChannelKey);
            m_RemoteAgentRegistration.FlushRoute(request.Route.RemoteAgentChannelKey);
          }

          route.AlroraChannelKey = request.Route.AlroraChannelKey;
          route.AlroraChannelName = request.Route.AlroraChannelName;
          route.DestinationQueueKey = request.Route.DestinationQueueKey;
          route.CreatedByUser = request.Route.CreatedByUser;
          route.RemoteAgentChannelKey = request.Route.RemoteAgentChannelKey;
          route.RouteDirection = request.Route.RouteDirection;
        }

        await context.SaveChangesAsync();
      }

      return new SaveRouteResponse();
    }

    public async Task<GetAlroraChannelsResponse> GetAlroraChannelsAsync(GetAlroraChannelsRequest request)
    {
      var infos = await m_ChannelService.GetChannelsForRemoteAgentUiAsync();
      return new GetAlroraChannelsResponse(infos);
    }

    public Task<Guid> GetFirstQueueDeviceKeyAsync(Guid channelKey)
    {
      // Task.Run pushes the blocking GetChannel call onto the thread pool. Guid.Empty means the
      // channel has no queue device.
      return Task.Run(() =>
      {
        var device = m_ChannelService.GetChannel(new GetChannelRequest(channelKey)).Channel.Devices
          .FirstOrDefault(d => d.IsQueueDevice);
        return device != null ? device.DeviceKey : Guid.Empty;
      });
    }

    public Task<DeleteRouteResponse> DeleteRouteAsync(DeleteRouteRequest request)
    {
      return Task.Run(() =>
      {
        using (var context = GetContext())
        {
          context.Database.ExecuteSqlCommand("DELETE FROM Route WHERE RouteKey = {0}", request.RouteKey);
        }

        return new DeleteRouteResponse();
      });
    }

    #endregion Route

    #region QueueMessage/RestartProcess/InvokeMethod/NoOp

    public Task<QueueMessageResponse> QueueMessageAsync(QueueMessageRequest request)
    {
      // The registration routes the message to the remote agent of the route from its source
      // channel (the routes it caches are those SaveRouteAsync and SaveChannelToRemoteAsync flush).
      return m_RemoteAgentRegistration.QueueMessageToRemoteAgentAsync(request.Message);
    }

    public Task<RestartProcessResponse> RestartProcessAsync(RestartProcessRequest request)
    {
      return m_RemoteAgentRegistration.RestartProcessAsync(request);
    }

    public InvokeMethodOnRemoteResponse InvokeMethod(InvokeMethodOnRemoteRequest onRemoteRequest)
    {
      // The request names the remote agent; the registration calls the method on it.
      return m_RemoteAgentRegistration.InvokeMethod(onRemoteRequest);
    }

    public Task<InvokeMethodOnRemoteResponse> InvokeAsyncMethod(InvokeMethodOnRemoteRequest onRemoteRequest)
    {
      return m_RemoteAgentRegistration.InvokeAsyncMethod(onRemoteRequest);
    }

    public Task NoOpAsync()
    {
      // Nothing to do: the caller only waits for the hub to answer.
      return Task.FromResult(0);
    }

    #endregion

    #region RemoteAgentStatus

#if OTHER_VERSION_HUB_CONTRACT
    public async Task<GetRemoteAgentStatusesResponse> GetRemoteAgentStatusesAsync(GetRemoteAgentStatusesRequest request)
    {
      // Same incremental rowversion scheme as FindRemoteAgentsAsync; a null Version returns all
      // statuses.
      IList<RemoteAgentStatus> list = await GetConnection()
          .QuerySqlAsync<RemoteAgentStatus>("SELECT * FROM RemoteAgentStatus WHERE Rowversion > @Rowversion",
                new
                {
                  Rowversion = request.Version ?? EmptyRowversion
                });

      return new GetRemoteAgentStatusesResponse(list.ToList());
    }
#endif

    /// <summary>
    /// Returns the tracked agent with its status, adding both to the context when missing without
    /// saving. New rows get the shared EmptyRowversion instance, which AddOrUpdateRemoteAgentAsync
    /// relies on to recognise them.
    /// </summary>
    internal static async Task<Integrator.Entity.RemoteAgent> GetOrCreateRemoteAgentAsync(
        Integrator.AdvancedServiceContext context,
        Guid remoteAgentKey,
        DateTime? currentDateTime = null)
    {
      var dateTime = currentDateTime != null ? currentDateTime.Value: DateTime.UtcNow;

      var remoteAgent = await context.RemoteAgents
#if OTHER_VERSION_HUB_CONTRACT
        .Include(i => i.RemoteAgentStatus)
#endif
        .FirstOrDefaultAsync(i => i.RemoteAgentKey == remoteAgentKey);

      if (remoteAgent == null)
      {
        remoteAgent = new Integrator.Entity.RemoteAgent
        {
          RemoteAgentKey = remoteAgentKey,
          Rowversion = EmptyRowversion,
          CreatedDateTime = dateTime,
          ModifiedDateTime = dateTime,
          IsNew = true
        };

        context.RemoteAgents.Add(remoteAgent);
      }

#if OTHER_VERSION_HUB_CONTRACT
      // An existing agent may lack a status row; one is created here so every agent read through
      // this path has a status.
      if (remoteAgent.RemoteAgentStatus == null)
      {
        remoteAgent.RemoteAgentStatus = new RemoteAgentStatus
        {
          RemoteAgentKey = remoteAgent.RemoteAgentKey,
          Rowversion = EmptyRowversion,
          ModifiedDateTime = dateTime
        };

        context.RemoteAgentStatus.Add(remoteAgent.RemoteAgentStatus);
      }
#endif

      return remoteAgent;
    }

    /// <summary>
    /// Shared by add and update. With throwIfExists the call fails when the agent row already
    /// exists; otherwise it creates or updates, guarded by the rowversion check.
    /// </summary>
    private async Task<Integrator.Entity.RemoteAgent> AddOrUpdateRemoteAgentAsync(Integrator.Entity.RemoteAgent remoteAgent, bool throwIfExists)
    {
      try
      {
        using (var context = GetContext())
        {
          if (remoteAgent.RemoteAgentKey == Guid.Empty)
            throw new Exception("RemoteAgentKey cannot be Guid.Empty");

          DateTime dateTime = DateTime.UtcNow;
          var existingRemoteAgent = await GetOrCreateRemoteAgentAsync(context, remoteAgent.RemoteAgentKey, dateTime);

          var hasChanges = false;

          // A freshly created agent from GetOrCreateRemoteAgentAsync carries the shared
          // EmptyRowversion array instance, so reference equality tells "just created in this
          // context" apart from "loaded from the database". A row loaded with an empty rowversion
          // would still be a different array, so this test must stay ReferenceEquals and not
          // SequenceEqual.
          if (throwIfExists && !ReferenceEquals(existingRemoteAgent.Rowversion, EmptyRowversion))
          {
            throw new Exception($"There is already an RemoteAgent with RemoteAgentKey = '{remoteAgent.RemoteAgentKey}'");
          }

          // A null rowversion from the caller is treated as "never read", which only matches a
          // newly created agent in the check below.
          if (remoteAgent.Rowversion == null)
          {
            remoteAgent.Rowversion = EmptyRowversion;
          }

          // Optimistic concurrency check done by hand: the caller must send back the rowversion it
          // last read. For a new agent both sides are the empty array, so a caller with a null
          // rowversion can create but never update an existing agent.
          if (!remoteAgent.Rowversion.SequenceEqual(existingRemoteAgent.Rowversion))
          {
            throw new OptimisticConcurrencyException();
          }

          // ReSharper disable once ImplicitlyCapturedClosure
          PropertyChangedEventHandler setModified = (o, e) => hasChanges = true;

          existingRemoteAgent.PropertyChanged += setModified;

          if (string.IsNullOrEmpty(remoteAgent.CreatedByUser))
          {
            remoteAgent.CreatedByUser = WcfHelpers.GetUserFromContext();
          }

          existingRemoteAgent.HubKey = remoteAgent.HubKey;
          existingRemoteAgent.SiteName = remoteAgent.SiteName;
          existingRemoteAgent.Keywords = remoteAgent.Keywords;
          existingRemoteAgent.IsProduction = remoteAgent.IsProduction;
          existingRemoteAgent.MachineName = remoteAgent.MachineName;
          existingRemoteAgent.IPAddress = remoteAgent.IPAddress;
#if OTHER_VERSION_HUB_CONTRACT
          existingRemoteAgent.Timezone = remoteAgent.Timezone;
#endif
          existingRemoteAgent.City = remoteAgent.City;
          existingRemoteAgent.State = remoteAgent.State;
          existingRemoteAgent.Country = remoteAgent.Country;
          existingRemoteAgent.SoftwareVersion = remoteAgent.SoftwareVersion;
          existingRemoteAgent.CreatedByUser = remoteAgent.CreatedByUser;
          existingRemoteAgent.AuthorizedByUser = remoteAgent.AuthorizedByUser;
          existingRemoteAgent.AuthorizedDateTime = remoteAgent.AuthorizedDateTime;
          existingRemoteAgent.InstallationKey = remoteAgent.InstallationKey;
          existingRemoteAgent.InstallationThumbprint = remoteAgent.InstallationThumbprint;
          existingRemoteAgent.IsDeleted = remoteAgent.IsDeleted;
#if OTHER_VERSION_HUB_CONTRACT
          existingRemoteAgent.Note = remoteAgent.Note;

          // A null HubCertificate keeps the stored one, so callers cannot clear it through this
          // method.
          if (remoteAgent.HubCertificate != null)
          {
            existingRemoteAgent.HubCertificate = remoteAgent.HubCertificate;
          }
#endif

          // A null or empty contact list leaves existing contacts untouched. Contacts sent are added
          // or updated; none is removed here.
          if (remoteAgent.Contacts != null && remoteAgent.Contacts.Count > 0)
          {
            // NOTE: Entity Framework will throw a 'The row was not updated or deleted within the store' exception unless contacts are loaded here
            if (!existingRemoteAgent.IsNew)
            {
              await context.Entry(existingRemoteAgent).Collection(r => r.Contacts).LoadAsync();
            }

            // ReSharper disable once ImplicitlyCapturedClosure
            foreach (var c in remoteAgent.Contacts)
            {
              if (c.ContactKey == Guid.Empty)
                throw new Exception("ContactKey cannot be Guid.Empty");


              // Matching is by ContactKey against the agent's loaded contacts. A contact sent with
              // a key that belongs to another agent is not found and is added as new.
              Contact contact = existingRemoteAgent.Contacts.FirstOrDefault(c1 => c1.ContactKey == c.ContactKey);
#if OTHER_VERSION_HUB_CONTRACT
              // A contact flagged IsDeleted is removed if present and otherwise ignored. It is
              // never inserted.
              if (c.IsDeleted)
              {
                if (contact != null)
                {
                  context.Entry(contact).State = EntityState.Deleted;
                }

                continue;
              }
#endif

              if (contact == null)
              {
                contact = new Contact
                {
                  ContactKey = c.ContactKey,
                  RemoteAgentKey = existingRemoteAgent.RemoteAgentKey,
                  CreatedDateTime = dateTime,
                };

                context.Contacts.Add(contact);
              }

              // ReSharper disable once ImplicitlyCapturedClosure
              // ReSharper disable once AccessToModifiedClosure
              contact.PropertyChanged += setModified;
              contact.FirstName = c.FirstName;
              contact.LastName = c.LastName;
              contact.EmailAddress = c.EmailAddress;
              contact.Note = c.Note;
            }
          }

          if (hasChanges)
          {
            existingRemoteAgent.ModifiedDateTime = dateTime;
          }

          await context.SaveChangesAsync();

#if OTHER_VERSION_HUB_CONTRACT
          // Unregistering happens only after the save succeeded, so a failed save leaves the agent
          // registered.
          if (remoteAgent.IsDeleted && m_RemoteAgentRegistration != null)
          {
            await m_RemoteAgentRegistration.UnregisterRemoteAgentAsync(new UnregisterRequest(remoteAgent.RemoteAgentKey));
          }
#endif

          return existingRemoteAgent;
        }
      }
      catch (Exception ex)
      {
        Console.WriteLine(ex);
        throw;
      }
    }

    #endregion
  }
}
