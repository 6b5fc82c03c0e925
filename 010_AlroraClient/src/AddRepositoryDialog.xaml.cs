/*
 * Collects the name, target server, credentials and file paths for a new queue repository, then
 * asks the server to create it and adds it to the server's list. The constructor taking a ServerVm
 * keeps the server's configuration repository and starts an asynchronous prefill of server and
 * credentials from the configuration database's connection parameters. Typing a name recomputes
 * DatabaseSafeName, the configuration catalog followed by an underscore and the cleaned name, and
 * that in turn sets IsValid, which together with the server and authentication fields decides
 * whether CreateDatabaseCommand can run. CreateDatabase rejects a duplicate catalog, builds the
 * Repository and an encrypted connection string, hides the dialog during the remote call, and on
 * success refreshes the repository views, selects the new repository and closes.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Entity;

namespace Alrora.Client
{
    /// <summary>
    ///   Interaction logic for AddRepositoryDialog.xaml.
    /// </summary>
    public partial class AddRepositoryDialog : WindowBase
    {
        #region Construction

        public AddRepositoryDialog()
        {
            InitializeComponent();
            DataContext = this;

            // Focus the catalog name textbox.
            Loaded += (o, e) => Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => databaseName.Focus()));

            // Holds the characters that file names may not contain; DatabaseName uses it when
            // deriving DatabaseSafeName.
            m_SpecialChars = Path.GetInvalidFileNameChars().ToList();
        }

        public AddRepositoryDialog(ServerVm server, DatabaseAddType dbAddType)
            : this()
        {
            m_ServerVm = server;
            AddType = dbAddType;

            // The configuration repository supplies the catalog prefix of the safe name and the
            // backup and maintenance defaults copied onto the new repository.
            m_AlroraConfigDatabase = server.ConfigRepository;

            // Runs without being awaited, so the constructor returns before the connection
            // parameters arrive.
            SetInitialValues();
        }

        /// <summary>
        /// Async void, so every exception must be handled here; failures are only logged as a
        /// warning and leave the fields empty for the user to fill in.
        /// </summary>
        async void SetInitialValues()
        {
            try
            {
                var cxdbDatabaseParams = await m_ServerVm.GetConfigDatabaseConnectionParametersAsync();

                // The check runs after the await, so a server the user has already typed in the
                // meantime is kept and none of the four values are overwritten.
                if (string.IsNullOrWhiteSpace(Server))
                {
                    Server = cxdbDatabaseParams.DatabaseServerHost;
                    CreateUser = cxdbDatabaseParams.UserName;
                    // The stored password is decrypted and written straight into the password box,
                    // which is read back when the connection string is built.
                    CreateDatabaseServerPassword.Password = Encryption.SymmetricDecryptData(cxdbDatabaseParams.Password);
                    CreateUseWindowsAuth = cxdbDatabaseParams.UseWindowsAuthentication;
                }
            }
            catch (Exception ex)
            {
                m_ServerVm.Logger.WarnFormat(5549, "Failed to retrieve configuration database connection parameters: {0}", ex.GetExceptionChain(false));
            }
        }
        
        #endregion // Construction

        #region Properties

        /// <summary>
        ///   Get the server view model.
        /// </summary>
        public ServerVm ServerVm
        {
            get { return m_ServerVm; }
        }

        /// <summary>
        ///   Gets \ sets the type of add required (add \ attach a Catalog).
        /// </summary>
        public DatabaseAddType AddType
        {
            get
            {
                return m_AddType;
            }
            set
            {
                if (m_AddType != value)
                {
                    m_AddType = value;
                    RaisePropertyChanged(nameof(AddType));
                }
            }
        }

        /// <summary>
        ///   Gets \ sets the name of the database.
        /// </summary>
        public string DatabaseName
        {
            get
            {
                return m_DatabaseName;
            }
            set
            {
                if (m_DatabaseName != value)
                {
                    m_DatabaseName = value;
                    RaisePropertyChanged(nameof(DatabaseName));

                    // The safe name is derived only once the named XAML element exists and a
                    // configuration repository is known; if either is missing, DatabaseSafeName
                    // stays unset and so IsValid stays false.
                    if (databaseName != null && m_AlroraConfigDatabase != null)
                    {
                        // With configuration catalog "Alrora" and name "Sales Q1.v2", the space
                        // and dot become underscores, giving "Alrora_Sales_Q1_v2" provided
                        // ExceptChars passes those characters through; clearing the name gives
                        // "Alrora_", which changes the safe name and sets IsValid to false.
                        DatabaseSafeName = string.Format("{0}_{1}", m_AlroraConfigDatabase.Catalog,
                            DatabaseName.ExceptChars(m_SpecialChars).Replace(' ', '_').Replace('.', '_'));
                    }
                }
            }
        }

        /// <summary>
        ///   Gets \ sets the name of the database safe to use.
        /// </summary>
        public string DatabaseSafeName
        {
            get
            {
                return m_DatabaseSafeName;
            }
            set
            {
                if (m_DatabaseSafeName != value)
                {
                    m_DatabaseSafeName = value;
                    RaisePropertyChanged(nameof(DatabaseSafeName));

                    // Validity depends on DatabaseName, not on the safe name, and is recomputed
                    // only when the safe name actually changes.
                    IsValid = !string.IsNullOrWhiteSpace(DatabaseName);
                }
            }
        }

        /// <summary>
        ///   Gets \ sets the server on which to create the database.
        /// </summary>
        public string Server
        {
            get
            {
                return m_Server;
            }
            set
            {
                if (m_Server != value)
                {
                    m_Server = value;
                    RaisePropertyChanged(nameof(Server));
                }
            }
        }

        /// <summary>
        ///   Gets \ sets the username used for database server authentication.
        /// </summary>
        public string CreateUser
        {
            get
            {
                return m_CreateUser;
            }
            set
            {
                if (m_CreateUser != value)
                {
                    m_CreateUser = value;
                    RaisePropertyChanged(nameof(CreateUser));
                }
            }
        }

        /// <summary>
        ///   Gets \ sets whether the database server should use windows authentication.
        /// </summary>
        public bool CreateUseWindowsAuth
        {
            get
            {
                return m_CreateUseWindowsAuth;
            }
            set
            {
                if (m_CreateUseWindowsAuth != value)
                {
                    m_CreateUseWindowsAuth = value;
                    RaisePropertyChanged(nameof(CreateUseWindowsAuth));
                }
            }
        }

        /// <summary>
        ///   Gets \ sets whether the current input is valid.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return m_IsValid;
            }
            set
            {
                if (m_IsValid != value)
                {
                    m_IsValid = value;
                    RaisePropertyChanged(nameof(IsValid));
                }
            }
        }

        public string DataFilePath
        {
            get
            {
                return m_DataFilePath;
            }

            set
            {
                if (m_DataFilePath != value)
                {
                    m_DataFilePath = value;
                    RaisePropertyChanged(nameof(DataFilePath));
                }
            }
        }

        public string LogFilePath
        {
            get
            {
                return m_LogFilePath;
            }

            set
            {
                if (m_LogFilePath != value)
                {
                    m_LogFilePath = value;
                    RaisePropertyChanged(nameof(LogFilePath));
                }
            }
        }

        public string IndexFilePath
        {
            get
            {
                return m_IndexFilePath;
            }

            set
            {
                if (m_IndexFilePath != value)
                {
                    m_IndexFilePath = value;
                    RaisePropertyChanged(nameof(IndexFilePath));
                }
            }
        }
        #endregion // Properties

        #region CreateDatabaseCommand

        /// <summary>
        ///   Gets the command used to create the database.
        /// </summary>
        public ICommand CreateDatabaseCommand
        {
            // Enabled only when the name is valid, a server is given, and either Windows
            // authentication is chosen or a user name is entered; the command is created once and
            // cached.
            get { return m_CreateDatabaseCommand ?? (m_CreateDatabaseCommand = new RelayCommand(p => CreateDatabase(), p => IsValid && !string.IsNullOrEmpty(Server) && (CreateUseWindowsAuth || !string.IsNullOrEmpty(CreateUser)))); }
        }

        async System.Threading.Tasks.Task CreateDatabase()
        {
            // The indeterminate progress bar is added before any check, so the finally block
            // removes it on every path, including the early return for a duplicate catalog.
            var progressBar = m_ServerVm.MainWindowVm.ProgressBars.AddWithReturn(MainWindowVm.CreateIndeterminateProgressBar());
            try
            {
                // Catalogs are compared case-insensitively with invariant culture, so
                // "Alrora_Sales" and "ALRORA_SALES" count as the same and the dialog stays open
                // after the message.
                if (m_ServerVm.Repositories.Any(repository => string.Compare(repository.Catalog, DatabaseSafeName, StringComparison.InvariantCultureIgnoreCase) == 0))
                {
                    MessageDialog.ShowFormat("Catalog Exists", false, MessageDialogStyle.Ok, "A catalog with the name '{0}' already exists.", DatabaseSafeName);
                    return;
                }

                // The safe name becomes the catalog and a fresh key identifies the repository; the
                // file paths are passed on as entered, even when empty.
                var qDb = new Repository
                {
                    RepositoryType = RepositoryType.Queue,
                    IsNew = true,
                    Catalog = DatabaseSafeName,
                    DataSource = Server,
                    RepositoryKey = Guid.NewGuid(),
                    DataFilePath = DataFilePath,
                    IndexFilePath = IndexFilePath,
                    LogFilePath = LogFilePath
                };

                if (m_AlroraConfigDatabase != null)
                {
                    qDb.BackupPath = m_AlroraConfigDatabase.BackupPath;
                    qDb.FullBackupDayOfWeek = m_AlroraConfigDatabase.FullBackupDayOfWeek;
                    qDb.IsBackupEnabled = m_AlroraConfigDatabase.IsBackupEnabled;
                    qDb.IsIndexMaintenanceEnabled = m_AlroraConfigDatabase.IsIndexMaintenanceEnabled;
                    // Integrity checking is turned off for the new repository whatever the
                    // configuration repository has set.
                    qDb.IsIntegrityCheckEnabled = false;
                    qDb.IsNightlyCleanupScriptEnabled = m_AlroraConfigDatabase.IsNightlyCleanupScriptEnabled;
                    qDb.MaintenanceTime = m_AlroraConfigDatabase.MaintenanceTime;
                }

                // The credentials and server typed in the dialog form the connection string that
                // is encrypted and sent with the create or attach request.
                var connBuilder = new SqlConnectionStringBuilder
                {
                    UserID = CreateUser,
                    Password = CreateDatabaseServerPassword.Password,
                    IntegratedSecurity = CreateUseWindowsAuth,
                    DataSource = Server
                };

                // The dialog is hidden rather than closed during the remote call so it can be
                // shown again with its input intact if the call fails.
                Hide();
                await m_ServerVm.Proxy.CreateOrAttachDatabaseAsync(qDb, Encryption.SymmetricEncryptData(connBuilder.ConnectionString));

                // Cleared after the server call succeeds, marking the added repository as matching
                // what the server now has.
                qDb.IsDirty = false;
                m_ServerVm.Repositories.Add(qDb);

                // Each application server's repository view is refreshed so the added entry
                // appears in all of them.
                m_ServerVm.ApplicationServers.ForEach(a => a.RepositoriesView.Refresh());

                // The selection is queued at background priority, so it runs after this method has
                // closed the dialog and released the current dispatcher work.
                Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    var serversUiVm = m_ServerVm.MainWindowVm.ServersUiVm;
                    serversUiVm.SelectionType = ServerUiSelection.Repository;
                    serversUiVm.SelectedServer = m_ServerVm;
                    // Selects the first application server that is not the aggregate entry, or
                    // null if there is none.
                    serversUiVm.SelectedApplicationServer = m_ServerVm.ApplicationServers.FirstOrDefault(a => a.IsAllApplicationServer == false);
                    serversUiVm.SelectedRepository = qDb;
                }));

                Close();
            }
            catch (Exception ex)
            {
                // On failure the hidden dialog is shown again before the error dialog so the user
                // can correct the input and retry.
                Show();
                DisplayErrorDialog(ex);
            }
            finally
            {
                m_ServerVm.MainWindowVm.ProgressBars.Remove(progressBar);
            }
        }

        #endregion // CreateDatabaseCommand

        #region Cancel functionality

        /// <summary>
        /// Closes without creating anything; a prefill still in progress may finish afterwards and
        /// only set fields on the closed window.
        /// </summary>
        void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion  // Cancel functionality

        #region Member variables

        readonly ServerVm m_ServerVm;
        readonly Repository m_AlroraConfigDatabase;
        readonly List<char> m_SpecialChars;
        DatabaseAddType m_AddType;
        string m_DatabaseName;
        string m_DatabaseSafeName;
        string m_Server;
        string m_CreateUser;
        bool m_CreateUseWindowsAuth;
        bool m_IsValid;
        string m_DataFilePath;
        string m_LogFilePath;
        string m_IndexFilePath;
        RelayCommand m_CreateDatabaseCommand;

        #endregion // Member variables
    }
}
