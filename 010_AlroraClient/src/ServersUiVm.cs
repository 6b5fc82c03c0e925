/*
 * Backs a connections settings screen: it tracks the selected server connection, application
 * server and repository, and exposes WPF commands that save, revert, add, remove and administer
 * them. Edits follow a BeginEdit, EndEdit and CancelEdit cycle. The selection setters begin an
 * edit when no snapshot exists, the save paths end it after the remote calls succeed, and the
 * revert paths cancel it. Connection entities are written locally through
 * ClientSettings.SetServerEntities from the Original values in m_EntitySnapshot, so that list has
 * to stay in step with MainWindowVm.Servers. SelectionType decides which panel the general Save
 * acts on, and whether selecting a repository also loads its statistics and retention in
 * background tasks. Long remote operations show an indeterminate progress bar in
 * MainWindowVm.ProgressBars, and failures go to an error dialog.
 */
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Input;
using Alrora.Core;
using Alrora.License;
using Alrora.Share;
using Alrora.Share.Entity;
using HL7Spy.Profile;

namespace Alrora.Client
{
   /// <summary>
   /// Commands act on the currently selected server, application server and repository.
   /// ToggleRepoFilter, MakeHotSpare and EditGroup are the exceptions: they cast their command
   /// parameter instead.
   /// </summary>
   public class ServersUiVm : ViewModelBase
   {
      #region Fields

      /// <summary>
      /// The owning main view model. It supplies the server list, the progress bar collection and
      /// the server that is currently connected in the main window.
      /// </summary>
      readonly MainWindowVm m_MainWindowVm;

      static readonly ILogger Logger = Alrora.Share.Logger.LogManager.GetLogger("ServersUiVm");

      /// <summary>
      /// Exposed through RepoControls. RefreshRepo walks it to reload group statistics for one
      /// repository or for all of them.
      /// </summary>
      readonly List<RepositoryControl> m_RepoControls = new List<RepositoryControl>();

      /// <summary>
      /// Names the active panel: server entity, application server or repository. Both GeneralSave
      /// and the selection setters branch on it.
      /// </summary>
      ServerUiSelection m_SelectionType;

      /// <summary>
      /// Each command is built the first time its property is read and reused afterwards, so every
      /// binding shares one instance and one CanExecute predicate.
      /// </summary>
      RelayCommand m_SaveCommand;
      RelayCommand m_SetAsStartupServerCommand;
      RelayCommand m_SaveServerEntityCommand;
      RelayCommand m_RevertServerEntityCommand;
      RelayCommand m_AddServerCommand;
      RelayCommand m_RemoveServerCommand;

      // Cached so we can detect our temporary edits.
      readonly List<ServerEntity> m_EntitySnapshot;

      /// <summary>
      /// Backing fields for the selection properties. They are assigned only through the property
      /// setters, which also keep the IsSelected flags and the edit snapshots in step.
      /// </summary>
      ServerVm m_SelectedServer;
      Repository m_SelectedRepository;
      RepositoryControl m_SelectedRepositoryControl;
      ApplicationServer m_SelectedApplicationServer;

      RelayCommand m_MoveToApplicationServerCommand;
      RelayCommand m_EnableApplicationServerCommand;
      RelayCommand m_DisableApplicationServerCommand;
      RelayCommand m_SaveApplicationServerCommand;
      RelayCommand m_RevertApplicationServerCommand;
      RelayCommand m_ToggleRepoFilterCommand;
      RelayCommand m_DecommissionAppServerCommand;
      RelayCommand m_MakeHotSpareCommand;
      RelayCommand m_MakeHotSpareMenuCommand;
      RelayCommand m_PromoteAppServerCommand;
      RelayCommand m_MakeActiveApplicationServerCommand;

      RelayCommand m_RunConfigBackupCommand;
      RelayCommand m_RunBackupCommand;
      RelayCommand m_DeleteRepositoryCommand;
      RelayCommand m_SaveRepositoryCommand;
      RelayCommand m_RevertRepositoryCommand;
      RelayCommand m_TestDatabaseAdminConnectionCommand;

      RelayCommand m_AddGroupCommand;
      RelayCommand m_EditGroupCommand;

      #endregion

      #region Constructor

      /// <summary>
      /// Puts every server entity into edit state so that a later CancelEdit can roll it back.
      /// </summary>
      public ServersUiVm(MainWindowVm mainWindowVm)
      {
         m_MainWindowVm = mainWindowVm;
         // The snapshot built next keeps only entities that are not dirty after BeginEdit. A
         // server that is already dirty when the screen opens is therefore left out of what
         // ClientSettings receives on later saves.
         MainWindowVm.Servers.ForEach(s => s.ServerEntity.BeginEdit());
         // Set entity state
         m_EntitySnapshot = MainWindowVm.Servers.Where(s => !s.ServerEntity.IsDirty).Select(s => s.ServerEntity).ToList();

      }
      #endregion

      #region Public Properties

      public MainWindowVm MainWindowVm
      {
         get { return m_MainWindowVm; }
      }

      /// <summary>
      /// The setter raises PropertyChanged only when the value actually changes.
      /// </summary>
      public ServerUiSelection SelectionType
      {
         get { return m_SelectionType; }
         set
         {
            if (m_SelectionType == value)
               return;

            m_SelectionType = value;
            RaisePropertyChanged("SelectionType");
         }
      }

      /// <summary>
      /// One Save button serves all three panels. GeneralSave picks the target by SelectionType,
      /// and CanGeneralSave mirrors that choice.
      /// </summary>
      public ICommand SaveCommand
      {
         get
         {
            return m_SaveCommand ?? (m_SaveCommand = new RelayCommand(
               p => GeneralSave(),
               p => CanGeneralSave()));
         }
      }

      /// <summary>
      /// Enabled only when the active panel has something dirty. For example, in the
      /// ApplicationServer panel with a clean application server but an edited config repository
      /// retention, the second clause returns true.
      /// </summary>
      bool CanGeneralSave()
      {
         return
            (SelectionType == ServerUiSelection.ServerEntity && SelectedServer != null && SelectedServer.ServerEntity.IsDirty) ||
            (SelectionType == ServerUiSelection.ApplicationServer && (
                                                                        (SelectedApplicationServer != null && SelectedApplicationServer.IsDirty) ||
                                                                        (SelectedServer != null && SelectedServer.ConfigRepository.IsDirty))) ||
            (SelectionType == ServerUiSelection.Repository && SelectedRepository != null && SelectedRepository.IsDirty);
      }

      /// <summary>
      /// The async saves here are started without awaiting. Each one reports its own failure
      /// through its own catch block, so nothing is thrown back to the command.
      /// </summary>
      void GeneralSave()
      {
         if (SelectionType == ServerUiSelection.ServerEntity && SelectedServer != null)
         {
            SaveServer(SelectedServer);
         }
         else if (SelectionType == ServerUiSelection.ApplicationServer && SelectedApplicationServer != null)
         {
            SaveApplicationServerAsync();
            // A dirty config repository is also saved here. The config repository and its server
            // are passed explicitly, so the save does not depend on what SelectedRepository
            // currently holds.
            if (SelectedServer != null && SelectedServer.ConfigRepository.IsDirty)
               SaveRepositoryAsync(SelectedServer.ConfigRepository, SelectedServer);
         }
         else if (SelectionType == ServerUiSelection.Repository && SelectedRepository != null)
         {
            SaveRepositoryAsync();
         }
      }

      /// <summary>
      /// Disabled when the selected server is already the default, so the flag is never set twice
      /// on the same entity.
      /// </summary>
      public ICommand SetAsStartupServerCommand
      {
         get
         {
            return m_SetAsStartupServerCommand ?? (m_SetAsStartupServerCommand = new RelayCommand(
               p => SetAsDefault(),
               p => SelectedServer != null && !SelectedServer.ServerEntity.IsDefault));
         }
      }

      /// <summary>
      /// Moves the default flag. The old default, if any, is cleared and saved first, then the
      /// selected server is flagged and saved. Each SaveServer call rewrites all snapshot entities
      /// into ClientSettings.
      /// </summary>
      void SetAsDefault()
      {
         // Clear the old default
         var defServer = MainWindowVm.Servers.FirstOrDefault(s => s.ServerEntity.IsDefault);
         // FirstOrDefault clears only the first server marked default. When no server is default
         // yet, only the new one is saved.
         if (defServer != null)
         {
            // Clear default.
            defServer.ServerEntity.IsDefault = false;
            // Save
            SaveServer(defServer);
         }
         // Set new default
         SelectedServer.ServerEntity.IsDefault = true;
         # region Save default

         SaveServer(SelectedServer);

         #endregion

      }

      public ICommand SaveServerEntityCommand
      {
         get
         {
            return m_SaveServerEntityCommand ?? (m_SaveServerEntityCommand = new RelayCommand(
               p => SaveServer(SelectedServer),
               p => SelectedServer != null && SelectedServer.ServerEntity.IsDirty));
         }
      }

      /// <summary>
      /// async void, so callers cannot await it, and every exception is caught and shown here. It
      /// commits the entity edit, rewrites ClientSettings, and reacts to a changed URI. Returns at
      /// once for a null server.
      /// </summary>
      public async void SaveServer(ServerVm serverVm)
      {
         try
         {
            if (serverVm == null)
               return;

            // Snapshot the uri check.  We'll need this to fire a reconnect if required.
            var originalUri = serverVm.ServerEntity.HasUriChanged;

            // Update our changes
            serverVm.ServerEntity.EndEdit();

            // Save connection:
            ClientSettings.SetServerEntities(m_EntitySnapshot.Select(s => s.Original).ToList());

            // Three cases follow a URI change. A connected server that is current in the main
            // window asks the user first. A connected server that is not current is closed
            // silently so its next open uses the new URI. A server that is not connected but still
            // loading is restarted. In any other case only the settings change.
            if (originalUri)
            {
               // Endpoint has changed, reconnect if current.
               if (serverVm.ConnectionManager.IsConnected)
               {
                  // Ask first, we may just want to close this connection:
                  if (serverVm == MainWindowVm.SelectedServer)
                  {
                     // Answering No leaves the live connection on the old URI. Only the stored
                     // settings are updated.
                     bool? result = MessageDialog.ShowFormat("Endpoint Changed", false, MessageDialogStyle.YesNo,
                         "The uri of {0} has changed and this server is currently active. Reconnect using the new uri?",
                         serverVm.ServerEntity.Name);
                     if (result == true)
                     {
                        // Reconnect this server:
                        serverVm.ConnectionManager.CloseConnection();
                        // The reconnect waits one second between closing and reloading the
                        // channels, then returns the main window focus to the left bar.
                        await Task.Delay(1000);
                        await serverVm.LoadChannelsAsync();
                        MainWindowVm.PrimarySelection = PrimarySelection.LeftBar;
                     }
                  }
                  else
                  {
                     // Close it so we can open it later with the new uri.
                     serverVm.ConnectionManager.CloseConnection();
                  }
               }
               else if (serverVm.IsLoading)
               {
                  // A load already in progress is restarted without asking, whether or not this is
                  // the selected server.
                  serverVm.ConnectionManager.CloseConnection();
                  await Task.Delay(1000);
                  await serverVm.LoadChannelsAsync();
                  MainWindowVm.PrimarySelection = PrimarySelection.LeftBar;
               }
            }
         }
         catch (Exception e)
         {
            DisplayErrorDialog(e);
         }
      }

      /// <summary>
      /// Enabled only for a dirty selected server entity, the same condition as
      /// SaveServerEntityCommand.
      /// </summary>
      public ICommand RevertServerEntityCommand
      {
         get
         {
            return m_RevertServerEntityCommand ?? (m_RevertServerEntityCommand = new RelayCommand(
               p => RevertServer(),
               p => SelectedServer != null && SelectedServer.ServerEntity.IsDirty));
         }
      }

      /// <summary>
      /// CancelEdit restores the entity from its edit snapshot. ClientSettings is then rewritten
      /// from the Original values so the stored list matches the reverted state.
      /// </summary>
      void RevertServer()
      {
         if (SelectedServer == null)
            return;

         SelectedServer.ServerEntity.CancelEdit();
         
         // Revert client settings
         ClientSettings.SetServerEntities(m_EntitySnapshot.Select(s => s.Original).ToList());
      }



      /// <summary>
      /// Always enabled: a new connection needs no selection.
      /// </summary>
      public ICommand AddServerCommand
      {
         get
         {
            return m_AddServerCommand ?? (m_AddServerCommand = new RelayCommand(
               p => AddNewServer(),
               p => true));
         }
      }

      void AddNewServer()
      {
         // Create a temporary server
         var serverVm = new ServerVm(MainWindowVm, new ServerEntity
         {
            Name = GetNextConnectionName(),
            Host = "localhost",
            Port = 8081.ToString(CultureInfo.InvariantCulture),
            DefaultUser = String.Format(@"{0}\{1}", Environment.UserDomainName, Environment.UserName),
         });
         // Puts the new entity in edit state like the ones opened in the constructor before it
         // joins the snapshot, so Save and Revert treat it the same way.
         serverVm.ServerEntity.BeginEdit();
         m_EntitySnapshot.Add(serverVm.ServerEntity);

         ClientSettings.SetServerEntities(m_EntitySnapshot.Select(e => e.Original).ToList());

         // Not persisting until we save.
         MainWindowVm.Servers.Add(serverVm);
         // Selecting it through the property sets IsSelectedInConnectionUi on the new server and
         // clears the flag on all others.
         SelectedServer = serverVm;

         // Switches the panel so the user lands on the new connection's fields.
         SelectionType = ServerUiSelection.ServerEntity;

         // Notify
         if (OnServerAdded != null)
            OnServerAdded(this, new EventArgs());
      }

      /// <summary>
      /// A public delegate field rather than an event. It is raised with an empty EventArgs only
      /// after the new server is listed and selected.
      /// </summary>
      public EventHandler<EventArgs> OnServerAdded;

      /// <summary>
      /// Tries "Alrora", then "Alrora1" through "Alrora98", ignoring case. If every one of
      /// those is taken it falls back to "New Connection", which may itself be a duplicate.
      /// </summary>
      string GetNextConnectionName()
      {
         // Example: with servers named after the base name and base1 (any letter case), this check
         // fails, i=1 is taken, and i=2 returns base2.
         if (MainWindowVm.Servers.All(s => String.Compare("Alrora", s.ServerEntity.Name, StringComparison.InvariantCultureIgnoreCase) != 0))
            return "Alrora";

         // Format pattern for the numbered candidates. The loop bound i < 99 gives suffixes 1
         // through 98.
         const string newConnection = "Alrora{0}";
         for (int i = 1; i < 99; i++)
         {
            var name = String.Format(newConnection, i);
            if (MainWindowVm.Servers.All(s => String.Compare(s.ServerEntity.Name, name, StringComparison.InvariantCultureIgnoreCase) != 0))
               return name;
         }
         return "New Connection";
      }

      /// <summary>
      /// Enabled whenever a server is selected. RemoveServer still asks for confirmation.
      /// </summary>
      public ICommand RemoveServerCommand
      {
         get
         {
            return m_RemoveServerCommand ?? (m_RemoveServerCommand = new RelayCommand(
               p => RemoveServer(),
               p => SelectedServer != null));
         }
      }

      /// <summary>
      /// After a Yes answer, the server leaves MainWindowVm.Servers, its snapshot entry is dropped
      /// by Key, and ClientSettings is rewritten without it. A No answer changes nothing.
      /// </summary>
      void RemoveServer()
      {
         if (SelectedServer != null)
         {
            var result = MessageDialog.ShowFormat("Remove Connection?", false, MessageDialogStyle.YesNo,
                     "Remove Connection to '{0}'?", SelectedServer.ServerEntity.Name);
            if (result == true)
            {
               SelectedServer.ServerEntity.Name +=  " [DELETED]";      
               // Taken before removal: the list's selection binding sets SelectedServer to null.
               var key = SelectedServer.ServerEntity.Key;
               MainWindowVm.Servers.Remove(SelectedServer);
               // Removes snapshot entries by Key instead of by reference, using the key captured
               // before the list removal.
               m_EntitySnapshot.Remove(r => r.Key == key);
               ClientSettings.SetServerEntities(m_EntitySnapshot.Select(s => s.Original).ToList()); // remove it
               // Clears the selection explicitly. This also runs the setter's flag reset even if
               // the binding has already set it to null.
               SelectedServer = null;
            }
         }
      }

      /// <summary>
      /// The setter clears IsSelectedInConnectionUi on every server, then sets it on the new value,
      /// so at most one server carries the flag. PropertyChanged fires only on a reference change,
      /// but assigning the same server still repeats the flag reset.
      /// </summary>
      public ServerVm SelectedServer
      {
         get { return m_SelectedServer; }
         set
         {
            MainWindowVm.Servers.ForEach(s => s.IsSelectedInConnectionUi = false);
            if (!ReferenceEquals(m_SelectedServer, value))
            {
               m_SelectedServer = value;
               RaisePropertyChanged("SelectedServer");
            }

            if (m_SelectedServer != null)
            {
               m_SelectedServer.IsSelectedInConnectionUi = true;
            }
         }
      }


      /// <summary>
      /// Clears IsSelected on every repository of every server, then marks the new one. A
      /// repository without a snapshot begins an edit here, so Save and Revert always have an
      /// Original to compare against.
      /// </summary>
      public Repository SelectedRepository
      {
         get { return m_SelectedRepository; }
         set
         {
            bool changeRepo = false;
            MainWindowVm.Servers.ForEach(s => s.Repositories.ForEach(r => r.IsSelected = false));
            if (!ReferenceEquals(m_SelectedRepository, value))
            {
               m_SelectedRepository = value;
               RaisePropertyChanged("SelectedRepository");
               changeRepo = true;
            }

            if (m_SelectedRepository != null)
            {
               m_SelectedRepository.IsSelected = true;
               // Snapshot so we know what to save next time
               if (!m_SelectedRepository.HasSnapshot)
                  m_SelectedRepository.BeginEdit();


               // The loads run only on a real change while the Repository panel is active.
               // Reselecting the same repository, or setting it from the ApplicationServer panel,
               // skips them, and that panel loads repository info itself.
               if (changeRepo && SelectionType == ServerUiSelection.Repository)
               {
                  GetRepoInfo(m_SelectedRepository, SelectedServer);

                  // Captures the selection in locals so the background retention lookup updates
                  // the repository chosen now, not whatever is selected when the task completes.
                  var serv = SelectedServer;
                  var repo = SelectedRepository;
                  if (serv == null || repo == null) return;

                  // Load retention information
                  var task = new Task<int>(() => serv.Proxy.GetRepositoryDefaultMessageRetentionInDays(repo.RepositoryKey));
                  // On a fault the continuation only logs a warning, and the repository keeps its
                  // current retention value.
                  task.ContinueWith(r =>
                  {
                     if (r.Exception != null)
                     {
                        Logger.WarnFormat(5553, "Failed to retrieve retention info: {0}", r.Exception.Flatten());
                        return;
                     }

                     // The retention is written to both the working copy and Original, so
                     // SaveRepositoryAsync sees no difference and does not resend it. The saved
                     // IsDirty value is restored because the property assignment may change it.
                     var dirty = repo.IsDirty;
                     repo.Original.DefaultMessageRetentionInDays = repo.DefaultMessageRetentionInDays = r.Result;

                     // restore dirty; we haven't made any changes.
                     repo.IsDirty = dirty;
                  });

                  // The task is created cold and started only after its continuation is attached.
                  task.Start();
               }

            }
         }
      }

      /// <summary>
      /// Unlike the other selection properties, this one uses Equals, sets no selection flags and
      /// starts no edit.
      /// </summary>
      public RepositoryControl SelectedRepositoryControl
      {
         get
         {
            return m_SelectedRepositoryControl;
         }
         set
         {
            if (!Equals(m_SelectedRepositoryControl, value))
            {
               m_SelectedRepositoryControl = value;
               RaisePropertyChanged("SelectedRepositoryControl");
            }
         }
      }


      /// <summary>
      /// Clears IsSelected on every application server of every server, marks the new one, and
      /// begins an edit if it has no snapshot. With a server selected it also snapshots that
      /// server's config repository, because Save and Revert in this panel cover both objects.
      /// </summary>
      public ApplicationServer SelectedApplicationServer
      {
         get { return m_SelectedApplicationServer; }
         set
         {
            MainWindowVm.Servers.ForEach(s => s.ApplicationServers.ForEach(a => a.IsSelected = false));
            if (!ReferenceEquals(m_SelectedApplicationServer, value))
            {
               m_SelectedApplicationServer = value;
               RaisePropertyChanged("SelectedApplicationServer");
            }

            if (m_SelectedApplicationServer != null)
            {
               m_SelectedApplicationServer.IsSelected = true;

               if (!m_SelectedApplicationServer.HasSnapshot)
                  m_SelectedApplicationServer.BeginEdit();

               if (SelectedServer != null)
               {
                  if (!SelectedServer.ConfigRepository.HasSnapshot)
                     SelectedServer.ConfigRepository.BeginEdit();

                  // bind to panel:
                  if (SelectionType == ServerUiSelection.ApplicationServer)
                  {
                     GetRepoInfo(SelectedServer.ConfigRepository, SelectedServer);
                     // Loads statistics for the config repository, then makes it
                     // SelectedRepository. Because SelectionType is ApplicationServer, the
                     // repository setter skips its own info and retention loads.
                     SelectedRepository = SelectedServer.ConfigRepository;
                  }
               }
            }
         }
      }

      /// <summary>
      /// Fetches repository statistics from the server on a background task and applies them with
      /// SetRepositoryInfo. On a fault it logs a warning and leaves the repository unchanged.
      /// </summary>
      void GetRepoInfo(Repository repository, ServerVm serverVm)
      {
         var task = new Task<Share.Statistics.RepositoryInfo>(() => serverVm.Proxy.GetRepositoryInfo(repository.RepositoryKey));
         task.ContinueWith(r =>
         {
            if (r.Exception != null)
            {
               Logger.WarnFormat(5554, "Unable to retrieve repo info: {0}", r.Exception.Flatten());
               return;
            }
            repository.SetRepositoryInfo(r.Result);
         });
         task.Start();
      }


      public List<RepositoryControl> RepoControls
      {
         get { return m_RepoControls; }
      }
      
      /// <summary>
      /// A null argument refreshes every registered control. Otherwise only controls whose
      /// DataContext is the given repository are refreshed; == on object compares references here.
      /// </summary>
      public void RefreshRepo(Repository repository)
      {
         foreach (var repo in repository == null ? RepoControls : RepoControls.Where(r => r.DataContext == repository))
         {
            repo.GroupsView.Refresh();  // forces new statistic to load on GroupsView.
         }
      }

      #endregion
      
      #region Commands

      /// <summary>
      /// Always enabled. The dialog receives the current selections, any of which may be null.
      /// </summary>
      public ICommand MoveToApplicationServerCommand
      {
         get
         {
            return m_MoveToApplicationServerCommand ?? (m_MoveToApplicationServerCommand = new RelayCommand(
               p => ShowTransferDialog(),
               p => true));
         }
      }

      /// <summary>
      /// Shown modally and centered on the main window. Its result is not inspected here.
      /// </summary>
      void ShowTransferDialog()
      {
         var dialog =
            new TransferGroupToAppServerDialog(SelectedServer, SelectedRepository, SelectedApplicationServer)
            {
               Owner = Application.Current.MainWindow,
               WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
         dialog.ShowDialog();

      }

      #region Disable / Enable

      /// <summary>
      /// Enable and Disable are mutually exclusive through IsDisabled, so only one of them is
      /// enabled at a time.
      /// </summary>
      public ICommand EnableApplicationServerCommand
      {
         get
         {
            return m_EnableApplicationServerCommand ?? (m_EnableApplicationServerCommand = new RelayCommand(
               p => SetAppServerStateAsync(true),
               p => SelectedApplicationServer != null && SelectedApplicationServer.IsDisabled));
         }
      }

      public ICommand DisableApplicationServerCommand
      {
         get
         {
            return m_DisableApplicationServerCommand ?? (m_DisableApplicationServerCommand = new RelayCommand(
               p => SetAppServerStateAsync(false),
               p => SelectedApplicationServer != null && !SelectedApplicationServer.IsDisabled));
         }
      }

      /// <summary>
      /// Only disabling asks for confirmation, and only when some group of the selected server is
      /// hosted on this application server. The flag is set locally and then sent to the server; a
      /// failed update shows the error dialog.
      /// </summary>
      async Task SetAppServerStateAsync(bool enabled)
      {
         try
         {
            if (SelectedApplicationServer == null)
               return;

            if (!enabled)
            {
               // Groups are matched to the application server by ApplicationServerKey.
               var groups = SelectedServer.Groups.Where(g => g.GroupEntity.ApplicationServerKey == SelectedApplicationServer.ApplicationServerKey);
               if (groups.Any())
               {
                  var result = MessageDialog.ShowFormat("Take Offline?", false, MessageDialogStyle.YesNo, 
                     "Take '{0}' Offline? Any hosted channels will be transfered to an alternate application server if one is available.", SelectedApplicationServer.MachineName);
                  if (result != true)
                     return;
               }
            }

            SelectedApplicationServer.IsDisabled = !enabled;
            await SelectedServer.Proxy.UpdateApplicationServerAsync(SelectedApplicationServer);

         }
         catch (Exception e)
         {
            DisplayErrorDialog(e);
         }

      }

      #endregion

      #region Save / Revert


      /// <summary>
      /// Enabled when either the application server or the selected server's config repository is
      /// dirty, matching what SaveApplicationServerAsync sends.
      /// </summary>
      public ICommand SaveApplicationServerCommand
      {
         get
         {
            return m_SaveApplicationServerCommand ?? (m_SaveApplicationServerCommand = new RelayCommand(
               p => SaveApplicationServerAsync(),
               p => (SelectedApplicationServer != null && SelectedApplicationServer.IsDirty) || 
                  (SelectedServer != null && SelectedServer.ConfigRepository != null && SelectedServer.ConfigRepository.IsDirty)));
         }
      }

      /// <summary>
      /// Sends the application server and the config repository in parallel. Both edits end only
      /// after both calls succeed; if either fails, both stay open and the error is shown. Returns
      /// at once when no application server is selected.
      /// </summary>
      public async Task SaveApplicationServerAsync()
      {
         try
         {
            if (SelectedApplicationServer == null)
               return;

            var t1 = SelectedServer.Proxy.UpdateApplicationServerAsync(SelectedApplicationServer);
            var t2 = SelectedServer.Proxy.UpdateRepositoryAsync(SelectedServer.ConfigRepository);

            await Task.WhenAll(t1, t2);

            SelectedApplicationServer.EndEdit();
            SelectedServer.ConfigRepository.EndEdit();

            // Called after the edits end so Save and Revert can be re-evaluated against the
            // cleared dirty flags.
            InvalidateRequerySuggested();
         }
         catch (Exception e)
         {
            DisplayErrorDialog(e);
         }
      }

      public ICommand RevertApplicationServerCommand
      {
         get
         {
            return m_RevertApplicationServerCommand ?? (m_RevertApplicationServerCommand = new RelayCommand(
               p => RevertApplicationServer(),
               p => (SelectedApplicationServer != null && SelectedApplicationServer.IsDirty) || 
                  (SelectedServer != null && SelectedServer.ConfigRepository != null && SelectedServer.ConfigRepository.IsDirty)));
         }
      }

      /// <summary>
      /// Rolls back both objects that SaveApplicationServerAsync would send, keeping Save and
      /// Revert symmetric.
      /// </summary>
      void RevertApplicationServer()
      {
         if (SelectedApplicationServer == null)
            return;

         SelectedApplicationServer.CancelEdit();
         SelectedServer.ConfigRepository.CancelEdit();
         InvalidateRequerySuggested();
      }

      #endregion

      #region Display Repository Filter 
      /// <summary>
      /// The parameter must be an ApplicationServer; any other value makes the cast throw when the
      /// command executes.
      /// </summary>
      public ICommand ToggleRepoFilterCommand
      {
         get
         {
            return m_ToggleRepoFilterCommand ?? (m_ToggleRepoFilterCommand = new RelayCommand(
               p => ((ApplicationServer)p).ToggleRepoFilter(),
               p => true));
         }
      }
      #endregion

      #region Decommission Application Server

      public ICommand DecommissionAppServerCommand
      {
         get
         {
            return m_DecommissionAppServerCommand ?? (m_DecommissionAppServerCommand = new RelayCommand(
               p => DecommissionAppServerAsync(),
               p => CanDecommissionAppServer()));
         }
      }

      /// <summary>
      /// Allowed only for an application server with a non-empty key that hosts none of the
      /// selected server's groups. For example, one hosted group is enough to disable the command.
      /// </summary>
      bool CanDecommissionAppServer()
      {
         if (SelectedApplicationServer == null || SelectedServer == null)
            return false;
         return SelectedApplicationServer.ApplicationServerKey != Guid.Empty &&
                !SelectedServer.Groups.Any(g => g.GroupEntity.ApplicationServerKey == SelectedApplicationServer.ApplicationServerKey);
      }

      /// <summary>
      /// Asks through a YesDialog, deletes the application server on the server, and removes it
      /// from the local list only after the remote delete succeeds.
      /// </summary>
      async void DecommissionAppServerAsync()
      {
         try
         {
            if (SelectedApplicationServer == null)
               return;

            var dialog = new YesDialog
            {
               MessageText = string.Format("Decommission Application Server {0}? Decommissioning will permanently remove this application server from the available application servers list. To re-enable a decommissioned application server, run the 'Install Wizard' on the decommissioned machine.", SelectedApplicationServer.MachineName),
               Title = "Decommission?"
            };

            var result = dialog.ShowDialog();
            if (result != true)
               return;

            await SelectedServer.Proxy.DeleteApplicationServerAsync(SelectedApplicationServer.ApplicationServerKey);
            SelectedServer.ApplicationServers.Remove(SelectedApplicationServer);
            // changes propagate through signalR
         }
         catch (Exception e)
         {
            DisplayErrorDialog(e);
         }
      }

      #endregion

      #region Make Spare

      /// <summary>
      /// The parameter is the target application server; the selected one joins the target's
      /// ClusterKey. CanExecute requires a target that has at least one repository in its view
      /// snapshot, which also guarantees the cast in Execute succeeds.
      /// </summary>
      public ICommand MakeHotSpareCommand
      {
         get
         {
            return m_MakeHotSpareCommand ?? (m_MakeHotSpareCommand = new RelayCommand(
               p => SetAppServerClusterKeyAsync(((ApplicationServer) p).ClusterKey),
               p =>
               {
                  var app = p as ApplicationServer;
                  if (app == null) return false;

                  if (SelectedApplicationServer == null)
                     return false;

                  return app.GetRepositoriesViewSnapshot().Count > 0;
               }));
         }
      }

      /// <summary>
      /// Execute does nothing. The command exists so a menu can bind its enabled state: a selected
      /// application server with no repositories that is not stalled.
      /// </summary>
      public ICommand MakeHotSpareMenuCommand
      {
         get
         {
            return m_MakeHotSpareMenuCommand ?? (m_MakeHotSpareMenuCommand = new RelayCommand(
               p =>
               {
                  // intermediate command to check CanExecute without invoking
               },
               p => SelectedApplicationServer != null && SelectedApplicationServer.GetRepositoriesViewSnapshot().Count == 0 && !SelectedApplicationServer.IsStalled));
         }
      }


      /// <summary>
      /// Promotion moves the selected application server into a brand-new cluster keyed by a fresh
      /// Guid. It needs at least two members in the current cluster. For example, if A and B share
      /// a cluster, promoting B leaves A alone and puts B in a new one.
      /// </summary>
      public ICommand PromoteAppServerCommand
      {
         get
         {
            return m_PromoteAppServerCommand ?? (m_PromoteAppServerCommand = new RelayCommand(
               p => SetAppServerClusterKeyAsync(Guid.NewGuid()),
               p => SelectedServer != null && SelectedApplicationServer != null && SelectedServer.ApplicationServers.Count(a => a.ClusterKey == SelectedApplicationServer.ClusterKey) >= 2 && !SelectedApplicationServer.IsStalled));
         }
      }

      /// <summary>
      /// Finds the current cluster and the target cluster, creating the target locally if no
      /// cluster has that key. It sets ClusterKey and sends the update, and only after success
      /// moves the application server between the cluster lists and refreshes ClustersView. The
      /// progress bar is added before any check, so the finally removes it on every path.
      /// </summary>
      async Task SetAppServerClusterKeyAsync(Guid clusterKey)
      {
         var pb = MainWindowVm.ProgressBars.AddWithReturn(MainWindowVm.CreateIndeterminateProgressBar());
         try
         {
            if (SelectedApplicationServer == null)
               return;

            var curCluster = SelectedServer.Clusters.FirstOrDefault(c => c.ClusterKey == SelectedApplicationServer.ClusterKey);
            var targetCluster = SelectedServer.Clusters.FirstOrDefault(c => c.ClusterKey == clusterKey)
                                ?? SelectedServer.Clusters.AddWithReturn(new Cluster {ClusterKey = clusterKey});

            // Assign new values to APServer
            SelectedApplicationServer.ClusterKey = clusterKey;

            await SelectedServer.Proxy.UpdateApplicationServerAsync(SelectedApplicationServer);

            if (curCluster != null)
               curCluster.ApplicationServers.Remove(a => a.ApplicationServerKey == SelectedApplicationServer.ApplicationServerKey);
            targetCluster.ApplicationServers.Add(SelectedApplicationServer);
            // changes to groups propagate through signalR
            if (SelectedServer != null)
               SelectedServer.ClustersView.Refresh();

         }
         catch (Exception e)
         {
            DisplayErrorDialog(e);
         }
         finally
         {
            MainWindowVm.ProgressBars.Remove(pb);
         }
      }

      #endregion

      #region Make Active

      public ICommand MakeActiveApplicationServerCommand
      {
         get
         {
            return m_MakeActiveApplicationServerCommand ?? (m_MakeActiveApplicationServerCommand = new RelayCommand(
               p => MakeActiveApplicationServerAsync(),
               p => CanMakeActiveApplicationServer()));
         }
      }

      /// <summary>
      /// Requires an enabled application server that is not the owner, is not stalled, and has no
      /// repository with channel groups. Count(...) == 0 means none qualify.
      /// </summary>
      bool CanMakeActiveApplicationServer()
      {
         return SelectedApplicationServer != null && !SelectedApplicationServer.IsDisabled &&
                SelectedApplicationServer.RepositoriesView.Cast<Repository>().Count(a => a.ChannelGroups.Count > 0) == 0 &&
                !SelectedApplicationServer.IsOwner && !SelectedApplicationServer.IsStalled;
      }
      
      /// <summary>
      /// Needs the current owner to name both sides of the switch. When no owner is found, the
      /// thrown exception goes to the catch and is shown like a remote failure.
      /// </summary>
      async Task MakeActiveApplicationServerAsync()
      {
         var pb = MainWindowVm.ProgressBars.AddWithReturn(MainWindowVm.CreateIndeterminateProgressBar());
         try
         {

            if (SelectedApplicationServer == null)
               return;

            var owner = SelectedServer.ApplicationServers.FirstOrDefault(a => a.IsOwner);
            if (owner == null)
               throw new Exception("Couldn't determine the currently active application server.");

            await SelectedServer.Proxy.SetActiveApplicationServerAsync(owner.ApplicationServerKey, SelectedApplicationServer.ApplicationServerKey);
         }
         catch (Exception e)
         {
            DisplayErrorDialog(e);
         }
         finally
         {
            MainWindowVm.ProgressBars.Remove(pb);
         }
      }

      #endregion

      #region Database
      #region Run Backup

      /// <summary>
      /// Backs up the selected server's config repository. Unlike RunBackupCommand, it also
      /// requires a selected application server.
      /// </summary>
      public ICommand RunConfigBackupCommand
      {
         get
         {
            return m_RunConfigBackupCommand ?? (m_RunConfigBackupCommand = new RelayCommand(
               p => RunBackupAsync(SelectedServer.ConfigRepository),
               p => SelectedApplicationServer != null && SelectedServer != null && SelectedServer.ConfigRepository != null && !SelectedServer.ConfigRepository.IsBackupRunning));
         }
      }
      public ICommand RunBackupCommand
      {
         get
         {
            return m_RunBackupCommand ?? (m_RunBackupCommand = new RelayCommand(
               p => RunBackupAsync(SelectedRepository),
               p => SelectedRepository != null && !SelectedRepository.IsBackupRunning));
         }
      }

      /// <summary>
      /// Checks in order: null or already running, backup disabled, then a non-config local
      /// database without a backup path. Each failed check returns without touching the server.
      /// </summary>
      async Task RunBackupAsync(Repository repository)
      {
         var pb = MainWindowVm.ProgressBars.AddWithReturn(MainWindowVm.CreateIndeterminateProgressBar());
         try
         {
            if (repository == null || repository.IsBackupRunning)
               return;

            if (!repository.IsBackupEnabled)
            {
               Alrora.Core.MessageDialog.Show("Backup is disabled, please enable before running.", "Backup Disabled", false, MessageDialogStyle.Ok);
               return;
            }

            if (!repository.IsConfigurationDatabase && repository.IsLocalDb && string.IsNullOrWhiteSpace(repository.BackupPath))
            {
               Alrora.Core.MessageDialog.Show("Please set an explicit backup path.", "Backup Path Required", false, MessageDialogStyle.Ok);
               return;
            }

            // Marked running before the remote call so both backup commands disable while it is in
            // progress.
            repository.IsBackupRunning = true;

            await SelectedServer.Proxy.RunDatabaseOperationAsync(
               new DatabaseOperationRequest(repository,
                  true, true, true, true, false // runBackup, runMessageReaper, allowGaps, sendNotifications, checksum
               ));

            // The flag and the progress bar are cleared as soon as the operation returns, before
            // the repository resync and the completion dialog. The finally removes the bar only if
            // it is still present.
            repository.IsBackupRunning = false;
            MainWindowVm.ProgressBars.Remove(pb);


            // Resyncs the server's repositories before reporting completion.
            await SelectedServer.SyncRepositoriesAsync();
            Alrora.Core.MessageDialog.Show("Backup complete.", "Operation Complete", false, MessageDialogStyle.Ok);
         }
         catch (Exception e)
         {
            // Resets the running flag so the backup commands are enabled again. The failure is
            // both shown and logged with its full exception chain.
            if (repository != null)
               repository.IsBackupRunning = false;
            DisplayErrorDialog(e);
            Logger.WarnFormat(5537, "Database Backup Error: {0}", e.GetExceptionChain());
         }
         finally
         {
            if (MainWindowVm.ProgressBars.Contains(pb))
               MainWindowVm.ProgressBars.Remove(pb);
         }
      }
      #endregion

      #region Delete Repository

      public ICommand DeleteRepositoryCommand
      {
         get
         {
            return m_DeleteRepositoryCommand ?? (m_DeleteRepositoryCommand = new RelayCommand(
               p => DeleteDatabaseAsync(),
               p => CanDeleteRepository()));
         }
      }

      /// <summary>
      /// Only Queue repositories qualify, and every group stored in the repository must have only
      /// deleted channels. For example, two groups where one still has a live channel return false.
      /// Any exception during the check disables the command rather than escaping from CanExecute.
      /// </summary>
      bool CanDeleteRepository()
      {
         try
         {
            var repo = SelectedRepository;
            if (repo == null || repo.RepositoryType != RepositoryType.Queue)
               return false;

            var server = SelectedServer;

            if (server == null)
               return false;

            var groups = server.Groups.Where(g => g.GroupEntity.RepositoryKey == repo.RepositoryKey).ToList();
            foreach (var g in groups)
            {
               var stats = server.StatsCache.GetGroupStatistics(g.GroupEntity.ChannelGroupKey);
               if (stats.Any(c => !c.IsDeleted))
                  return false;
            }

            return true;
         }
         catch
         {
            return false;
         }
      }

      /// <summary>
      /// Confirmation comes before the try block. On success the repository leaves the server's
      /// list and the panel switches to ServerEntity. On failure IsDeleted is reset and a message
      /// explains the cleanup delay.
      /// </summary>
      async void DeleteDatabaseAsync()
      {
         var result = new YesDialog
         {
            MessageText = String.Format("Detach database '{0}' from Alrora? The database will not be removed from SQL Server.", SelectedRepository.Catalog),
            Title = "Detach?"
         }.ShowDialog();

         if (result != true)
            return;

         try
         {
            // Detach works by saving IsDeleted through the normal repository save, which hands a
            // failed save to the catch below.
            SelectedRepository.IsDeleted = true;
            // throwOnError makes a failed save reach the catch below instead of showing
            // SaveRepositoryAsync's own dialog.
            await SaveRepositoryAsync(throwOnError: true);
            SelectedServer.Repositories.Remove(SelectedRepository);
            SelectionType = ServerUiSelection.ServerEntity;
         }
         catch (Exception e)
         {
            SelectedRepository.IsDeleted = false;
            DisplayErrorDialog("Once all associated channels, tabs, and groups have been removed, please allow 5 minutes for the database cleanup routine to complete: " + e.GetExceptionChain());
         }
      }
      #endregion

      #region Save / Revert
      public ICommand SaveRepositoryCommand
      {
         get
         {
            return m_SaveRepositoryCommand ?? (m_SaveRepositoryCommand = new RelayCommand(
               p => SaveRepositoryAsync(),
               p => SelectedRepository != null && SelectedRepository.IsDirty));
         }

      }


      /// <summary>
      /// The repository and server default to the current selection when null. Nothing happens if
      /// either still resolves to null. A failure is shown, or with throwOnError thrown to the caller.
      /// </summary>
      public async Task SaveRepositoryAsync(Repository repository = null, ServerVm server = null, bool throwOnError = false)
      {
         try
         {
            // Defaults are resolved at call time. The SaveRepository command passes nothing and
            // uses the selection, while GeneralSave passes the config repository and its server
            // explicitly.
            if (repository == null)
               repository = SelectedRepository;
            if (repository == null)
               return;

            if (server == null)
               server = SelectedServer;

            if (server == null)
               return;

            // Copy the repository so we can send dirty, then do the endEdit.
            var repositoryCopy = repository.Clone<Repository>();
            // Groups are cleared only on the clone, so the update sends repository settings
            // without groups while the live repository keeps its ChannelGroups.
            repositoryCopy.ChannelGroups.Clear();
            
            var tasks = new List<Task> { server.Proxy.UpdateRepositoryAsync(repositoryCopy) };
            // Retention goes through a separate call, sent only when it differs from Original. For
            // example, Original 30 edited to 60 sends two calls in parallel; editing it back to 30
            // sends only the repository update.
            if (repositoryCopy.DefaultMessageRetentionInDays != repository.Original.DefaultMessageRetentionInDays)
            {
               tasks.Add(
                  server.Proxy.UpdateRepositoryDefaultMessageRetentionInDaysAsync(repository.RepositoryKey,
                     repository.DefaultMessageRetentionInDays));
            }

            // The edit ends only after every call succeeds. A failure leaves the repository dirty
            // so the user can retry or revert.
            await Task.WhenAll(tasks);
            repository.EndEdit();

            InvalidateRequerySuggested();
         }
         catch (Exception e)
         {
            // A bare throw keeps the original stack for the caller that asked for it.
            if (throwOnError)
               throw;
            DisplayErrorDialog(e);
         }
      }

      public ICommand RevertRepositoryCommand
      {
         get
         {
            return m_RevertRepositoryCommand ?? (m_RevertRepositoryCommand = new RelayCommand(
               p => RevertDatabase(),
               p => SelectedRepository != null && SelectedRepository.IsDirty));
         }
      }

      /// <summary>
      /// SelectedRepository is not null here because the command's CanExecute requires a dirty
      /// selected repository.
      /// </summary>
      void RevertDatabase()
      {
         SelectedRepository.CancelEdit();
      }
      #endregion
      #region Test Connection

      /// <summary>
      /// Needs a selected server plus either an application server or a repository, because the
      /// test reads the server's connection parameters.
      /// </summary>
      public ICommand TestDatabaseAdminConnectionCommand
      {
         get
         {
            return m_TestDatabaseAdminConnectionCommand ?? (m_TestDatabaseAdminConnectionCommand = new RelayCommand(
               p => TestConnection(true),
               p => (SelectedApplicationServer != null || SelectedRepository != null) && SelectedServer != null));
         }
      }

      /// <summary>
      /// In the Repository panel the selected repository is tested; in any other panel the server's
      /// config repository is tested. Only the admin flavour is wired to a command.
      /// </summary>
      async void TestConnection(bool asAdmin)
      {
         var repo = SelectionType == ServerUiSelection.Repository ? SelectedRepository : SelectedServer.ConfigRepository;
         var pb = MainWindowVm.ProgressBars.AddWithReturn(MainWindowVm.CreateIndeterminateProgressBar());
         try
         {
            DatabaseConnectionParameters parms = await SelectedServer.GetConfigDatabaseConnectionParametersAsync();
            
            if (repo.IsConnectionTestRunning)
               return;

            repo.IsConnectionTestRunning = true;

            // Starts from the config database's connection parameters and points them at this
            // repository's catalog and data source, keeping the rest, such as credentials, from
            // the config settings.
            parms.InitialCatalog = repo.Catalog;
            parms.DatabaseServerHost = repo.DataSource;

            await SelectedServer.TestConnectionAsync(parms, asAdmin, false);

            MainWindowVm.ProgressBars.Remove(pb);

            // The success message names the application server's machine when one is selected,
            // otherwise the connection host.
            MessageDialog.ShowFormat("Connection Result", false, MessageDialogStyle.Ok, "Connection from {0} to {1} successful", SelectedApplicationServer != null ? SelectedApplicationServer.MachineName : SelectedServer.ServerEntity.Host, repo.Catalog);
         }
         catch (Exception e)
         {
            // The progress bar is removed explicitly on both the success and the failure path
            // rather than in the finally block.
            MainWindowVm.ProgressBars.Remove(pb);
            DisplayErrorDialog(e);
         }
         finally
         {
            repo.IsConnectionTestRunning = false;
         }
      }

      #endregion
      #endregion
      #region Groups

      #region Add Group
      public ICommand AddGroupCommand
      {
         get
         {
            return m_AddGroupCommand ?? (m_AddGroupCommand = new RelayCommand(
               p => AddNewGroup(),
               p => CanAddGroup()));
         }
      }

      /// <summary>
      /// For the Lite product, adding is allowed only while no user group exists, meaning one that
      /// is not All, deleted or system. Other products always allow it. No server or no license
      /// info returns false. The else binds to the inner if.
      /// </summary>
      bool CanAddGroup()
      {
         if (SelectedServer != null && SelectedServer.LicenseInfo != null)
            if (SelectedServer.LicenseInfo.Product == ProductType.Lite)
               return !SelectedServer.Groups.Any(g => !g.GroupEntity.IsAllGroup && !g.GroupEntity.IsDeleted && !g.GroupEntity.IsSystemGroup);
            else
               return true;
         return false;
      }

      /// <summary>
      /// Returns null when the dialog is cancelled. The group joins the server's list only after
      /// confirmation. Returns null at once unless an application server and a repository are selected.
      /// </summary>
      public GroupVm AddNewGroup()
      {
         // The new group is built with a fresh key and bound to the selected application server
         // and repository, so both must be selected.
         if (SelectedApplicationServer == null || SelectedRepository == null)
            return null;

         // Set up Channel group
         GroupVm grp = new GroupVm(new ChannelGroup()
         {
            ChannelGroupKey = Guid.NewGuid(),
            ApplicationServer = SelectedApplicationServer,
            ApplicationServerKey = SelectedApplicationServer.ApplicationServerKey,
            IsNew = true,
            Name = "New Group",
            Repository = SelectedRepository,
            RepositoryKey = SelectedRepository.RepositoryKey
         }, SelectedServer);

         Window dialog = new EditGroupDialog(grp)
         {
            Owner = Application.Current.MainWindow,
         };

         var result = dialog.ShowDialog();
         if (result != true)
            return null;

         // The group joins the server's list only after the dialog is confirmed. A cancelled group
         // is simply dropped.
         SelectedServer.Groups.Add(grp);

         return grp;
      }
      #endregion

      #region Edit Group
      /// <summary>
      /// Enabled only when the command parameter is a GroupVm, which makes the cast in Execute
      /// succeed.
      /// </summary>
      public ICommand EditGroupCommand
      {
         get
         {
            return m_EditGroupCommand ?? (m_EditGroupCommand = new RelayCommand(
               p => EditGroup((GroupVm)p),
               p => p is GroupVm));
         }
      }

      /// <summary>
      /// The dialog edits the group in place. Its result is ignored, so whatever it saves or
      /// discards is left to the dialog itself.
      /// </summary>
      public void EditGroup(GroupVm group)
      {
         Window dialog = new EditGroupDialog(group)
         {
            Owner = Application.Current.MainWindow,
         };
         dialog.ShowDialog();
      }
      #endregion

      #endregion
      #endregion
   }
}
