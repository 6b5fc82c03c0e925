/*
 * A wizard tab that builds an ordered list of installation tasks and runs them one after another
 * on a background thread when Next is clicked. The tasks are: stop the existing service, set up
 * the service account, install the service, clear temporary files, migrate the databases,
 * provision users, create or migrate the queue databases, reserve a port, create a certificate,
 * scan devices and start the service. CreateInstallTasks fills InstallTasks from the current
 * Configuration, and RunInstallTasks runs whatever that list holds. Each task records its own
 * status and error. A failure on a task that may not continue marks the remaining tasks Skipped
 * and keeps the wizard on this tab. While a run is in progress, m_IsInstalling blocks Next and
 * Back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Alrora.Share.Logger;
using InstallWizardControl.Tabs;
using Alrora.Core;
using Alrora.DataLayer;
using Alrora.Share;
using Alrora.Share.Entity;
using X509Certificate2 = System.Security.Cryptography.X509Certificates.X509Certificate2;
using X509KeyStorageFlags = System.Security.Cryptography.X509Certificates.X509KeyStorageFlags;
using X509Store = System.Security.Cryptography.X509Certificates.X509Store;
using StoreLocation = System.Security.Cryptography.X509Certificates.StoreLocation;
using OpenFlags = System.Security.Cryptography.X509Certificates.OpenFlags;
using Alrora.Queue;


namespace InstallWizardControl.ViewModels
{
    public class InstallTasksVM : TabVmBase
    {
        /// <summary>
        /// One named logger shared by every instance. The numeric first arguments passed to
        /// ErrorFormat below are event identifiers that travel with the message.
        /// </summary>
        private static readonly ILogger Logger = LogManager.GetLogger("InstallTasksVM");

        /// <summary>The server program in the installation folder: the service installed and the device scan run.</summary>
        public const string ServerExe = "Alrora.exe";

        /// <summary>
        /// Set only while GetNextTab awaits the task run. Both navigation properties read it, so
        /// Next and Back stay disabled for the whole run.
        /// </summary>
        private bool m_IsInstalling;

        private InstallTasksUI m_InstallTasksUI;
        private ObservableCollection<InstallationTask> m_InstallTasks;
        /// <summary>
        /// Initial text shown in the UI. RunInstallTasks replaces it while running and again when
        /// it finishes or stops.
        /// </summary>
        private string m_InstallInstructions = "Click Next to Start Configuration";
        /// <summary>
        /// Stays collapsed until a run stops on a task that may not continue. The run then makes it
        /// visible so the log can be opened.
        /// </summary>
        private Visibility m_LogButtonVisibility = Visibility.Collapsed;

        public InstallTasksVM(TabVmBase prevTab) : base(prevTab)
        {
        }
        public InstallTasksVM(TabVmBase prevTab, InstallVM baseVm) : base(prevTab,baseVm)
        {
        }

        /// <summary>
        /// False while tasks are running, so the user cannot start a second run or leave
        /// mid-install.
        /// </summary>
        public override bool CanMoveNext
        {
            get
            {
                return !m_IsInstalling;
            }
        }
        public override bool CanMovePrev => !m_IsInstalling;

        public override string Title
        {
            get
            {
                return "Installation Tasks";
            }
        }

        /// <summary>
        /// Runs the task list and decides the next tab. A null result keeps the wizard here, and
        /// InstallFinishedVM is returned only after a full run.
        /// </summary>
        public override async Task<TabVmBase> GetNextTab()
        {
            Dispatch(() => Mouse.OverrideCursor = Cursors.Wait);
            // The flag is raised before the run starts and both navigation properties are
            // re-announced, so bound buttons disable at once.
            m_IsInstalling = true;
            RaisePropertyChanged("CanMoveNext");
            RaisePropertyChanged("CanMovePrev");
            // Always assigned before use, because the catch path returns before the success check.
            bool succeeded;
            try
            {
                 succeeded = await RunInstallTasks();
            }
            catch (Exception e)
            {
                Logger.ErrorFormat(5228, "Unexpected installation exception: {0}", e);
                Alrora.Core.MessageDialog.ShowFormat("Install Exception", true, MessageDialogStyle.Ok, "Unexpected Installation Failure: {0}", e);
                // An unexpected exception also keeps the wizard on this tab. The finally block
                // still runs before this return takes effect.
                return null;
            }
            finally
            {
                // Cursor changes go through Dispatch so they happen on the UI thread, whatever
                // thread the continuation runs on.
                Dispatch(() => Mouse.OverrideCursor = null);
                m_IsInstalling = false;
                RaisePropertyChanged("CanMoveNext");
                RaisePropertyChanged("CanMovePrev");

                // Makes WPF re-query CanExecute on its commands, so buttons tied to
                // CanMoveNext/CanMovePrev re-enable without waiting for user input.
                Dispatch(CommandManager.InvalidateRequerySuggested);
            }

            // A stopped run keeps the wizard on this tab so the configuration can be restarted.
            if (!succeeded)
            {
                return null;
            }

            Logger.Info("Installation completed.");

            // This is set only when RunInstallTasks completed its run.
            Configuration.InstallationSuccessful = true;

            return new InstallFinishedVM(this);
        }

        public override UserControl TabUI
        {
            // The view is created on first access and reused afterwards, so repeated tab switches
            // keep the same control and its bindings.
            get { return m_InstallTasksUI ?? (m_InstallTasksUI = new InstallTasksUI(this)); }
        }

        public string InstallInstructions
        {
            get { return m_InstallInstructions; }
            set
            {
                // Change notification is raised only when the text actually differs, which avoids
                // redundant UI updates from the background thread.
                if (m_InstallInstructions != value)
                {
                    m_InstallInstructions = value;
                    RaisePropertyChanged("InstallInstructions");
                }
            }
        }

        public Visibility LogButtonVisibility
        {
            get { return m_LogButtonVisibility; }
            set
            {
                if (m_LogButtonVisibility != value)
                {
                    m_LogButtonVisibility = value;
                    RaisePropertyChanged("LogButtonVisibility");
                }
            }
        }


        #region inside

        /// <summary>
        /// Makes sure the machine store holds exactly one usable certificate issued to CN=certName,
        /// creating a self-signed one when needed. It then grants the service account read access
        /// to that certificate's private key container.
        /// </summary>
        private void InstallOrValidateCertificate( string certName)
         {
             // This method also verifies if the existing cert is valid, if not it will remove it.
             X509Store store = new X509Store(System.Security.Cryptography.X509Certificates.StoreName.My, StoreLocation.LocalMachine);
             // Read/write access is needed because stale or duplicate certificates may be removed
             // and a new one added.
             store.Open(OpenFlags.ReadWrite);
             var distinguishedCertName = string.Format("CN={0}", certName);
             // The lookup is by issuer name. A self-signed certificate created below has the same
             // issuer and subject, so it is found here on the next run.
             var serviceCerts = store.Certificates.Find(System.Security.Cryptography.X509Certificates.X509FindType.FindByIssuerDistinguishedName, distinguishedCertName, false);

             // Duplicates are not sorted out. All of them are removed and the collection is
             // emptied, so the creation branch below makes a fresh single certificate.
             if (serviceCerts.Count > 1) 
             {
                 Logger.Info(string.Format("Multiple ({0}) certificates named '{1}' found in cert store.", serviceCerts.Count, certName));
                 store.RemoveRange(serviceCerts);
                 serviceCerts.Clear();
             }
             else if (serviceCerts.Count == 1) 
             {
                 try
                 {
                     // Reading PrivateKey can itself throw. Both a read failure and a key of
                     // another type end in the catch, which removes the certificate.
                     if (!(serviceCerts[0].PrivateKey is RSACryptoServiceProvider))
                     {
                         throw new Exception("Invalid PrivateKey. Expecting RSACryptoServiceProvider.");
                     }
                 }
                 catch (Exception e)
                 {
                     // Remove cert
                     Logger.Info(string.Format("Error reading the private key from '{0}'. The cert will be removed. {1}",certName, e.GetExceptionChain(false)));
                     store.RemoveRange(serviceCerts);
                     serviceCerts.Clear();
                 }
             }

             // Reached with zero when nothing was found or the earlier branches removed
             // everything. The new certificate is added both to the store and to serviceCerts, so
             // serviceCerts[0] below always exists.
             if (serviceCerts.Count == 0)
             {
                 // The random GUID password only protects the PFX bytes between their creation and
                 // the import on the next line.
                 string pw = System.Guid.NewGuid().ToString();
                 // Validity runs from one day before now to twenty years ahead.
                 byte[] pfxData = Certificate.CreateSelfSignCertificatePfx(distinguishedCertName, DateTime.Now.AddDays(-1), DateTime.Now.AddYears(20), pw);
                 X509Certificate2 cert = new X509Certificate2(pfxData, pw, X509KeyStorageFlags.PersistKeySet | X509KeyStorageFlags.MachineKeySet);  // The Machine store is used because the cert is going to be used by a service.
                 cert.FriendlyName = certName;
                 serviceCerts.Add(cert);
                 store.Add(cert);
             }
             store.Close();

             // Best practices for creating NON-ephemeral Keys (and by extension Certs, because we create our own CertStore) http://msdn.microsoft.com/en-us/library/bb204778.aspx#choosing
             // These are as opposed to ephemeral keys that are created using the following API, which should be used sparingly (and I don't see an overloaded for assigning KeySecurity as in below code) http://msdn.microsoft.com/en-us/library/system.security.cryptography.rsacryptoserviceprovider.aspx
             var rsaCert = serviceCerts[0].PrivateKey as RSACryptoServiceProvider;
             if (rsaCert != null)
             {
                 // Opens the existing key container of the certificate by provider type, provider
                 // name and container name, in the machine key store.
                 CspParameters cspParameters = new CspParameters(rsaCert.CspKeyContainerInfo.ProviderType, rsaCert.CspKeyContainerInfo.ProviderName, rsaCert.CspKeyContainerInfo.KeyContainerName);
                 cspParameters.Flags = CspProviderFlags.UseMachineKeyStore | CspProviderFlags.UseExistingKey;
                 cspParameters.CryptoKeySecurity = rsaCert.CspKeyContainerInfo.CryptoKeySecurity;
                 // Grants GenericRead to the service account. A local account written as
                 // ".\svcuser" becomes "MACHINE\svcuser", using this computer's name in place of
                 // the dot.
                 cspParameters.CryptoKeySecurity.AddAccessRule(new System.Security.AccessControl.CryptoKeyAccessRule(Configuration.AlroraServiceAccount.Account.Replace(".\\", Environment.MachineName + "\\"),
                     System.Security.AccessControl.CryptoKeyRights.GenericRead, System.Security.AccessControl.AccessControlType.Allow));

                 // Constructing the provider with these parameters applies the modified key
                 // security to the existing container. The object is disposed at once because only
                 // that side effect is needed.
                 using (RSACryptoServiceProvider aCert = new RSACryptoServiceProvider(cspParameters))
                 {
                 }
             }

         }
        #endregion

        /// <summary>
        /// Rebuilds the task list from the current configuration. Which tasks are added, and
        /// whether each may fail without stopping the run, is decided here, once, before anything
        /// runs.
        /// </summary>
        public void CreateInstallTasks()
        {
            // Set the default values for the Wizard controls on the tasks objects.
            BaseVm.RunSettingRules();

            // Cleared first so that building the list again does not duplicate tasks.
            InstallTasks.Clear();
            string userIdentityName = "<unknown>";
            // The identity is used only for the log line below.
            WindowsIdentity currentWindowsIdentity = WindowsIdentity.GetCurrent();
            if (currentWindowsIdentity != null) userIdentityName = currentWindowsIdentity.Name;

            Logger.InfoFormat("Installing under user's identity: '{0}'", userIdentityName);
            // Records whether the first configuration save worked. The service account task
            // retries the save when it did not.
            bool configSaveSuccess = false;
            try
            {
                InstallConfigurationFactory.SaveConfiguration(Configuration);
                configSaveSuccess = true;
            }
            catch
            {
                // ignored
            }

            // A failed status query leaves the state as SERVICE_UNKNOWN, which adds no stop task.
            SERVICE_STATE ignoredServiceState = SERVICE_STATE.SERVICE_UNKNOWN;
            try
            {
                ignoredServiceState = ServiceInstaller.GetServiceStatus("AlroraV14");
            }
            catch
            {
                // ignored
            }

            // The stop task is added only for a known state other than stopped. In a silent
            // install a stop failure ends the run.
            if (ignoredServiceState != SERVICE_STATE.SERVICE_UNKNOWN && ignoredServiceState != SERVICE_STATE.SERVICE_STOPPED)
            {
                InstallTasks.Add(new InstallationTask
                {
                    Task = "Shut down the AlroraV14 Service",
                    CanContinueIfErrored = !BaseVm.IsSilentInstall,
                    TaskMethod = (config, baseTask) =>
                    {
                        ServiceInstaller.StopService("AlroraV14");
                    }
                });
            }

            // Built-in accounts skip this task. For other accounts the task fails only if account
            // creation or the retried configuration save throws. Logon-right and group errors are
            // logged and the task carries on.
            if (!Configuration.AlroraServiceAccount.IsBuiltInAccount)
            {
                InstallTasks.Add(new InstallationTask
                {
                    Task = "Create / Verify Alrora Service Account",
                    CanContinueIfErrored = true,
                    TaskMethod = (config, baseTask) =>
                    {
                        // Only the default service account is created here. Any other named
                        // account is used as it is.
                        if (Configuration.AlroraServiceAccount.IsAlroraDefaultServiceAccount)
                        {
                            UserAccount.GetOrCreate(Configuration.AlroraServiceAccount.Account, Configuration.AlroraServiceAccount.PlainTextPassword);
                        }

                        try
                        {
                            LsaUtility.SetRight(Configuration.AlroraServiceAccount.FullAccountName, "SeServiceLogonRight");
                        }
                        catch (Exception ex)
                        {
                            Logger.ErrorFormat(5706,
                                "Error giving user {0} 'SeServiceLogonRight'. {1}", Configuration.AlroraServiceAccount.FullAccountName, ex.GetExceptionChain(false));
                        }

                        // Make our account a member of Performance Monitor Users
                        try
                        {
                            UserAccount.AddUserToLocalGroup(Configuration.AlroraServiceAccount.Domain, Configuration.AlroraServiceAccount.UserWithoutDomain, "Performance Monitor Users");
                        }
                        catch (Exception ex)
                        {
                            Logger.ErrorFormat(5707,
                                "Error making user {0} a member of 'Performance Monitor Users'. {1}", Configuration.AlroraServiceAccount.FullAccountName, ex.GetExceptionChain(false));
                        }

                        if (!configSaveSuccess)
                        {
                            InstallConfigurationFactory.SaveConfiguration(Configuration);
                        }
                    }
                });
            }

            InstallTasks.Add(new InstallationTask
            {
                Task = "Install Alrora Service",
                CanContinueIfErrored = Configuration.ContinueOnTaskError && !BaseVm.IsSilentInstall,
                TaskMethod = (config, baseTask) =>
                {
                    // The service points at the server executable in the chosen installation
                    // folder.
                    string serviceExe = Path.Combine(BaseVm.InstallationFolder, ServerExe);
                    ServiceInstaller.Install(
                        "AlroraV14",
                        "AlroraV14",
                        "Alrora Channel Service",
                        false,
                        serviceExe,
                        Configuration.AlroraServiceAccount.FullAccountName,
                        Configuration.AlroraServiceAccount.IsBuiltInAccount ? (string)null : Configuration.AlroraServiceAccount.PlainTextPassword);
                    
                    // Sets three restart-service recovery actions. The numeric arguments are 3600
                    // (one hour in seconds) and 60000 (one minute in milliseconds).
                    ServiceInstaller.SetRecovery("AlroraV14", SC_ACTION_TYPE.RestartService, SC_ACTION_TYPE.RestartService, SC_ACTION_TYPE.RestartService, (int)TimeSpan.FromHours(1.0).TotalSeconds, (int)TimeSpan.FromMinutes(1.0).TotalMilliseconds);
                }
            });

            InstallTasks.Add(new InstallationTask
            {
                Task = $"Delete temporary files from {AssemblyResolver.TempDirectory}",
                CanContinueIfErrored = !BaseVm.IsSilentInstall,
                TaskMethod = (config, baseTask) =>
                {
                    // Clears plugin, temporary and reflection data held by the assembly resolver,
                    // in that order.
                    AssemblyResolver.Instance.PurgePluginFolder();
                    AssemblyResolver.Instance.CleanupTempDirectories();
                    AssemblyResolver.Instance.PurgeReflectionData();
                }
            });

            InstallTasks.Add(new InstallationTask
            {
                Task = "Install / Upgrade Alrora Database",
                CanContinueIfErrored = !BaseVm.IsSilentInstall,
                TaskMethod = (config, baseTask) =>
                {
                    var scriptsFolder = Path.Combine(BaseVm.InstallationFolder, "Alrora");
                    Logger.InfoFormat("Executing scripts from {0}. Using Connection string {1}", scriptsFolder, Configuration.InstallAccount.ConnectionStringWithoutPassword);
                    // Migrates the catalog named in the database account, but connects with the
                    // install account. The log line above uses the password-free form of the same
                    // connection string.
                    DatabaseMigrator dbm = new DatabaseMigrator(Configuration.AlroraDatabaseAccount.InitialCatalog, Configuration.InstallAccount.ConnectionString);
                    try
                    {
                        Type type = dbm.GetType();
                        Assembly assembly = type.Assembly;
                        // The third argument is the migrator's own assembly file. The
                        // ClinicalDataStore task passes a _BuildInfo.xml path in this position.
                        dbm.Run(scriptsFolder, AssemblyResolver.LogDirectory, assembly.Location, false, true);
                        Logger.InfoFormat("Alrora Database create/upgrade results:------\n{0}\n-----------", dbm.LastRunLog);
                    }
                    catch (Exception e)
                    {
                        Logger.ErrorFormat(5457, "Alrora Database create/upgrade results:------\n{0}\n{1}\n-----------", e.GetExceptionChain(false), dbm.LastRunLog);
                        // Rethrown after logging the migrator output, so the task is marked Failed
                        // and the continue rule applies.
                        throw;
                    }

                    // After a successful migration, the repository returned for the empty key is
                    // pointed at the configured data source and catalog. The database account is
                    // then stored in the enterprise settings.
                    var repo = ChannelMethods.Instance.GetRepositoryByRepositoryKey(Guid.Empty);
                    repo.DataSource = Configuration.AlroraDatabaseAccount.DataSource;
                    repo.Catalog = Configuration.AlroraDatabaseAccount.InitialCatalog;
                    ChannelMethods.Instance.UpdateRepository(repo);

                    ChannelMethods.Instance.EnterpriseSettings.GlobalDatabaseUserAccount = Configuration.AlroraDatabaseAccount;
                    ChannelMethods.Instance.SaveEnterpriseSettings();
                }
            });


            // The title is built when the list is built, so it shows the account and server
            // configured at that moment.
            InstallTasks.Add(new InstallationTask
            {
                Task = $"Create user '{Configuration.AlroraDatabaseAccount.FullAccountName}' with necessary permissions on server '{Configuration.AlroraDatabaseAccount.DataSource}'",
                CanContinueIfErrored = !BaseVm.IsSilentInstall,
                TaskMethod = (config, baseTask) =>
                {
                    BaseVm.DatabaseProvisioner.AddAlroraUser(Configuration.AlroraDatabaseAccount.InitialCatalog, Configuration.AlroraDatabaseAccount.FullAccountName, Configuration.AlroraDatabaseAccount.PlainTextPassword);
                }
            });

            // Queried once while building the list. With no database, an empty list is used, and
            // the default queue task is added.
            List<Repository> queueDatabases = ChannelMethods.Instance.DatabaseExists() ? ChannelMethods.Instance.GetRepositories() : new List<Repository>();

            // Either one default queue database is created or every existing queue is migrated. In
            // both cases CanContinueIfErrored is false, so any failure here always stops the run.
            if (queueDatabases.Count == 0)
            {
                InstallTasks.Add(new InstallationTask
                {
                    Task = "Adding a Default Queue Database",
                    CanContinueIfErrored = false,
                    TaskMethod = (config, baseTask) =>
                    {
                        if (queueDatabases.Count == 0)
                        {
                            var queueDb = new Repository
                            {
                                RepositoryKey = Repository.DefaultQueueKey,
                                RepositoryType = RepositoryType.Queue,
                                DataSource = Configuration.InstallAccount.DataSource,
                                Catalog = Configuration.AlroraDatabaseAccount.InitialCatalog + "_Default",
                                IsBackupEnabled = true,
                                IsIndexMaintenanceEnabled = true,
                                IsIntegrityCheckEnabled = false,
                                IsNightlyCleanupScriptEnabled = true
                            };
                            queueDb.DataSource = Configuration.InstallAccount.DataSource;

                            // Creates or updates the database with the install account connection
                            // and the Alrora database account, then saves the repository record.
                            RepositoryProxyFactory.Instance.CreateOrUpdateDatabase(queueDb, Configuration.InstallAccount.ConnectionString, Configuration.AlroraDatabaseAccount);
                            ChannelMethods.Instance.UpdateRepository(queueDb);
                        }

                    }
                });
            }
            else
            {
                foreach (var db in queueDatabases)
                {
                    // Each migration task captures its own repository, so every task migrates the
                    // database named in its title.
                    var database = db;
                    InstallTasks.Add(new InstallationTask
                    {
                        Task = $"Migrate Queue '{database.Catalog}', Server={database.DataSource} to latest version (may be slow)",
                        CanContinueIfErrored = false,
                        TaskMethod = (config, baseTask) =>
                        {
                            RepositoryProxyFactory.Instance.CreateOrUpdateDatabase(database, Configuration.InstallAccount.ConnectionString, Configuration.AlroraDatabaseAccount);
                            ChannelMethods.Instance.UpdateRepository(database);
                        }
                    });
                }
            }

            var cdsPath = Path.Combine(BaseVm.InstallationFolder, @"ClinicalDataStore\scripts");
            // The ClinicalDataStore pair of tasks is added only if its creation script exists in
            // the installation folder when the list is built.
            if (File.Exists(Path.Combine(cdsPath, "CreateDatabase.sql")))
            {
                InstallTasks.Add(new InstallationTask
                {
                    Task = "Install / Upgrade ClinicalDataStore Database",
                    CanContinueIfErrored = !BaseVm.IsSilentInstall,
                    TaskMethod = (config, baseTask) =>
                    {
                        var cdsBuildInfo = Path.Combine(cdsPath, "_BuildInfo.xml");
                        DatabaseMigrator cdsDbm = new DatabaseMigrator("ClinicalDataStore", Configuration.InstallAccount.ConnectionString);


                        Logger.InfoFormat("Executing scripts from {0}. Using Connection string {1}", cdsPath, Configuration.InstallAccount.ConnectionStringWithoutPassword);
                        try
                        {
                            cdsDbm.Run(cdsPath, AssemblyResolver.LogDirectory, cdsBuildInfo, false, true);
                            Logger.InfoFormat("ClinicalDataStore create/upgrade results:------\n{0}\n-----------", cdsDbm.LastRunLog);
                        }
                        catch (Exception e)
                        {
                            Logger.ErrorFormat(5459, "ClinicalDataStore Database create/upgrade results:------\n{0}\n{1}\n-----------", e.GetExceptionChain(false), cdsDbm.LastRunLog);
                            throw;
                        }
                    }
                });

                InstallTasks.Add(new InstallationTask
                {
                    Task = $"Add user '{Configuration.AlroraDatabaseAccount.FullAccountName}' to database '{"ClinicalDataStore"}' ",
                    CanContinueIfErrored = !BaseVm.IsSilentInstall,
                    TaskMethod = (config, baseTask) =>
                    {
                        // Gives the Alrora database account the db_owner role in the
                        // ClinicalDataStore database.
                        BaseVm.DatabaseProvisioner.AddDatabaseUser("ClinicalDataStore", Configuration.AlroraDatabaseAccount.FullAccountName, "db_owner");
                    }
                });
            }

            // We cannot do this when installing to LocalSystem, because we will encounter 5011 - Access Denied and it requires elevation. 
            if (!Configuration.AlroraServiceAccount.IsLocalSystemAccount)
            {
                InstallTasks.Add(new InstallationTask
                {
                    Task = $"Reserve Health Check Port {Configuration.AlroraHealthCheckPort}",
                    CanContinueIfErrored = Configuration.ContinueOnTaskError && !BaseVm.IsSilentInstall,
                    TaskMethod = (config, baseTask) =>
                    {
                        HttpReservation.AddReservation($"http://+:{config.AlroraHealthCheckPort}/AlroraV14", Configuration.AlroraServiceAccount.Account);
                    }
                });
            }


            InstallTasks.Add(new InstallationTask
            {
                Task = "Create Alrora X509 Certificates",
                CanContinueIfErrored = Configuration.ContinueOnTaskError && !BaseVm.IsSilentInstall,
                TaskMethod = (config, baseTask) =>
                {
                    // The certificate name matches the service name, so the lookup uses
                    // CN=AlroraV14.
                    InstallOrValidateCertificate("AlroraV14");
                }
            });

            InstallTasks.Add(new InstallationTask
            {
                Task = "Scan Alrora Devices",
                CanContinueIfErrored = !BaseVm.IsSilentInstall,
                TaskMethod = (config, baseTask) =>
                {
                    ProcessStartInfo psi = new ProcessStartInfo
                    {
                        FileName = Path.Combine(BaseVm.InstallationFolder, ServerExe),
                        Arguments = BaseVm.InstallWizardOptions.DebuggerBreak ? "-scan -debuggerbreak" : "-scan",
                        WindowStyle = ProcessWindowStyle.Hidden
                    };
                    

                    try
                    {
                        var p = Process.Start(psi);
                        // Waits up to 60000 ms. A timeout and a non-zero exit code each throw.
                        if (p.WaitForExit(60000)) // One minute should be enough time.
                        {
                            if (p.ExitCode != 0)
                            {
                                throw new Exception($"Error Scanning Devices. Alrora.exe returned {p.ExitCode}");
                            }
                        }
                        else
                        {
                            // We did not exit with success
                            throw new Exception("Error Scanning Devices. Alrora.exe -scan did not return within the specified time.");
                        }
                    }
                    catch (Exception e)
                    {
                        // Every failure in this block is rethrown as a single exception whose
                        // message carries the full exception chain. This includes the two thrown
                        // above and any error starting the process.
                        throw new Exception($"Error Scanning Devices. {e.GetExceptionChain(false)}" );
                    }
                }
            });

            InstallTasks.Add(new InstallationTask
            {
                Task = "Start AlroraV14 Service",
                CanContinueIfErrored = !BaseVm.IsSilentInstall,
                TaskMethod = (config, baseTask) =>
                {
                    try
                    {
                        // The tray application is looked up next to the running wizard executable.
                        // The "runas" verb asks Windows to start it elevated.
                        var serverTrayPath = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location),"Alrora.ServerTray.exe");
                        Process.Start(new ProcessStartInfo{Verb = "runas", FileName = serverTrayPath });
                    }
                    catch (Exception e)
                    {
                        // A tray start failure is only logged. The service start below is
                        // attempted regardless.
                        Logger.InfoFormat("Error starting Alrora.ServerTray application {0}", e.GetExceptionChain(false));
                    }
                    ServiceInstaller.StartService("AlroraV14");
                }
            });
        }

        /// <summary>
        /// Applies the resolver's folder security update to the given directory. Any error is
        /// logged and swallowed, so the caller is never interrupted.
        /// </summary>
        private void UpdateFolderSecurityRecursive(DirectoryInfo directory)
        {
            try
            {
                AssemblyResolver.UpdateFolderSecurity(directory);
            }
            catch (Exception e)
            {
                Logger.ErrorFormat(5731, "Error updating permissions on folder '{0}'. {1}", directory.FullName, e.GetExceptionChain(false));
            }
        }

        /// <summary>
        /// Created lazily on first access. The same collection instance is bound by the UI and
        /// cleared and refilled by CreateInstallTasks.
        /// </summary>
        public ObservableCollection<InstallationTask> InstallTasks => m_InstallTasks ?? (m_InstallTasks = new ObservableCollection<InstallationTask>());

        /// <summary>
        /// Runs on a thread-pool thread and returns true unless a task that may not continue fails.
        /// Tasks that may continue can fail and the result is still true. Example: with five tasks,
        /// if the third fails and may not continue, tasks one and two are Complete, three is
        /// Failed, four and five become Skipped, and false is returned.
        /// </summary>
        public Task<bool> RunInstallTasks()
        {
            return Task.Run(() =>
            {
                InstallInstructions = "Configuration Running...";
                foreach (var installationTask in InstallTasks)
                {
                    // Every task is reset first. After this, any task still Pending when a stop
                    // happens has not been reached.
                    installationTask.Status = "Pending";
                    installationTask.StatusBrush = Brushes.Black;
                }

                foreach (var installationTask in InstallTasks)
                {
                    try
                    {
                        // The previous run's error is cleared so a restarted run shows only fresh
                        // failures.
                        installationTask.Error = string.Empty;
                        installationTask.Status = "Running...";
                        Logger.InfoFormat("Starting task: {0}.", installationTask.Task);
                        // The shared Configuration is passed in together with the task itself.
                        installationTask.TaskMethod(Configuration, installationTask);
                        Logger.InfoFormat("Finished task: {0}. Result = Success", installationTask.Task);
                        installationTask.Status = "Complete";
                    }
                    catch (Exception exc)
                    {
                        installationTask.Status = "Failed";
                        installationTask.Error = exc.GetExceptionChain(false);
                        Logger.ErrorFormat(5460, "Task exception: {0} --> {1}", installationTask.Task, exc);

                        if (!installationTask.CanContinueIfErrored)
                        {
                            // Only tasks not yet reached are marked Skipped. Completed and failed
                            // ones keep their status.
                            foreach (var unexecutedTask in InstallTasks.Where(t => string.IsNullOrEmpty(t.Status) || t.Status == "Pending"))
                                unexecutedTask.Status = "Skipped";

                            Logger.Info("Stopping configuration due to task failure.");
                            LogButtonVisibility = Visibility.Visible;

                            InstallInstructions = "Click Next to Restart Configuration";
                            return false;
                        }

                        Logger.Info("Attempting continuation of Configuration.");
                    }
                }
                // The same prompt follows a full run, even though GetNextTab then moves on to the
                // finished tab.
                InstallInstructions = "Click Next to Restart Configuration";
                return true;
            });
        }

        /// <summary>
        /// Compares the account's SID with the one the database holds for its name. A missing SID
        /// in the database counts as valid.
        /// </summary>
        private bool IsUserAccountValid(UserAccount account)
        {
            // If you cannot validate the sid (that means there is no sid or other errors), this validation will pass, so specific error messages can be given later.
            var sidInDb = BaseVm.DatabaseProvisioner.GetAccountSid(account.FqName);
            if (sidInDb == null) return true;

            var sid = account.UserPrincipal.Sid;
            byte[] bytes = new byte[sid.BinaryLength];
            // Serialises the SID into a byte array of its binary length, so it can be compared
            // byte by byte with the stored value.
            sid.GetBinaryForm(bytes, 0);

            return bytes.SequenceEqual(sidInDb);
        }

        private void CreateKeyFile(string keyFile)
        {
            // Writes a new 2048-bit RSA key pair, private parameters included, as XML. File.Create
            // replaces any existing file at that path.
            using (RSACryptoServiceProvider distributeProvider = new RSACryptoServiceProvider(2048))
            using (StreamWriter writer = new StreamWriter(File.Create(keyFile)))
            {
                writer.Write(distributeProvider.ToXmlString(true));
            }
        }
    }
}
