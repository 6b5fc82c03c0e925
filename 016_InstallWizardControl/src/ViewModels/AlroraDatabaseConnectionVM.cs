/*
 * Drives the installer page that picks where the product's database lives: either an existing SQL
 * Server instance the user names, or a LocalDb instance this page installs and configures. Bound
 * properties write straight into the shared Configuration accounts. The install button or the Next
 * step runs InstallLocalDbAsync, which takes the LocalDB installer from a cache, the install
 * folder or a download. It then shares, restarts and sets permissions on the instance and
 * reconciles database files. Before the next tab is chosen, MoveNextInternal checks the server
 * version and sysadmin rights and lets the user override failures.
 */
using System;
using System.Collections.ObjectModel;
using System.Data.Sql;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using Alrora.Core;
using Alrora.Queue;
using Alrora.Share;
using InstallWizardControl.Tabs;
using Alrora.Share.Logger;
using Alrora.License;

namespace InstallWizardControl.ViewModels
{
    /// <summary>
    /// Wizard tab view model; each setting it edits is stored in Configuration, so the values
    /// survive after this tab is left and are read by later tabs.
    /// </summary>
    public class AlroraDatabaseConnectionVM : TabVmBase
    {
        private readonly static ILogger Logger = LogManager.GetLogger("InstallerDatabaseConnectionVM");
        // page property
        bool m_UseExistingInstance = true;
        /// <summary>
        /// Text of the install button; it becomes "Cancel" while installing and "Restart
        /// Installation" afterwards.
        /// </summary>
        string m_ProgressButtonContent = "Start Installation";
        /// <summary>
        /// Status line shown under the install button; every non-null change is also written to the
        /// log by the InstallStatus setter.
        /// </summary>
        string m_InstallStatus = "Click 'Next' to install/verify LocalDb";
        // backing vars 
        CancellationTokenSource m_InstallCancellationTokenSource;
        /// <summary>
        /// Database name without its prefix, as shown in the UI; null means it has not yet been
        /// read from InitialCatalog.
        /// </summary>
        string m_AlroraDatabaseName;
        /// <summary>
        /// Lazily created view for this tab, built once by TabUI.
        /// </summary>
        AlroraDatabaseConnectionUI m_DatabaseParams;
        /// <summary>
        /// Backing list for SqlServers, filled by GetSqlInstances.
        /// </summary>
        ObservableCollection<string> m_SqlServers;
        /// <summary>
        /// True while GetSqlInstances runs; the refresh command's CanExecute reads it to block a
        /// second query.
        /// </summary>
        bool m_IsQueryingInstances;

        /// <summary>
        /// Sets defaults for a fresh page. The data source falls back to the machine name. LocalDb
        /// installs and the Gemini product start in LocalDb mode. VerifyDbSettings then clears any
        /// LocalDb values left over for the existing-instance mode.
        /// </summary>
        public AlroraDatabaseConnectionVM(TabVmBase parentVm) : base(parentVm)
        {
            // An empty data source defaults to the local machine, for example "SERVER01" when the
            // machine is named so.
            if (String.IsNullOrEmpty(AlroraDataSource)) AlroraDataSource = Environment.MachineName;
            // Turning the option off also runs VerifyDbSettings through the setter when the value
            // actually changes; the explicit call below covers the case where it was already
            // false.
            if (Configuration.IsLocalDbInstall || LicenseInfo.Product == ProductType.Gemini) UseExistingSqlInstance = false;
            VerifyDbSettings();
        }

        /// <summary>
        /// Unlike the other constructor, this one applies none of the data source or LocalDb
        /// defaults.
        /// </summary>
        public AlroraDatabaseConnectionVM(InstallVM installVm) : base(installVm) { }

        /// <summary>
        /// Next is allowed in two cases: LocalDb mode with no install running, or existing-instance
        /// mode once the install account is marked configured.
        /// </summary>
        public override bool CanMoveNext =>
            // either SqlDb install or already configured... according to button states
            (!UseExistingSqlInstance && !IsInstalling) || (UseExistingSqlInstance && Configuration.InstallAccount.IsConfigured);

        public override bool CanMovePrev => true;

        public override string Title => "Set Database Connection Parameters";

        #region propertue

        // BEGIN: bindable bound properties

        public string AlroraDataSource
        {
            // Reads only the install account, but the setter writes both accounts so they always
            // point at the same server.
            get { return Configuration.InstallAccount.DataSource; }
            set
            {
                Configuration.InstallAccount.DataSource = value;
                Configuration.AlroraDatabaseAccount.DataSource = value;
            }
        }

        /// <summary>
        /// Bound database name; the stored InitialCatalog always carries the ELDETOR_ prefix, which
        /// the UI name omits.
        /// </summary>
        public string AlroraDatabaseName
        {
            get
            {
                // Cached after the first read, so the ELDETOR_ prefix is handled only once, and the
                // catalog always ends up stored with the prefix, for example "Main" becomes
                // "ELDETOR_Main" while the bound name stays "Main".
                if (m_AlroraDatabaseName == null)
                {
                    // try and sanitize for ELDETOR_
                    var subStrIndex = Configuration.AlroraDatabaseAccount.InitialCatalog.IndexOf("ELDETOR_", 0, StringComparison.InvariantCultureIgnoreCase);
                    // Only a prefix at index 0 is removed; "ELDETOR_" found later in the name is kept
                    // as part of the name.
                    if (subStrIndex == 0)
                        m_AlroraDatabaseName = Configuration.AlroraDatabaseAccount.InitialCatalog.Substring(subStrIndex + 4);
                    else
                    {
                        m_AlroraDatabaseName = Configuration.AlroraDatabaseAccount.InitialCatalog;
                        Configuration.AlroraDatabaseAccount.InitialCatalog = $"ELDETOR_{m_AlroraDatabaseName}";
                    }
                }
                return m_AlroraDatabaseName;
            }
            set
            {

                // Setting the same name again neither raises a change nor rewrites the catalog.
                if (m_AlroraDatabaseName != value)
                {
                    m_AlroraDatabaseName = value;
                    RaisePropertyChanged(nameof(AlroraDatabaseName));
                    Configuration.AlroraDatabaseAccount.InitialCatalog = $"ELDETOR_{m_AlroraDatabaseName}";
                }

            }
        }

        /// <summary>
        /// Returns the next tab, or null to stay on this one. In LocalDb mode the install runs
        /// first, and any failure keeps the user here; the error text was already put in
        /// InstallStatus. LocalDb installs continue to InstallTypeVM, all others to UserAccountVM.
        /// </summary>
        public override async Task<TabVmBase> GetNextTab()
        {
            if (!UseExistingSqlInstance)
            {
                try
                {
                    await InstallLocalDbAsync();
                }
                catch
                {
                    return null;
                }
            }
            // The server checks run after a LocalDb install, so that they see the (localdb) data
            // source it wrote.
            var fInitNextTab = MoveNextInternal();
            if (!fInitNextTab) return null;

            return Configuration.IsLocalDbInstall ? (TabVmBase)new InstallTypeVM(this) : new UserAccountVM(this);
        }

        /// <summary>
        /// Validates the chosen server before leaving the tab and returns whether to move on.
        /// Silent installs exit on any failed check. Interactive installs ask the user, and a Yes
        /// answer lets the install continue despite the failure.
        /// </summary>
        bool MoveNextInternal()
        {
            // Clears the configured state so that a failure below leaves the install marked
            // unconfigured.
            BaseVm.ResetInstallState(); // set configured to false while installing

            // A (localdb) address is refused in existing-instance mode, because LocalDb must go
            // through the install path that shares and starts the instance.
            if (UseExistingSqlInstance && Configuration.AlroraDatabaseAccount.DataSource.Trim().StartsWith("(localdb)", StringComparison.InvariantCultureIgnoreCase))
            {
                Alrora.Core.MessageDialog.Show("Please use the LocalDb option above to use LocalDb.", "LocalDb Validation", false, MessageDialogStyle.Ok);
                return false;
            }
            BaseVm.RunSettingRules();

            try
            {
                // The server query goes through Dispatch; its result supplies the version and text
                // logged below.
                var sql = Dispatch(()=>BaseVm.DatabaseProvisioner.GetSqlServerInfo());
                Logger.InfoFormat("Sql Server version:\n{0}", sql.VersionDescription);
                if (sql.Version < new Version(10, 50, 0, 0))
                    throw new Exception($"You must be running Sql Server 2008R2 or higher. Your version:\n\n{ sql.VersionDescription}");
            }
            catch (Exception e)
            {
                Logger.Warn(5456, "Sql Server Version Check Failed");
                if (BaseVm.IsSilentInstall)
                {
                    BaseVm.ExitWithError();
                    return false;
                }
                // Only an explicit Yes continues; No or a closed dialog (a non-true result) stops
                // on this tab.
                if (Alrora.Core.MessageDialog.ShowFormat(
                       "Sql Server Version Check Failed. Continue Anyway?",
                       true,
                       Alrora.Core.MessageDialogStyle.YesNo,
                       "{0}\nContinuing will result in a failed install. Do you wish to proceed?",
                       e.GetExceptionChain()) != true)
                    return false;

            }
            try
            {
                // Shows a busy cursor while the role query runs; the finally block always restores
                // it.
                Mouse.OverrideCursor = Cursors.AppStarting;

                Logger.Info("Checking the install user has database sysadmin privileges.");
                // The install account must hold the sysadmin server role, otherwise the exception
                // below takes the failure path.
                if (!BaseVm.DatabaseProvisioner.UserHasServerRole("sysadmin"))
                {
                    throw new Exception($"The current user is not a member of 'sysadmin' for {Configuration.InstallAccount.InstanceName}.");
                }

                Logger.Info("Setting the next tab to 'Alrora Service User Account'.");

            }
            catch (Exception e)
            {
                // Resets the cursor before the dialog opens so it is not stuck in the busy shape
                // while the user decides.
                Mouse.OverrideCursor = null;
                Logger.ErrorFormat(5226, "Verification of sysAdmin failed: {0}", e);
                // use vendor wants to keep going?
                if (BaseVm.IsSilentInstall)
                {
                    BaseVm.ExitWithError();
                    return false;
                }
                // The user's answer becomes the result: Yes moves on, anything else stays.
                return Alrora.Core.MessageDialog.ShowFormat(
                        "Verification Failed. Continue Anyway?",
                        true,
                        Alrora.Core.MessageDialogStyle.YesNo,
                        "Verification Failed: {0}.  Continuing will result in a failed install. Do you wish to proceed?",
                        e.GetExceptionChain()) == true;
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }

            return true;
        }

        /// <summary>
        /// Builds the view on first access and reuses the same instance afterwards.
        /// </summary>
        public override UserControl TabUI => m_DatabaseParams ?? (m_DatabaseParams = new AlroraDatabaseConnectionUI(this));

        public ObservableCollection<string> SqlServers => m_SqlServers ?? (m_SqlServers = new ObservableCollection<string>());

        ICommand m_RefreshServerInstancesCommand;
        /// <summary>
        /// Created once; the command is disabled while a query is running.
        /// </summary>
        public ICommand RefreshServerInstancesCommand => m_RefreshServerInstancesCommand ??
                (m_RefreshServerInstancesCommand = new RelayCommand(_ => GetSqlInstances(), _ => !m_IsQueryingInstances));

        public string CurrentUser => $"{(string.IsNullOrWhiteSpace(Environment.UserDomainName) ? "." : Environment.UserDomainName)}\\{Environment.UserName}";


        /// <summary>
        /// Replaces the SqlServers list with the servers that SqlDataSourceEnumerator finds on the
        /// network. Failures are logged and shown in a dialog but not rethrown, which leaves the
        /// list empty or partly filled.
        /// </summary>
        public void GetSqlInstances()
        {
            try
            {
                Logger.Info("Querying for SQL instances");
                Mouse.OverrideCursor = Cursors.Wait;

                m_IsQueryingInstances = true;
                // The list is cleared first, so a failed query does not leave stale entries mixed
                // with new ones.
                SqlServers.Clear();
                foreach (System.Data.DataRow row in SqlDataSourceEnumerator.Instance.GetDataSources().Rows)
                {
                    // Column 0 is the server name and column 1 the instance name; a named instance
                    // gives "HOST\SQLEXPRESS", while a default instance gives just "HOST".
                    if (!String.IsNullOrEmpty(row[1].ToString()))
                        SqlServers.Add($"{row[0]}\\{row[1]}");
                    else
                        SqlServers.Add(row[0].ToString());
                }
            }
            catch (Exception e)
            {
                Logger.ErrorFormat(5227, "Sql Server instance query failed: {0}", e);
                Mouse.OverrideCursor = null;
                Alrora.Core.MessageDialog.ShowFormat(
                    "SQL Server Enumeration Failed",
                    true,
                    Alrora.Core.MessageDialogStyle.Ok,
                    "Enumeration Failed: {0}",
                    e.GetExceptionChain());
            }
            finally
            {
                Mouse.OverrideCursor = null;
                m_IsQueryingInstances = false;
            }
        }

        /// <summary>
        /// Switches between an existing server and LocalDb. Each real change rechecks the database
        /// settings and resets the install state.
        /// </summary>
        public bool UseExistingSqlInstance
        {
            get
            {
                return m_UseExistingInstance;
            }
            set
            {
                if (m_UseExistingInstance != value)
                {
                    m_UseExistingInstance = value;
                    RaisePropertyChanged(nameof(UseExistingSqlInstance));
                    VerifyDbSettings();
                }
            }
        }

        /// <summary>
        /// Undoes LocalDb-only settings when the existing-instance mode is on. The LocalDb catalog
        /// goes back to ELDETOR_Alrora, and a (localdb) data source goes back to the machine name.
        /// Both of these values are written by InstallLocalDbAsync.
        /// </summary>
        void VerifyDbSettings()
        {
            if (UseExistingSqlInstance && string.Compare(Configuration.AlroraDatabaseAccount.InitialCatalog, "ELDETOR_AlroraLdb", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                Configuration.AlroraDatabaseAccount.InitialCatalog = "ELDETOR_Alrora";
            }
            if (UseExistingSqlInstance && Configuration.AlroraDatabaseAccount.DataSource.Trim().StartsWith("(localdb)", StringComparison.InvariantCultureIgnoreCase))
            {
                Configuration.AlroraDatabaseAccount.DataSource = Environment.MachineName;
            }
            // Runs in either mode, so every toggle leaves the install unconfigured until it is
            // verified again.
            BaseVm.ResetInstallState();
        }
        public string ProgressButtonContent
        {
            get
            {
                return m_ProgressButtonContent;
            }
            set
            {
                if (m_ProgressButtonContent != value)
                {
                    m_ProgressButtonContent = value;
                    RaisePropertyChanged(nameof(ProgressButtonContent));
                }
            }
        }
        public bool IsInstalling
        {
            get
            {
                return m_IsInstalling;
            }
            set
            {
                if (m_IsInstalling != value)
                {
                    m_IsInstalling = value;
                    RaisePropertyChanged(nameof(IsInstalling));
                }
            }
        }

        /// <summary>
        /// Tells the user whether choosing LocalDb will also install the LocalDB 2014 binaries.
        /// </summary>
        public string LocalDbRadioText => SqlLocalDbUtility.IsLocal2014Installed ? "Use Sql LocalDb" : "Use Sql LocalDb (new install)";

        #region Progress

        public string InstallStatus
        {
            get
            {
                return m_InstallStatus;
            }
            set
            {
                if (m_InstallStatus != value)
                {
                    m_InstallStatus = value;
                    RaisePropertyChanged(nameof(InstallStatus));
                    if (value != null)
                        Logger.Info(value);
                }
            }
        }

        double m_InstallProgress;
        /// <summary>
        /// Progress from 0 to 1 for the install bar.
        /// </summary>
        public double InstallProgress
        {
            get
            {
                return m_InstallProgress;
            }
            set
            {
                // Changes of 0.01 or less are dropped to limit UI updates; 0.30 to 0.305 raises
                // nothing, 0.30 to 0.315 does.
                if (Math.Abs(m_InstallProgress - value) > 0.01)
                {
                    m_InstallProgress = value;
                    RaisePropertyChanged(nameof(InstallProgress));
                }
            }
        }

        /// <summary>
        /// The same button starts the install or, while one runs, cancels it; it is always enabled.
        /// </summary>
        public ICommand InstallButtonCommand => m_InstallButtonCommand ??
                (m_InstallButtonCommand = new RelayCommand(_ => ExecuteInstallButton(), _ => true));
        RelayCommand m_InstallButtonCommand;
        bool m_IsInstalling;

        /// <summary>
        /// Toggles between starting and cancelling. Because it is async void, every exception must
        /// be caught here and shown in a dialog, or it would escape the command.
        /// </summary>
        async void ExecuteInstallButton()
        {
            try
            {
                if (IsInstalling)
                {
                    // Cancelling only signals the token; the running install notices it at its
                    // next check.
                    m_InstallCancellationTokenSource?.Cancel();
                }
                else
                {
                    await InstallLocalDbAsync();
                    // Moving on only happens after the install succeeds; an exception skips this
                    // line.
                    BaseVm.NextTabCommand.Execute(null);
                }
            }
            catch (Exception e)
            {
                DisplayErrorDialog(e);
            }
        }

        /// <summary>
        /// install LocalDb instance using downloaded SqlLocalDB.msi OR user supplied .msi from the install directory
        /// </summary>
        /// <returns></returns>
        public async Task InstallLocalDbAsync()
        {
            // A new token source is made for each run, so a cancel from an earlier run does not
            // carry over.
            m_InstallCancellationTokenSource = new CancellationTokenSource();
            try
            {
                IsInstalling = true;
                // The cursor change goes through Dispatch, since the method continues on awaited
                // continuations.
                Dispatch(() =>
                {
                    var cursor = Cursors.Wait;
                    Mouse.OverrideCursor = cursor;
                    return cursor;
                });
                ProgressButtonContent = "Cancel";
                InstallStatus = "Configuring account information...";

                // The service account gets a fixed local name and a fresh random password on each
                // run, and the catalog is switched to the LocalDb database name.
                Configuration.AlroraServiceAccount.Account = @".\__cxne_user__";
                Configuration.AlroraServiceAccount.SetPassword(Guid.NewGuid().ToString());
                Configuration.AlroraServiceAccountType = ServiceAccountType.AlroraServiceAccount;
                Configuration.AlroraDatabaseAccount.InitialCatalog = "ELDETOR_AlroraLdb";
                Configuration.AlroraDatabaseAccount.UseIntegratedSecurity = true;

                // Creating or fetching the Windows account runs off the UI thread; its SID is
                // compared below with the instance owner.
                var account = await Task.Run(() => UserAccount.GetOrCreate(Configuration.AlroraServiceAccount.Account, Configuration.AlroraServiceAccount.PlainTextPassword));
                bool sidsAreDifferent;

                // Grants the logon-as-a-service right to the service account.
                LsaUtility.SetRight(Configuration.AlroraServiceAccount.FullAccountName, "SeServiceLogonRight");

                // verify sqllocaldb install
                var programFilesDir = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles).Replace("(x86)", "").Trim();
                // Removing "(x86)" makes a 32-bit process look in the 64-bit folder, for example
                // "C:\Program Files (x86)" becomes "C:\Program Files".
                var sqlLocalDbPath = Path.Combine(programFilesDir, @"Microsoft SQL Server\120\Tools\Binn\SqlLocalDB.exe");


                // stop alrora service if sqllocaldb needs installed
                try
                {
                    // Stops the service only when it is neither stopped nor stopping; any error
                    // while checking or stopping is ignored so the install goes on.
                    var svcStatus = ServiceInstaller.GetServiceStatus("AlroraV14");
                    if (svcStatus != SERVICE_STATE.SERVICE_STOPPED 
                        && svcStatus != SERVICE_STATE.SERVICE_STOP_PENDING)
                    {
                        InstallStatus = "Stopping Alrora Service...";
                        await Task.Run(() => ServiceInstaller.StopService("AlroraV14"));
                    }
                }
                catch {};

                // Installs the LocalDB binaries if needed; it returns early when they are already
                // present or the run was cancelled.
                await InstallLocalDbInternal(m_InstallCancellationTokenSource, BaseVm.InstalledFromDirectory);
                Logger.Info(LogString);

                // The executable must exist after the install step, because starting and stopping
                // the instance below run it.
                if (!File.Exists(sqlLocalDbPath))
                {
                    throw new Exception($"SqlLocalDb.exe not found at '{sqlLocalDbPath}'");
                }

                // share instance
                var instanceInfo = SqlLocalDbUtility.GetInstanceState(@".\AlroraV14");

                // The instance is shared again if it is not shared yet or belongs to a different
                // SID than the service account.
                sidsAreDifferent = instanceInfo.OwnerSid != account.UserPrincipal.Sid.Value;
                if (!instanceInfo.IsShared || sidsAreDifferent)
                {
                    try
                    {
                        InstallStatus = "Sharing localdb...";
                        await Task.Run(()=>SqlLocalDbUtility.ShareInstance(
                            account.UserPrincipal.Sid.Value, 
                            "MSSQLLocalDB", 
                            @".\AlroraV14", 
                            sidsAreDifferent));

                        // must restart instance to ensure the shared sid is bound properly
                        InstallStatus = "Stopping localdb...";
                        InstallProgress = 0.7;
                        // A sharing failure is only logged, so the instance is still started
                        // below.
                        await StopLocalDb(sqlLocalDbPath);
                    }
                    catch (Exception e)
                    {
                        Logger.WarnFormat(5602, "Potential problem Sharing the LocalDb instance. {0}", e.GetExceptionChain());
                    }
                }

                // start and install db
                InstallProgress = 0.75;
                InstallStatus = "Starting localdb...";
                // The start runs as the service account through SqlLocalDB.exe, and the code then
                // waits two seconds before the permission step.
                await StartLocalDb(sqlLocalDbPath);
                await Task.Delay(2000); // let instance settle a bit before sysadm install
                InstallProgress = 0.8;
                InstallStatus = "Setting localdb permissions...";
                // Gives the service account sysadmin rights on the shared instance so the service
                // can create and use its database.
                await Task.Run(() => SqlLocalDbUtility.SetLocalDbSysAdminPermissions(Configuration.AlroraServiceAccount, @".\AlroraV14"));

                // setting instance timeout to max value
                InstallProgress = 0.85;
                InstallStatus = "Setting localdb timeout...";
                // Turns off automatic shutdown so the instance keeps running between connections.
                await Task.Run(() => SqlLocalDbUtility.SetLocalDbNoAutoShutdown(@".\AlroraV14"));

                // handle possible 'reinstall' scenarios
                InstallProgress = 0.9;
                // Reconciles database files on disk with databases registered in the instance.
                // Databases are detached only when no mdf files are found at all. Files are
                // attached only when the instance has no databases. When both or neither exist,
                // nothing changes.
                var eldetorDbs = Directory.GetFiles(AssemblyResolver.LocalDbDirectory, "eldetor_*.mdf").ToList();
                if (eldetorDbs.Any())
                    BaseVm.InstallLogger.InfoFormat("Found files appearing to belong to a Alrora database in the '{0}' folder.", AssemblyResolver.LocalDbDirectory);

                var existingDbs = SqlLocalDbUtility.GetExistingDatabases(@".\AlroraV14").ToList();
                var fHasExistingDb = existingDbs.Any();
                if (fHasExistingDb)
                    BaseVm.InstallLogger.InfoFormat("Found database(s) in the localdb instance '{0}'.", @".\AlroraV14");

                // detach if there's an existing database entry, but no mdf file
                if (fHasExistingDb && !eldetorDbs.Any())
                {
                    foreach (var db in existingDbs)
                    {
                        try
                        {
                            // Only entries whose mdf file is gone are detached; entries with a
                            // file in place are kept.
                            if (File.Exists(db.PathofMdfFile))
                                continue;
                            BaseVm.InstallLogger.WarnFormat(5603, "Detected orphaned database '{0}', attempting to detach.", db);
                            // A failure here is logged and the loop goes on to the next database.
                            SqlLocalDbUtility.DetachExistingDatabase(@".\AlroraV14", db.Name);
                        }
                        catch (Exception e)
                        {
                            BaseVm.InstallLogger.WarnFormat(5604, "Failed to detach database '{0}': {1}", db, e.GetExceptionChain());
                        }
                    }
                }
                else if (eldetorDbs.Any() && !fHasExistingDb)
                {
                    // Attach db files to the running instance. There may be multiple database files from previous versions.
                    foreach (var eldetorDb in eldetorDbs)
                    {
                        try
                        {
                            BaseVm.InstallLogger.WarnFormat(5605, "Found matching database file '{0}', attempting to attach the existing file.", eldetorDb);
                            // Each file is attached on its own, so one failed attach does not stop
                            // the others.
                            SqlLocalDbUtility.AttachExistingDatabase(@".\AlroraV14", eldetorDb);
                        }
                        catch (Exception e)
                        {
                            BaseVm.InstallLogger.WarnFormat(5606, "Failed to attach database file '{0}': {1}", eldetorDb, e.GetExceptionChain());
                        }
                    }
                }

                // Points both accounts at the shared instance with integrated security;
                // VerifyDbSettings later resets this data source if the user switches to an
                // existing server.
                Configuration.InstallAccount.DataSource = Configuration.AlroraDatabaseAccount.DataSource = @"(localdb)\.\AlroraV14";
                Configuration.InstallAccount.UseIntegratedSecurity = Configuration.AlroraDatabaseAccount.UseIntegratedSecurity = true;
                InstallStatus = "Installation and configuration complete. Click 'Next' to re-run.";
            }
            catch (Exception e)
            {
                // Errors are logged, shown in the status line and rethrown, so callers such as
                // GetNextTab and ExecuteInstallButton can stop.
                Logger.Error(5607, e);
                InstallStatus = e.Message;
                throw;
            }
            finally
            {
                // Restores the cursor and button state whether the install succeeded, failed or
                // was cancelled; the progress bar is set to full in every case.
                Dispatch(() =>
                {
                    Mouse.OverrideCursor = null;
                    return  (Cursor)null;
                });
                InstallProgress = 1;
                IsInstalling = false;
                ProgressButtonContent = "Restart Installation";
            }
        }

        /// <summary>
        /// starts the LocalDbBinary
        /// </summary>
        /// <param name="sqlLocalDbPath"></param>
        /// <returns></returns>
        Task StartLocalDb(string sqlLocalDbPath)
        {
            // Runs SqlLocalDB.exe as the service account, loading its profile, to start the
            // instance named MSSQLLocalDB. The task finishes when the process exits.
            return Task.Run(() =>
            {
                var psi = new System.Diagnostics.ProcessStartInfo()
                {
                    FileName = sqlLocalDbPath,
                    Arguments = "start MSSQLLocalDB",
                    Domain = Configuration.AlroraServiceAccount.Domain,
                    UserName = Configuration.AlroraServiceAccount.UserWithoutDomain,
                    Password = Configuration.AlroraServiceAccount.PlainTextPassword.ToSecureString(),
                    LoadUserProfile = true,
                    UseShellExecute = false,
                    WorkingDirectory = AssemblyResolver.RootDirectory,
                    WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden,
                    CreateNoWindow = true
                };
                var process = System.Diagnostics.Process.Start(psi);
                // A null process means no process was started, which is reported as an exception.
                if (process == null)
                    throw new Exception($"Failed calling start on '{@".\ConnexionV14"}'");
                process.WaitForExit();
            });
        }

        /// <summary>
        /// stops the localdb binary
        /// </summary>
        /// <param name="sqlLocalDbPath"></param>
        /// <returns></returns>
        Task StopLocalDb(string sqlLocalDbPath)
        {
            // Same as StartLocalDb but stops the instance; it is used after sharing so that the
            // restart applies the shared SID.
            return Task.Run(() =>
            {
                var psi = new System.Diagnostics.ProcessStartInfo()
                {
                    FileName = sqlLocalDbPath,
                    Arguments = "stop MSSQLLocalDB",
                    Domain = Configuration.AlroraServiceAccount.Domain,
                    UserName = Configuration.AlroraServiceAccount.UserWithoutDomain,
                    Password = Configuration.AlroraServiceAccount.PlainTextPassword.ToSecureString(),
                    LoadUserProfile = true,
                    UseShellExecute = false,
                    WorkingDirectory = AssemblyResolver.RootDirectory,
                    WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden,
                    CreateNoWindow = true
                };
                var process = System.Diagnostics.Process.Start(psi);
                if (process == null)
                    throw new Exception($"Failed calling stop on '{@".\ConnexionV14"}'");
                process.WaitForExit();
            });
        }


        /// <summary>
        /// The first thing we want to do is download the SqlLocalDb.msi file from the Microsoft servers directly:
        /// https://download.microsoft.com/download/E/A/E/EAE6F7FC-767A-4038-A954-49B8B05D04EB/LocalDB%2064BIT/SqlLocalDB.msi
        /// 
        /// Next, we  invoke msiexec.exe /i SqlLocalDB.msi /quiet /norestart /log SqlLocalDB.log from the commandline to install the LocalDB
        /// binary.
        /// </summary>
        async Task InstallLocalDbInternal(CancellationTokenSource cts, string installDirectory)
        {
            // Progress here covers 0 to 0.6 of the bar: 0 to 0.3 for the download and 0.3 to 0.6
            // for the setup run. The installer is taken from the cache first, then from the
            // install folder, and downloaded only as a last resort. Cancellation returns without
            // an exception, and a failed install throws.
            try
            {
                // Nothing is done when the 2014 LocalDB binaries are already installed.
                if (SqlLocalDbUtility.IsLocal2014Installed) return;

                InstallStatus = "Starting Installation...";
                InstallProgress = 0;

                var targetPath = Path.Combine(AssemblyResolver.RootDirectory, "msi");
                if (!Directory.Exists(targetPath))
                {
                    Directory.CreateDirectory(targetPath);
                }
                var targetFile = Path.Combine(targetPath, "SqlLocalDb.msi");

                // A cached installer is kept only if it still passes the validity check; otherwise
                // it is deleted and another source is tried.
                var fUsingCachedFile = File.Exists(targetFile);

                // verify file is good?
                if (fUsingCachedFile && !SqlLocalDbUtility.IsValidSqlLocalDb2014Installer(targetFile))
                {
                    fUsingCachedFile = false;
                    File.Delete(targetFile);
                }
                // try local directory for dependency msi
                if (!fUsingCachedFile && !string.IsNullOrEmpty(installDirectory))
                {
                    string localSourceFile = null;
                    try
                    {
                        localSourceFile = System.IO.Path.Combine(installDirectory, @"SqlLocalDb.msi");
                        if (File.Exists(localSourceFile) && SqlLocalDbUtility.IsValidSqlLocalDb2014Installer(localSourceFile))
                        {
                            Logger.InfoFormat("Using local SqlLocalDb.msi '{0}'", localSourceFile);
                            // The target file cannot exist at this point, since it was either
                            // missing or deleted above, so the copy does not fail on an existing
                            // file.
                            File.Copy(localSourceFile, targetFile);
                            fUsingCachedFile = true;
                        }
                    }
                    catch (Exception e)
                    {
                        // A failed copy is only logged, and the code falls back to downloading.
                        Logger.ErrorFormat(5608, "Could not copy '{0} to '{1}'. {2}", localSourceFile, targetFile, e.GetExceptionChain());
                    }
                }

                // download sql local db
                if (!fUsingCachedFile)
                {
                    var uri = @"https://download.microsoft.com/download/E/A/E/EAE6F7FC-767A-4038-A954-49B8B05D04EB/LocalDB%2064BIT/SqlLocalDB.msi";
                    // Adds TLS 1.2 to the enabled protocols without removing any others.
                    ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
                    WebClient wc = new WebClient();
                    var lastPercent = 0;
                    wc.DownloadProgressChanged += (o, e) =>
                    {
                        // Fraction of bytes received; it is scaled to the 0 to 0.3 part of the
                        // bar, so half the file gives 0.5 × 0.5 × 0.6 = 0.15.
                        var dlProg = (double)e.BytesReceived / (double)e.TotalBytesToReceive;
                        this.Dispatch(() =>
                        {
                            var percent = (int)(dlProg * 100);
                            // The status text is rebuilt only when the whole percent changes, so
                            // 41.2% and 41.8% give one update.
                            if (percent != lastPercent)
                            {
                                InstallStatus = $"Downloading SqlLocalDb.msi...{e.BytesReceived.ToString("#,000,000")}/{e.TotalBytesToReceive.ToString("#,000,000")} ({(dlProg * 100).ToString("0")}%)";
                                lastPercent = percent;
                            }
                            InstallProgress = dlProg*0.5*0.6;
                        });
                        // Cancellation is checked on each progress event and stops the download.
                        if (cts.IsCancellationRequested)
                        {
                            wc.CancelAsync();
                        }
                    };
                    await wc.DownloadFileTaskAsync(uri, targetFile);
                    if (cts.IsCancellationRequested)
                        return;
                    // A downloaded file that fails validation is deleted, so the next run does not
                    // reuse it from the cache.
                    if (!SqlLocalDbUtility.IsValidSqlLocalDb2014Installer(targetFile))
                    {
                        File.Delete(targetFile);
                        throw new Exception("The downloaded SqlLocalDb.msi is not a valid SqlLocalDb installer.");
                    }
                }
                InstallStatus = "Aquired SqlLocalDb.msi. Preparing local installation...";
                InstallProgress = 0.3;

                var logFile = Path.Combine(targetPath, "SqlLocalDb.log");
                var startInfo = new System.Diagnostics.ProcessStartInfo()
                {
                    FileName = targetFile,
                    // /qb+ would show UI
                    Arguments = $"IACCEPTSQLLOCALDBLICENSETERMS=YES /quiet /norestart /log \"{logFile}\""
                };

                // A cancel requested during download or copy stops here, before setup is launched.
                if (cts.IsCancellationRequested)
                    return;
                var msiexec = System.Diagnostics.Process.Start(startInfo);
                if (msiexec == null)
                    throw new Exception("LocalDb install process didn't launch properly.");
                var label = "LocalDb is installing, please wait.";
                var progress = 0.5;
                // Polls every two seconds. Each round adds a dot to the status and 0.025 to the
                // progress: the first round shows 0.525 × 0.6 = 0.315, and the value stops at 0.6
                // after 20 rounds, about 40 seconds.
                while (!msiexec.HasExited)
                {
                    if (cts.IsCancellationRequested)
                    {
                        // On cancel the setup process is killed and the method returns without
                        // throwing.
                        msiexec.Kill();
                        return;
                    }
                    InstallStatus = label += ".";
                    InstallProgress = Math.Min(1, progress += 0.025)*.6;

                    await Task.Delay(2000);
                }
                // The setup log is kept in LogString for display before the exit code is checked,
                // so it is available even when the install failed.
                LogString = File.ReadAllText(logFile);
                if (msiexec.ExitCode != 0)
                    throw new Exception("LocalDb install indicated a failed installation. Please see the install log for more information");
            }
            catch (Exception e)
            {
                InstallStatus = e.Message;
                throw;
            }
            finally
            {
                // if successful or not, the local install process is complete.
                InstallProgress = 0.6;
            }
        }

        /// <summary>
        /// Text of the last LocalDB setup log, bound for display and logged after the install step.
        /// </summary>
        public string LogString
        {
            get { return m_LogString; }
            set
            {
                if (m_LogString != value)
                {
                    m_LogString = value;
                    RaisePropertyChanged(nameof(LogString));
                }
            }
        }
        string m_LogString;
        #endregion
        #endregion
    }
}
