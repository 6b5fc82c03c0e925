/*
 * Runs the configuration wizard's startup, tab navigation and shutdown signalling. The constructor
 * first loads the stored install configuration and registers it. It then parses the command line
 * into wizard options that share that configuration object, and ends the process with -1 when
 * parsing finds invalid input or anything throws. SelectedTab holds the current tab; Next awaits
 * the tab's own choice of successor and Back follows the tab's PrevTab link. Database work goes
 * through RunSettingRules, which DatabaseProvisioner and the cached InstallState both trigger.
 * Closing never shuts the window directly but raises OnConfigurationCloseRequested with exit code
 * 0 or -1 for the host to act on.
 */
using System;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using Alrora.Core;
using Alrora.DataLayer;
using Alrora.InstallWizard;
using Alrora.License;
using Alrora.Queue;
using Alrora.Share;
using Alrora.Share.Logger;
using InstallWizardControl.ViewModels;
using ExtensionMethods = Alrora.Core.ExtensionMethods;

namespace InstallWizardControl
{
    /// <summary>
    /// Root view model of the wizard window; the tab view models reach the shared configuration
    /// through it or alongside it.
    /// </summary>
    public class InstallVM : ViewModelBase
    {
        private static readonly ILogger Logger = LogManager.GetLogger("InstallVM");
        private readonly InstallWizardOptions m_InstallWizardOptions;
        private readonly InstallConfiguration m_InstallConfiguration;
        private RelayCommand m_ViewCommandLineCommand;

        public event EventHandler<ConfigurationCompletedEventArgs> OnConfigurationCloseRequested;
        private RelayCommand m_NextTabCommand;
        private RelayCommand m_BackTabCommand;
        private RelayCommand m_CloseCommand;
        private TabVmBase m_SelectedTab;
        private string m_KeyFile;
        private bool m_CreateKeyFile = true;
        private LicenseInfo m_LicenseInfo;
        private string m_WindowTitle = String.Empty;
        private bool m_IsCancelButtonEnabled = true;
        private bool m_IsNavigationEnabled = true;
        private string m_NextButtonText = "Next >";
        private InstallationDetail m_InstallState;

        /// <summary>
        /// Win32 AttachConsole; passing -1 attaches to the parent process's console, so output is
        /// visible when the wizard is started from a command prompt. The result is ignored and the
        /// call sits in a try/catch, so a missing console never stops startup.
        /// </summary>
        [DllImport("Kernel32.dll", SetLastError = false, CharSet = CharSet.Ansi)]
        public static extern bool AttachConsole(int processId);

        public InstallVM(StartupEventArgs args)
        {
            try
            {
                AttachConsole(-1);
            }
            catch { }

            StartArgs = args;
            Logger.Info("Starting Configuration Process-------");
            try
            {
                // Directory of the executing assembly (this library), which can differ from the
                // entry executable's folder used elsewhere.
                InstallationFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                ViewModelBase.DispatchLogger = Logger;

                Logger.Info("Reading configuration from registry.");
                bool isExisting;
                // isExisting reports whether a stored configuration was found, and IsNewInstance
                // is set to its inverse.
                m_InstallConfiguration = InstallConfigurationFactory.GetConfiguration(out isExisting);
                m_InstallConfiguration.IsNewInstance = !isExisting;

                Initializer.RegisterSingle(m_InstallConfiguration);
                Logger.Info("Configuration object loaded.");

                // The options receive the same configuration instance, so command-line switches
                // write straight into the configuration that was just registered.
                m_InstallWizardOptions = new InstallWizardOptions(m_InstallConfiguration);
                // A null StartupEventArgs, as passed by InstallWizardUI's fallback, is parsed as
                // an empty command line. Any invalid entry ends the process with -1.
                var invalid = m_InstallWizardOptions.ConfigureFromCommandLine(args != null ? args.Args : new string[0]);
                if (invalid.Count > 0)
                {
                    Logger.ErrorFormat(5601, "Invalid Command Line Detected. {0}", invalid.Stringify("\n"));
                    Environment.Exit(-1);
                }

                // Unknown options only produce a warning, and startup continues.
                if (m_InstallWizardOptions.UnKnowOptions.Any())
                {
                    Logger.WarnFormat(5638, "Unknown command-line options: {0}", m_InstallWizardOptions.UnKnowOptions.Stringify(", "));
                }

                // Logging the settings before and after parsing shows exactly what the command
                // line changed.
                Logger.InfoFormat("Before command line read: {0}", m_InstallWizardOptions.SettingsBeforeInstall);
                Logger.InfoFormat("After command line read: {0}", m_InstallWizardOptions.GetCurrentCommandLine());
            }
            catch (Exception ex)
            {
                // A failure here is logged and ends the process with -1, since the fields assigned
                // after the failing step would stay null.
                Logger.ErrorFormat(5225, "Unexpected installation error: {0}", ex.GetExceptionChain());
                Environment.Exit(-1);
            }
        }

        public ICommand ViewCommandLineCommand
        {
            // Created on first access and always executable.
            get { return m_ViewCommandLineCommand ?? (m_ViewCommandLineCommand = new RelayCommand(p => ShowCommandLineInfo(), p => true)); }
        }

        /// <summary>
        /// Opens the command-line info dialog modally, owned by the main window. Any exception is
        /// shown in an error dialog rather than propagated.
        /// </summary>
        private void ShowCommandLineInfo()
        {
            try
            {
                var commandInfo = new CommandInfo(m_InstallWizardOptions)
                {
                    Owner = Application.Current.MainWindow
                };

                commandInfo.ShowDialog();
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
        }

        public StartupEventArgs StartArgs { get; private set; }

        /// <summary>
        /// This property and the next three only pass through values parsed from the command line
        /// in the constructor.
        /// </summary>
        public bool IsSilentInstall
        {
            get { return m_InstallWizardOptions.IsSilentInstall; }
        }

        public bool DebuggerBreak
        {
            get { return m_InstallWizardOptions.DebuggerBreak; }
        }

        public string InstalledFromDirectory
        {
            get
            {
                return m_InstallWizardOptions.InstalledFromDirectory;
            }
        }

        public static String Version
        {
            get
            {
                return InstallWizardOptions.Version;
            }
        }

        public ICommand NextTabCommand
        {
            // CanExecute asks the current tab, so SelectedTab must be assigned before the UI
            // evaluates this command.
            get { return m_NextTabCommand ?? (m_NextTabCommand = new RelayCommand(p => SetNextTab(), p => SelectedTab.CanMoveNext)); }
        }

        /// <summary>
        /// The tabs build their successor on a thread-pool task. Awaiting here resumes on the UI
        /// context before SelectedTab is assigned. A null result leaves the wizard on the current
        /// tab.
        /// </summary>
        private async void SetNextTab()
        {
            var nextTab = await SelectedTab.GetNextTab();
            if (nextTab != null)
            {
                Logger.Info("Moving to next tab.");
                SelectedTab = nextTab;
            }
        }

        public ICommand BackTabCommand
        {
            get { return m_BackTabCommand ?? (m_BackTabCommand = new RelayCommand(p => SetPrevTab(), p => SelectedTab.CanMovePrev)); }
        }

        /// <summary>
        /// Each tab is constructed with its predecessor, and Back simply returns to that stored
        /// tab; the command's CanExecute guards when this is allowed.
        /// </summary>
        private void SetPrevTab()
        {
            Logger.Info("Moving to previous tab.");
            SelectedTab = SelectedTab.PrevTab;
        }

        public ICommand CloseCommand
        {
            // Enabled state follows IsCancelButtonEnabled, which IsNavigationEnabled also drives.
            get { return m_CloseCommand ?? (m_CloseCommand = new RelayCommand(p => CloseWizard(), p => IsCancelButtonEnabled)); }
        }

        /// <summary>
        /// When installation has not succeeded, the user must confirm. A dismissed dialog (null)
        /// counts as No and returns without raising anything. Confirming marks cancellation and
        /// reports -1, while a successful install reports 0. With no subscriber to the event,
        /// nothing closes.
        /// </summary>
        public void CloseWizard()
        {
            int returnVal;
            if (!Configuration.InstallationSuccessful)
            {
                var response = MessageDialog.Show("Closing the configuration wizard before completion may cause Alrora to become inoperable. Continue closing?",
                    "Cancel?", false, MessageDialogStyle.YesNo, true);

                if ((response ?? false) == false)
                    return;

                IsCancellationRequested = true;
                Logger.Info("User exited configuration wizard, exiting with exit code -1.");

                returnVal = -1;
            }
            else
            {
                Logger.Info("Exiting configuration wizard with exit code 0.");
                returnVal = 0;
            }

            if (OnConfigurationCloseRequested != null)
                OnConfigurationCloseRequested(this, new ConfigurationCompletedEventArgs(returnVal));
        }

        /// <summary>
        /// Skips the confirmation and the success check; the caller chooses the exit code.
        /// </summary>
        public void CloseWizardWithoutDialog(string messageToLog, int returnVal)
        {
            Logger.Info(messageToLog);
            if (OnConfigurationCloseRequested != null)
                OnConfigurationCloseRequested(this, new ConfigurationCompletedEventArgs(returnVal));
        }

        public bool IsCancellationRequested { get; set; }

        public bool IsCloseRequested { get; set; }

        public bool WixSuccess { get; set; }

        /// <summary>
        /// Normalises account and connection settings before any database access. The
        /// service-account rule must run before the database-account rule, because integrated
        /// security copies the service account name. Example: with the dedicated service account
        /// type and integrated database security, both accounts become the local ".\__cxne_user__"
        /// account and the database password is blank. The install account is then pointed at the
        /// database account's server and catalog. Its full connection string, including the
        /// password, becomes the default provider connection.
        /// </summary>
        public void RunSettingRules()
        {
            Logger.InfoFormat("Setting target database to {0}.", Configuration.InstallAccount.DataSource);

            if (Configuration.AlroraServiceAccountType == ServiceAccountType.AlroraServiceAccount)
            {
                // "." names the local machine. A new random GUID password is generated on every
                // call, including each read of DatabaseProvisioner.
                Configuration.AlroraServiceAccount.Account = String.Format(".\\{0}", "__cxne_user__");
                Configuration.AlroraServiceAccount.SetPassword(Guid.NewGuid().ToString());
            }
            else if (Configuration.AlroraServiceAccountType == ServiceAccountType.LocalSystemAccount)
            {
                // Other account types leave the account untouched.
                Configuration.AlroraServiceAccount.Account = "NT AUTHORITY\\SYSTEM";
            }
            
            if (Configuration.InstallAccount.UseIntegratedSecurity)
            {
                Configuration.InstallAccount.Account = String.Empty;
            }

            if (Configuration.AlroraDatabaseAccount.UseIntegratedSecurity)
            {
                Configuration.AlroraDatabaseAccount.Account = Configuration.AlroraServiceAccount.Account;
                Configuration.AlroraDatabaseAccount.Password = String.Empty;
            }

            Configuration.InstallAccount.InitialCatalog = Configuration.AlroraDatabaseAccount.InitialCatalog;
            Configuration.InstallAccount.DataSource = Configuration.AlroraDatabaseAccount.DataSource;

            Logger.InfoFormat("Using the following connection string for install routine: {0}", Configuration.InstallAccount.ConnectionStringWithoutPassword);

            ChannelMethods.Instance.SetDefaultProviderConnectionString(Configuration.InstallAccount.ConnectionString);
        }

        /// <summary>
        /// Reading this property has side effects. It reruns RunSettingRules and leaves
        /// ConnectionTimeout at 5 on InstallAccount. It returns a new provisioner each time, built
        /// from a connection string without an initial catalog, so it targets the server rather
        /// than one database.
        /// </summary>
        public DatabaseProvisioner DatabaseProvisioner
        {
            get
            {
                RunSettingRules();
                Configuration.InstallAccount.ConnectionTimeout = 5;
                var provisioner = new DatabaseProvisioner(Configuration.InstallAccount.ConnectionStringWithoutInitialCatalog);
                return provisioner;
            }
        }

        /// <summary>
        /// A null tab is stored but keeps the previous window title.
        /// </summary>
        public TabVmBase SelectedTab
        {
            get { return m_SelectedTab; }
            set
            {
                if (m_SelectedTab != value)
                {
                    m_SelectedTab = value;
                    RaisePropertyChanged("SelectedTab");
                    if (SelectedTab != null)
                    {
                        WindowTitle = "Alrora Install & Configuration : " + SelectedTab.Title;
                    }
                }
            }
        }

        public bool CreateKeyFile
        {
            get { return m_CreateKeyFile; }
            set
            {
                if (m_CreateKeyFile != value)
                {
                    m_CreateKeyFile = value;
                    RaisePropertyChanged("CreateKeyFile");
                }
            }
        }

        public string KeyFile
        {
            get { return m_KeyFile; }
            set
            {
                if (m_KeyFile != value)
                {
                    m_KeyFile = value;
                    RaisePropertyChanged("KeyFile");
                }
            }
        }

        public bool InstallationSuccessful
        {
            get { return Configuration.InstallationSuccessful; }
        }

        public InstallConfiguration Configuration
        {
            get { return m_InstallConfiguration; }
        }

        public LicenseInfo LicenseInfo
        {
            get { return m_LicenseInfo; }
            set
            {
                if (m_LicenseInfo != value)
                {
                    m_LicenseInfo = value;
                    RaisePropertyChanged("LicenseInfo");
                }
            }
        }

        public string WindowTitle
        {
            get { return m_WindowTitle; }
            set
            {
                if (m_WindowTitle != value)
                {
                    m_WindowTitle = value;
                    RaisePropertyChanged("WindowTitle");
                }
            }
        }

        public bool IsCancelButtonEnabled
        {
            get
            {
                return m_IsCancelButtonEnabled;
            }
            set
            {
                if (m_IsCancelButtonEnabled != value)
                {
                    m_IsCancelButtonEnabled = value;
                    RaisePropertyChanged("IsCancelButtonEnabled");
                }
            }
        }

        /// <summary>
        /// Any change is copied to IsCancelButtonEnabled, so disabling navigation also disables
        /// cancelling. The cancel button can still be toggled on its own afterwards.
        /// </summary>
        public bool IsNavigationEnabled
        {
            get
            {
                return m_IsNavigationEnabled;
            }
            set
            {
                if (m_IsNavigationEnabled != value)
                {
                    m_IsNavigationEnabled = value;
                    RaisePropertyChanged("IsNavigationEnabled");
                    IsCancelButtonEnabled = value;
                }
            }
        }

        public string NextButtonText
        {
            get
            {
                return m_NextButtonText;
            }
            set
            {
                if (m_NextButtonText != value)
                {
                    m_NextButtonText = value;
                    RaisePropertyChanged("NextButtonText");
                }
            }
        }

        public string InstallationFolder { get; set; }

        public ILogger InstallLogger
        {
            get { return Logger; }
        }

        /// <summary>
        /// The next InstallState read queries the database again.
        /// </summary>
        public void ResetInstallState()
        {
            m_InstallState = null;
        }

        /// <summary>
        /// Computed on first read and cached until ResetInstallState. That first read goes through
        /// DatabaseProvisioner, so it reruns RunSettingRules and queries the server on the calling
        /// thread.
        /// </summary>
        public InstallationDetail InstallState
        {
            get
            {
                if (m_InstallState == null)
                {
                    var prov = new InstallationDetailProvider(DatabaseProvisioner, Configuration.AlroraDatabaseAccount.InitialCatalog);
                    m_InstallState = prov.GetInstallInformation();
                }

                return m_InstallState;
            }
        }

        public InstallWizardOptions InstallWizardOptions
        {
            get
            {
                return m_InstallWizardOptions;
            }
        }

        /// <summary>
        /// Process.Start opens the log file with its associated program; any failure is shown in an
        /// error dialog.
        /// </summary>
        public void ShowLogFile()
        {
            try
            {
                var logFilePath = Path.Combine(AssemblyResolver.LogDirectory, "InstallWizard.txt");
                Process.Start(logFilePath);
            }
            catch (Exception ex)
            {
                MessageDialog.ShowFormat("Unexpected Error", true, MessageDialogStyle.Ok, "Unexpected error: {0}", ex);
            }
        }

        /// <summary>
        /// Reports -1 without a confirmation dialog or a log entry.
        /// </summary>
        public void ExitWithError()
        {
            if (OnConfigurationCloseRequested != null)
                OnConfigurationCloseRequested(this, new ConfigurationCompletedEventArgs(-1));
        }
    }

    /// <summary>
    /// Carries the exit code the host should use: 0 after a successful install, -1 after a cancel
    /// or error.
    /// </summary>
    public class ConfigurationCompletedEventArgs : EventArgs
    {
        private readonly int m_ReturnVal;

        public ConfigurationCompletedEventArgs(int returnVal)
        {
            m_ReturnVal = returnVal;
        }

        public int ReturnValue { get { return m_ReturnVal; } }
    }
}
