/*
 * Loads the channels of one group from the server proxy and files each under its matching tab. A
 * channel with no matching tab goes to the default group's first tab, and that move is sent back
 * to the server. It also syncs single channels, NuGet repositories and repositories. The shared
 * collections (plugins, application servers, clusters, repositories, groups) are created lazily on
 * the Dispatcher. Their CollectionChanged handlers keep the derived state in step: cluster
 * membership, GroupsByKey, each repository's ChannelGroups, the aggregated Channels, the "All"
 * lists and the count flags.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Entity;
using System.Windows.Data;
using Alrora.Share.Properties;
using System.ServiceModel;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Timers;

namespace Alrora.Client {
  public partial class ServerVm : ViewModelBase {
    /// <summary>
    /// Scans Groups once for both the default group and the group whose key matches, stopping as
    /// soon as both are found. A group that is the default and also matches fills both slots.
    /// </summary>
    private void SyncChannels( Guid groupKey ) {
      GroupVm defaultGroup = null;
      GroupVm group = null;
      foreach ( GroupVm groupVm in Groups ) {
        if ( groupVm.IsDefaultGroup ) {
          defaultGroup = groupVm;
        }

        if ( groupVm.GroupEntity.ChannelGroupKey == groupKey ) {
          
          group = groupVm;
        }

        if ( group != null && defaultGroup != null ) {

          break;
        }
      }

      // An unknown key returns before any server call is made.
      if ( group == null ) {
        return;
      }

      try {
        IList<Alrora.Share.Entity.Channel> channels = Proxy.GetChannels( new GetChannelsRequest( groupKey ) ).Channels;
        List<Guid> movedChannels = new List<Guid>();
        // Suspension is queued on the dispatcher and paired with ResumeEvents in the finally
        // block, so events resume even when the proxy call throws.
        this.DispatchAsync( delegate {
          group.Channels.SuspendEvents();
        } );
        foreach ( Alrora.Share.Entity.Channel channel in channels ) {
          // A system channel goes to the hidden tab and becomes SystemChannel; if several arrive,
          // the last one wins.
          if ( channel.IsSystemEntity ) {
            this.SystemChannel = this.WrapChannel( channel, group.HiddenTab );
            group.HiddenTab.Channels.Add( this.SystemChannel );
          } else {
            // A channel belongs to the tab whose channel group key equals its own, ignoring system
            // and system-channel tabs.
            TabVm tabVm = group.Tabs.FirstOrDefault( ( TabVm t ) => t.TabEntity.ChannelGroupKey == channel.ChannelGroupKey && !t.IsSystemChannelTab && !t.IsSystemTab );
            if ( tabVm != null ) {
              tabVm.Channels.Add( this.WrapChannel( channel, tabVm ) );
            } else if ( defaultGroup != null ) {
              tabVm = defaultGroup.FirstTab;
              tabVm.Channels.Add( this.WrapChannel( channel, tabVm ) );
              movedChannels.Add( channel.ChannelKey );
            }
          }
        }

        // All recorded channels go in one request: the default group's execution group key is
        // passed as both the first and second arguments, and the first tab's channel group key as
        // the target.
        if ( movedChannels.Count > 0 && defaultGroup != null ) {
          Guid exeGroupKey = defaultGroup.GroupEntity.ExecutionGroupKey;
          Proxy.AddChannelsToChannelGroup( new MoveChannelsRequest( exeGroupKey, exeGroupKey, defaultGroup.FirstTab.TabEntity.ChannelGroupKey, movedChannels ) );
        }

        // Reached only when no exception occurred; after a failure the group stays unloaded, but
        // the finally block still resumes events.
        group.StatsCacheChanged = true;
        group.AreChannelsLoaded = true;
      } finally {
        this.DispatchAsync( delegate {
          group.Channels.ResumeEvents();
        } );
      }
    }

    /// <summary>
    /// Does the same placement as SyncChannels, asynchronously. It skips groups that are already
    /// loaded and lets only one load per group run at a time. It marks the group loaded even after
    /// a failure and logs exceptions instead of throwing them.
    /// </summary>
    private async Task SyncChannelsAsync( Guid groupKey ) {
      try {
        GroupVm defaultGroup = null;
        GroupVm group = null;
        foreach ( GroupVm groupVm in Groups ) {
          if ( groupVm.IsDefaultGroup ) {
            defaultGroup = groupVm;
          }

          if ( groupVm.GroupEntity.ChannelGroupKey == groupKey ) {
          
            group = groupVm;
          }

          if ( group != null && defaultGroup != null ) {

            break;
          }
        }

        // A missing group yields null, and null != false is true, so the load continues only when
        // the group exists and AreChannelsLoaded is false.
        if ( group?.AreChannelsLoaded != false ) {
          return;
        }

        // The check and the set happen together under the group's lock, so if two calls race only
        // the first proceeds. The lock is released before any await.
        lock ( group.LoadChannelsLock ) {
          if ( group.AreChannelsLoading ) {
            return;
          }

          group.AreChannelsLoading = true;
        }

        try {
          List<Guid> channelsToSave = new List<Guid>();
          this.DispatchAsync( delegate {
            group.Channels.SuspendEvents();
          } );

          GetChannelsResponse response = await this.Proxy.GetChannelsAsync( new GetChannelsRequest( groupKey ) );
          foreach ( Alrora.Share.Entity.Channel channel in response.Channels ) {
            if ( channel.IsSystemEntity ) {
              this.SystemChannel = this.WrapChannel( channel, group.HiddenTab );
              group.HiddenTab.Channels.Add( this.SystemChannel );
            } else {
              TabVm tabVm = group.Tabs.FirstOrDefault( ( TabVm t ) => t.TabEntity.ChannelGroupKey == channel.ChannelGroupKey && !t.IsSystemChannelTab && !t.IsSystemTab );
              if ( tabVm != null ) {
                tabVm.Channels.Add( this.WrapChannel( channel, tabVm ) );
              } else if ( defaultGroup != null ) {
                tabVm = defaultGroup.FirstTab;
                tabVm.Channels.Add( this.WrapChannel( channel, tabVm ) );
                channelsToSave.Add( channel.ChannelKey );
              }
            }
          }

          if ( channelsToSave.Count > 0 && defaultGroup != null ) {
            Guid exeGroupKey = defaultGroup.GroupEntity.ExecutionGroupKey;
            await this.Proxy.AddChannelsToChannelGroupAsync( new MoveChannelsRequest( exeGroupKey, exeGroupKey, defaultGroup.FirstTab.TabEntity.ChannelGroupKey, channelsToSave ) );
          }
        } finally {
          // Runs on success and failure alike, so a failed load is not retried by later calls;
          // those calls return at the AreChannelsLoaded check.
          group.AreChannelsLoading = false;
          group.AreChannelsLoaded = true;
          this.DispatchAsync( delegate {
            group.Channels.ResumeEvents();
          } );
        }
      } catch ( Exception e ) {
        // Any exception, including one from the group lookup, is logged and swallowed, so the
        // returned task always completes normally.
        Logger.ErrorFormat( 5636, "Failed to synchronize channels from the server: {0}", e.GetExceptionChain( false ) );
      }
    }

    /// <summary>
    /// Fetches one channel. If a view model with that key already exists in MainWindowVm.Channels,
    /// its entity is replaced. Otherwise the channel is wrapped and added to the tab found in
    /// m_TabsByKey by its channel group key. If no such tab exists, a warning is logged and null is
    /// returned.
    /// </summary>
    public async Task<ChannelVm> SyncChannelAsync( Guid channelKey ) {
      var response = await this.Proxy.GetChannelAsync( new GetChannelRequest( channelKey ) );
      var channel = response.Channel;
      var channelVm = MainWindowVm.Channels.FirstOrDefault( c => c.ChannelKey == channelKey );
      if ( channelVm == null ) {
        TabVm target;
        if ( !this.m_TabsByKey.TryGetValue( channel.ChannelGroupKey, out target ) ) {
          this.Logger.WarnFormat( 5451, "Couldn't find the target tab for channel '{0}'.", channel.Name );
          return null;
        }
        var result = this.WrapChannel(channel, target);
        target.Channels.Add(result);
        return result;
      }
      channelVm.ChannelEntity = channel;
      return channelVm;
    }

    /// <summary>
    /// The fetch runs off the dispatcher, then every repository is given the shared Plugins
    /// collection and appended while events are suspended. Existing entries in NugetRepos are left
    /// in place.
    /// </summary>
    private async Task SyncNugetReposAsync() {
      List<NugetRepository> repos = await this.Proxy.GetNugetRepositoriesAsync();
      this.DispatchAsync( delegate {
        this.NugetRepos.SuspendEvents();
        foreach ( NugetRepository nugetRepository in repos ) {
          nugetRepository.Plugins = this.Plugins;
          this.NugetRepos.Add( nugetRepository );
        }

        this.NugetRepos.ResumeEvents();
      } );
    }

    #region Properties

    /// <summary>
    /// Created on first read. Adds and removes update the definition categories of the affected
    /// plugins; other actions, such as Reset, are not handled.
    /// </summary>
    public SafeTracker<Plugin> Plugins {
      get {
        if ( this.m_Plugins == null ) {
          this.m_Plugins = SafeTracker<Plugin>.CreateSafeTracker( this.Dispatcher );
          this.m_Plugins.CollectionChanged += delegate ( object o, NotifyCollectionChangedEventArgs e ) {
            if ( e.Action == NotifyCollectionChangedAction.Add ) {
              foreach ( Plugin plugin in e.NewItems.Cast<Plugin>() ) {
                this.AddDefinitionCategories( plugin );
              }
            } else if ( e.Action == NotifyCollectionChangedAction.Remove ) {
              foreach ( Plugin plugin in e.OldItems.Cast<Plugin>() ) {
                this.RemoveDefinitionCatagories( plugin );
              }
            }
          };
        }
        return this.m_Plugins;
      }
    }

    /// <summary>
    /// Builds a fresh list on every read. An active server is dropped when another server in its
    /// cluster is an available owner, so a cluster is represented by its owner and unclustered servers stay
    /// as they are.
    /// </summary>
    public List<ApplicationServer> AvailableApplicationServersSnapShot {
      get {
        List<ApplicationServer> snapShot = this.ApplicationServers.Where( a => !a.IsAllApplicationServer && !a.IsDisabled && !a.IsStalled ).ToList();
        // Iterates over a copy so entries can be removed from snapShot. Example: A (owner) and B
        // share cluster X, and C is alone. A stays because B is not an owner, B is removed because
        // A is an owner, and C stays, giving [A, C].
        foreach ( ApplicationServer appServer in snapShot.ToList() ) {
          // if this app server is not an owner remove it, we will add the owner back instead. 
          if ( snapShot.FirstOrDefault( a => a != appServer && a.ClusterKey == appServer.ClusterKey && a.IsOwner ) != null ) {
            snapShot.Remove( appServer );
          }
        }

        return snapShot;
      }
    }

    /// <summary>
    /// Filled only by the ApplicationServers change handler.
    /// </summary>
    public SafeObservable<Cluster> Clusters => this.m_Clusters ?? ( this.m_Clusters = SafeObservable<Cluster>.CreateSafeObservable( this.Dispatcher ) );

    public ICollectionView ClustersView {
      get {
        if ( this.m_ClustersView == null ) {
          // Sorted through the nested path FirstAppServer.MachineName, so clusters are ordered by
          // the machine name of their first server.
          this.m_ClustersView = new ListCollectionView( this.Clusters );
          this.m_ClustersView.SortDescriptions.Add( new SortDescription( "FirstAppServer.MachineName", ListSortDirection.Ascending ) );
        }
        return this.m_ClustersView;
      }
    }

    public SafeTracker<ApplicationServer> ApplicationServers {
      get {
        if ( this.m_ApplicationServers == null ) {
          this.m_ApplicationServers = SafeTracker<ApplicationServer>.CreateSafeTracker( this.Dispatcher );
          // On add, the server gets the shared Repositories and server list and joins the cluster
          // with its ClusterKey, creating that cluster if this is its first server. On remove,
          // those references are cleared and the server leaves its cluster.
          this.m_ApplicationServers.CollectionChanged += delegate ( object o, NotifyCollectionChangedEventArgs e ) {
            if ( e.Action == NotifyCollectionChangedAction.Add ) {
              foreach ( ApplicationServer appServer in e.NewItems.Cast<ApplicationServer>() ) {
                appServer.Repositories = this.Repositories;

                appServer.ApplicationServers = this.m_ApplicationServers;

                Cluster cluster = this.Clusters.FirstOrDefault( c => c.ClusterKey == appServer.ClusterKey );
                if ( cluster == null ) {
                  cluster = this.Clusters.AddWithReturn( new Cluster { ClusterKey = appServer.ClusterKey } );
                }

                cluster.ApplicationServers.Add( appServer );
              }
            } else if ( e.Action == NotifyCollectionChangedAction.Remove ) {
              foreach ( ApplicationServer appServer in e.OldItems.Cast<ApplicationServer>() ) {
                appServer.Repositories = null;

                appServer.ApplicationServers = null;

                Cluster cluster = this.Clusters.FirstOrDefault( c => c.ClusterKey == appServer.ClusterKey );
                // If no cluster exists, an empty one is created here; having no servers, it is
                // removed again by the count check below.
                if ( cluster == null ) {
                  cluster = this.Clusters.AddWithReturn( new Cluster { ClusterKey = appServer.ClusterKey } );
                }

                if ( cluster.ApplicationServers.Contains( appServer ) ) {
                  cluster.ApplicationServers.Remove( appServer );
                }

                // A cluster with no servers left is dropped from Clusters.
                if ( cluster.ApplicationServers.Count == 0 ) {
                  this.Clusters.Remove( cluster );
                }
              }
            }
            this.MultipleApplicationServersExist = this.ApplicationServers.Count( a => !a.IsAllApplicationServer && !a.IsAutoGenApplicationServer ) > 1;
          };
        }
        return this.m_ApplicationServers;
      }
    }



    /// <summary>
    /// A server is clustered when some other enabled server with a different key shares its
    /// ClusterKey. Whether appServer itself is disabled is not checked.
    /// </summary>
    public bool IsAppServerClustered( ApplicationServer appServer ) {
      if ( appServer == null ) {
        return false;
      }

      return this.ApplicationServers.Any( a => a.ApplicationServerKey != appServer.ApplicationServerKey && a.ClusterKey == appServer.ClusterKey && !a.IsDisabled );
    }

    public bool MultipleApplicationServersExist {
      get {
        return this.m_MultipleApplicationServersExist;
      }
      set {
        // PropertyChanged fires only when the value actually changes.
        if ( this.m_MultipleApplicationServersExist != value ) {
          this.m_MultipleApplicationServersExist = value;
          base.RaisePropertyChanged( "MultipleApplicationServersExist" );
        }
      }
    }

    public bool MultipleGroupsExist {
      get {
        return this.m_MultipleGroupsExist;
      }
      set {
        if ( this.m_MultipleGroupsExist != value ) {
          this.m_MultipleGroupsExist = value;
          base.RaisePropertyChanged( "MultipleGroupsExist" );
        }
      }
    }

    public ApplicationServer AllApplicationServer {
      get {
        // A sentinel "All" entry built once with the shared AllApplicationServerKey; it is not
        // part of ApplicationServers.
        return this.m_AllApplicationServer ?? ( this.m_AllApplicationServer = new ApplicationServer { ApplicationServerKey = ApplicationServer.AllApplicationServerKey, MachineName = "All" } );
      }
    }

    /// <summary>
    /// Puts the "All" entry first, followed by the live ApplicationServers, so changes to the
    /// servers appear without rebuilding. The single-item collection is created through Dispatch on
    /// the dispatcher.
    /// </summary>
    public CompositeCollection ApplicationServersWithAll {
      get {
        if ( this.m_ApplicationServersWithAll == null ) {
          this.m_ApplicationServersWithAll = new CompositeCollection();
          var allColl = this.Dispatch( () => new SafeObservable<ApplicationServer>( this.Dispatcher, new[] { this.AllApplicationServer } ) );
          var allSource = new CollectionContainer() { Collection = allColl };
          var localSource = new CollectionContainer() { Collection = this.ApplicationServers };
          this.m_ApplicationServersWithAll.Add( allSource );
          this.m_ApplicationServersWithAll.Add( localSource );
        }
        return this.m_ApplicationServersWithAll;
      }
    }

    public ICollectionView ApplicationServersView {
      get {
        return this.m_ApplicationServersView ?? ( this.m_ApplicationServersView = new ListCollectionView( this.ApplicationServers ) );
      }
    }

    /// <summary>
    /// With no list passed, the repositories are fetched from the server. On the dispatcher, each
    /// one is linked to the shared ApplicationServers, and Repositories is reconciled against the
    /// list by RepositoryKey.
    /// </summary>
    public async Task SyncRepositoriesAsync( List<Repository> repositories = null ) {
      if ( repositories == null ) {
        repositories = await this.Proxy.GetDatabasesAsync();
      }

      this.Dispatch( delegate {
        foreach ( var item in repositories ) {
          item.ApplicationServers = this.ApplicationServers;
        }
        this.Repositories.SyncUp( repositories, new CompareEntities<Repository>( r => r.RepositoryKey ) );
        
      } );
    }

    public Repository AllRepository {
      get {
        // The "All" sentinel that seeds RepositoriesWithAll; it is never added to Repositories.
        return this.m_AllRepository ?? ( this.m_AllRepository = new Repository { Catalog = "All", RepositoryKey = Repository.AllQueueKey, RepositoryType = RepositoryType.NotSet } );
      }
    }

    public SafeObservable<Repository> Repositories {
      get {
        if ( this.m_Repositories == null ) {
          this.m_Repositories = SafeObservable<Repository>.CreateSafeObservable( this.Dispatcher );
          // Adds and removes are mirrored into RepositoriesWithAll, so that list is always the
          // "All" entry plus whatever these handlers have copied.
          this.m_Repositories.CollectionChanged += delegate ( object o, NotifyCollectionChangedEventArgs e ) {
            if ( e.Action == NotifyCollectionChangedAction.Add ) {
              this.RepositoriesWithAll.AddRange( e.NewItems.Cast<Repository>() );
            } else if ( e.Action == NotifyCollectionChangedAction.Remove ) {
              this.RepositoriesWithAll.Remove( e.OldItems.Cast<Repository>().ToList() );
            }
          };
        }
        return this.m_Repositories;
      }
    }

    public Repository ConfigRepository {
      get {
        // Only a non-null result is cached; until a CNXN repository is present, each read searches
        // again.
        return this.m_ConfigRepository ?? ( this.m_ConfigRepository = this.Repositories.FirstOrDefault( r => r.RepositoryType == RepositoryType.CNXN ) );
      }
    }

    public SafeObservable<Repository> RepositoriesWithAll {
      get {
        return this.m_RepositoriesWithAll ?? ( this.m_RepositoriesWithAll = SafeObservable<Repository>.CreateSafeObservable( this.Dispatcher, new[] { this.AllRepository } ) );
      }
    }

    public ICollectionView RepositoriesView {
      get {
        if ( this.m_RepositoriesView == null ) {
          this.m_RepositoriesView = new ListCollectionView( this.Repositories );
          this.m_RepositoriesView.SortDescriptions.Add( new SortDescription( "Catalog", ListSortDirection.Ascending ) );
          // Hides configuration databases from this view only; they stay in Repositories.
          this.m_RepositoriesView.Filter = delegate ( object f ) {
            return !( ( Repository )f ).IsConfigurationDatabase;
          };
        }
        return this.m_RepositoriesView;
      }
    }

    public ICollectionView RepositoriesWithAllView {
      get {
        if ( this.m_RepositoriesWithAllView == null ) {
          this.m_RepositoriesWithAllView = new ListCollectionView( this.RepositoriesWithAll );
          this.m_RepositoriesWithAllView.SortDescriptions.Add( new SortDescription( "Catalog", ListSortDirection.Ascending ) );
          this.m_RepositoriesWithAllView.Filter = delegate ( object f ) {
            return !( ( Repository )f ).IsConfigurationDatabase;
          };
        }
        return this.m_RepositoriesWithAllView;
      }
    }

    public bool Over25Groups {
      get {
        return this.m_Over25Groups;
      }
      // Set by the Groups change handler.
      set {
        if ( this.m_Over25Groups != value ) {
          this.m_Over25Groups = value;
          this.RaisePropertyChanged( "Over25Groups" );
        }
      }
    }
    public GroupVm AllGroup {
      get {
        // A synthetic group with the AllGroup default key and a null second argument, used to seed
        // Groups.
        return this.m_AllGroup ?? ( this.m_AllGroup = new GroupVm( new Alrora.Share.Entity.ChannelGroup { ChannelGroupKey = VelreVanDefaults.AllGroup, Name = "All" }, null ) );
      }
    }

    public SafeTracker<GroupVm> Groups {
      get {
        if ( this.m_Groups == null ) {
          // Seeded with AllGroup, so every count below includes that entry.
          this.m_Groups = SafeTracker<GroupVm>.CreateSafeTracker( this.Dispatcher, new[] { this.AllGroup } );
          this.m_Groups.CollectionChanged += delegate ( object o, NotifyCollectionChangedEventArgs e ) {
            if ( e.Action == NotifyCollectionChangedAction.Add ) {
              foreach ( GroupVm group in e.NewItems.Cast<GroupVm>() ) {
                // With duplicate keys, the first group registered keeps the GroupsByKey entry.
                if ( !this.GroupsByKey.ContainsKey( group.GroupEntity.ChannelGroupKey ) ) {
                  this.GroupsByKey.Add( group.GroupEntity.ChannelGroupKey, group );
                }
                Repository repo = this.Repositories.FirstOrDefault( q => q.RepositoryKey == group.GroupEntity.RepositoryKey );
                // Each group entity is linked to its repository at most once, and an existing
                // Repository value is not overwritten.
                if ( repo != null && !repo.ChannelGroups.Contains( group.GroupEntity ) ) {
                  if ( group.GroupEntity.Repository == null ) {
                    group.GroupEntity.Repository = repo;
                  }

                  repo.ChannelGroups.Add( group.GroupEntity );
                }
                // Resolved by key on every add; it becomes null if no matching server is loaded
                // yet.
                group.GroupEntity.ApplicationServer = this.ApplicationServers.FirstOrDefault( a => a.ApplicationServerKey == group.GroupEntity.ApplicationServerKey );
                // The group's channels are joined into the aggregated Channels here and detached
                // again when the group is removed.
                this.Channels.AddCollection( group.Channels );
              }
            } else if ( e.Action == NotifyCollectionChangedAction.Remove ) {
              foreach ( GroupVm group in e.OldItems.Cast<GroupVm>() ) {
                if ( this.GroupsByKey != null && this.GroupsByKey.ContainsKey( group.GroupEntity.ChannelGroupKey ) ) {
                  this.GroupsByKey.Remove( group.GroupEntity.ChannelGroupKey );
                }
                Repository repo = this.Repositories.FirstOrDefault( q => q.RepositoryKey == group.GroupEntity.RepositoryKey );
                if ( repo != null && repo.ChannelGroups.Contains( group.GroupEntity ) ) {
                  repo.ChannelGroups.Remove( group.GroupEntity );
                }
                this.Channels.RemoveCollection( group.Channels );
              }
            }
            // Counts include AllGroup. For example, All plus three groups gives 4, so
            // MultipleGroupsExist is true; Over25Groups needs 26 entries.
            this.MultipleGroupsExist = this.Groups.Count > 3;
            this.Over25Groups = this.Groups.Count > 25;
          };
        }

        return this.m_Groups;
      }
    }

    #endregion

    #region Misc

    /// <summary>
    /// Each server's repository view is refreshed first, then the cluster view, so filters and
    /// sorting are applied again to the current data.
    /// </summary>
    public void RefreshTopologyTab() {
      foreach ( Cluster cluster in this.Clusters ) {
        foreach ( ApplicationServer appServer in cluster.ApplicationServers ) {
          appServer.RepositoriesView.Refresh();
        }
      }
      this.ClustersView.Refresh();
    }

    #endregion
  }
}
