/*
 * Wizard tab view model for choosing the Alrora service account and the database connection
 * account. The constructor reads install state to learn whether another application server is
 * already registered; if so, it loads the shared global database credentials. GetNextTab runs on a
 * worker task. It resolves the service account for the chosen type, validates credentials, derives
 * the database account, checks the database login when needed and writes credentials back to the
 * global enterprise settings. UI work from that task goes through Dispatch, and failures either
 * exit a silent install or show a dialog and return null.
 */
namespace InstallWizardControl.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Management;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using Alrora.Core;
    using Alrora.Share;
    using Alrora.Share.Entity;
    using Alrora.Share.Logger;

    using InstallWizardControl.Tabs;

    public class UserAccountVM : TabVmBase
    {
        /*******************************************************/
        #region Static Declarations
        /*******************************************************/
        private static readonly ILogger Logger = LogManager.GetLogger("UserAccountVM");

        #endregion



        /*******************************************************/
        #region Local Variables
        /*******************************************************/
        private UserAccountUI m_UserAccount;

        /// <summary>
        /// True while GetUsers runs; the GetUsers command's can-execute check reads it.
        /// </summary>
        private bool m_IsQueryingUsers;
        private RelayCommand m_GetUsersCommand;
        private ObservableCollection<String> m_UserAccounts; 
        private string m_ServiceAccount = "";
        /// <summary>
        /// True when another application server is already registered; SetAccountState sets it, and
        /// ResetDbAccount clears it.
        /// </summary>
        private bool m_IsAppServerInstall;

        private RelayCommand m_ResetDbAccountCommand;
        /// <summary>
        /// Set once the user confirms a database account reset, so GetNextTab still pushes the
        /// entered credentials to the global settings after IsAppServerInstall has been cleared.
        /// </summary>
        private bool m_IsDbAccountReset;
        private RelayCommand m_ResetServiceAccountCommand;

        #endregion


        /*******************************************************/
        #region Constructors
        /*******************************************************/
        public UserAccountVM(TabVmBase prevTab) : base(prevTab)
        {
            // Runs before the IsConfigured check, so that check sees any account values
            // SetAccountState copied from the global settings.
            SetAccountState();
            if (!Configuration.AlroraDatabaseAccount.IsConfigured)
            {
                Logger.Info("Alrora Database Account not configured, defaulting Integrated Security to True.");
                Configuration.AlroraDatabaseAccount.UseIntegratedSecurity = true;
            }

            // Called after the state changes above so that bound commands re-evaluate whether they
            // can execute.
            InvalidateRequerySuggested();
        }

        #endregion



        /*******************************************************/
        #region Base Overrides
        /*******************************************************/
        /// <summary>
        /// Returns whether this tab supports moving to a next tab.
        /// </summary>
        public override bool CanMoveNext
        {
            // Navigation is always allowed here; the checks that can stop the move live in
            // GetNextTab, which returns null on failure.
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Returns whether this tab supports moving to a previous tab.
        /// </summary>
        public override bool CanMovePrev
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// This tabs title.
        /// </summary>
        public override String Title
        {
            get
            {
                return "Set Alrora Service Account";
            }
        }

        /// <summary>
        /// Runs on a thread-pool task, so every cursor change and dialog is marshalled through
        /// Dispatch. Each validation failure produces a null result. Otherwise the result is an
        /// InstallTypeVM, or a new UserAccountVM when the user answers OK to the database
        /// verification failure dialog.
        /// </summary>
        public override Task<TabVmBase> GetNextTab()
        {
            return Task.Run<TabVmBase>(() =>
                {
                    var serviceAccountType = Configuration.AlroraServiceAccountType;

                    switch (serviceAccountType)
                    {
                        // Only the account name is replaced, prefixed with .\ for the local
                        // machine; the stored password is left as it is.
                        case ServiceAccountType.AlroraServiceAccount:
                            Logger.Info("Setting the alrora service account to 'Default Alrora Service Account'");
                            Configuration.AlroraServiceAccount.Account = String.Format(@".\{0}", "__cxne_user__");
                            break;

                        // LocalSystem takes no password, so any stored one is cleared.
                        case ServiceAccountType.LocalSystemAccount:
                            Logger.Info("Setting the alrora service account to LocalSystem");
                            Configuration.AlroraServiceAccount.Account = @"NT AUTHORITY\SYSTEM";
                            Configuration.AlroraServiceAccount.Password = "";
                            break;

                        case ServiceAccountType.UserAccount:
                            // Matching is by suffix and ignores case, so a name such as NT
                            // AUTHORITY\Local Service counts as a built-in service account.
                            var localSvcAcct = Configuration.AlroraServiceAccount.User.EndsWith(
                                "local service",
                                StringComparison.InvariantCultureIgnoreCase);

                            var netSvcAcct = Configuration.AlroraServiceAccount.User.EndsWith(
                                "network service",
                                StringComparison.InvariantCultureIgnoreCase);

                            // Local 'System accounts must NOT have a Password specified, System will automatically use a blank password.
                            var isLocalSystemAcct = localSvcAcct || netSvcAcct;

                            // Do not validate a blank password.
                            if (!isLocalSystemAcct)
                            {
                                // A password made only of whitespace counts as empty here.
                                if (string.IsNullOrWhiteSpace(Configuration.AlroraServiceAccount.Password))
                                {
                                    Logger.ErrorFormat(5708, "No password supplied for account '{0}'", Configuration.AlroraServiceAccount.User);

                                    // A silent install has no user to show a dialog to, so it ends
                                    // through ExitWithError; both paths return null.
                                    if (BaseVm.IsSilentInstall)
                                    {
                                        BaseVm.ExitWithError();
                                        return null;
                                    }
                                    Dispatch(() => MessageDialog.Show("Password Empty!", "Password Missing", true, MessageDialogStyle.Ok));
                                    return null;
                                }
                            }
                            
                            // Shows the wait cursor while the account is completed and validated;
                            // it is cleared again after ValidateCredentials.
                            Dispatch(() =>{ var hold = Mouse.OverrideCursor = Cursors.Wait; return hold; });

                            // User entered only a username without a domain; assume the local machine ('.').
                            if (string.IsNullOrWhiteSpace(Configuration.AlroraServiceAccount.Domain))
                            {
                                // Example: an Account of svc with no domain is stored back as
                                // .\svc.
                                var accountOnly = Configuration.AlroraServiceAccount.Account;
                                var holdaccount = @".\" + accountOnly;
                                Logger.InfoFormat("Updating Account {0} to {1}", accountOnly, holdaccount);
                                Configuration.AlroraServiceAccount.Account = holdaccount;
                            }

                            if (!isLocalSystemAcct)
                            {
                                // Built-in service accounts skip this check because they have no
                                // password to validate.
                                var result = Configuration.AlroraServiceAccount.ValidateCredentials();
                                Logger.InfoFormat("User credential validation returned {0}.", result);
                                
                                Dispatch<Cursor>(() => { Mouse.OverrideCursor = null; return null; });

                                if (!result)
                                {
                                    if (BaseVm.IsSilentInstall)
                                    {
                                        BaseVm.ExitWithError();
                                        return null;
                                    }
                                    Dispatch(() => MessageDialog.ShowFormat("User Validation Failed", true, MessageDialogStyle.Ok, "Validation for user {0} failed", Configuration.AlroraServiceAccount.Account));
                                    return null;
                                }
                            }
                            break;
                    }

                    // With integrated security the database account is set equal to the service
                    // account. Otherwise, when both account and password are empty, the account
                    // defaults to sa with the password left empty.
                    if (Configuration.AlroraDatabaseAccount.UseIntegratedSecurity)
                    {
                        Configuration.AlroraDatabaseAccount.Account = Configuration.AlroraServiceAccount.Account;
                    }
                    else if (string.IsNullOrEmpty(Configuration.AlroraDatabaseAccount.Account) && string.IsNullOrEmpty(Configuration.AlroraDatabaseAccount.Password))
                    {
                        Configuration.AlroraDatabaseAccount.Account = "sa";
                    }

                    // An application server install skips the database login check entirely.
                    if (!IsAppServerInstall)
                    {
                        // The login is checked only when the catalog already exists; a missing
                        // database is not treated as an error at this point.
                        if (BaseVm.DatabaseProvisioner.DatabaseExists(Configuration.AlroraDatabaseAccount.InitialCatalog))
                        {
                            // Check the account.
                            try
                            {
                                Dispatch(
                                    () =>
                                        {
                                            var hold = Mouse.OverrideCursor = Cursors.AppStarting;
                                            return hold;
                                        });

                                Logger.Info("Checking the service connection account.");
                                // TestLogin runs only when the login exists, so a missing login
                                // does not throw and passes this step. Any exception from these
                                // calls is handled by the catch below.
                                if (BaseVm.DatabaseProvisioner.LoginExists(Configuration.AlroraDatabaseAccount.User))
                                {
                                    Logger.InfoFormat(
                                        "Account '{0}' exists.",
                                        Configuration.AlroraDatabaseAccount.User);
                                    // Test the next login capability.
                                    BaseVm.DatabaseProvisioner.TestLogin(
                                        Configuration.AlroraDatabaseAccount.ConnectionString);
                                    Logger.InfoFormat(
                                        "Account '{0}' logic success.",
                                        Configuration.AlroraDatabaseAccount.User);
                                }

                                Logger.Info("Setting the next tab to 'Alrora Service User Account'.");
                            }
                            catch (Exception vex)
                            {
                                // The cursor is reset before the dialog is shown, so the user does
                                // not see the busy cursor while reading it.
                                Dispatch<Cursor>(() => { Mouse.OverrideCursor = null; return null; });

                                Logger.ErrorFormat(
                                    5538,
                                    "Verification of the service account failed: {0}",
                                    vex);

                                // A silent install ends here through ExitWithError, without
                                // showing the dialog below.
                                if (BaseVm.IsSilentInstall)
                                {
                                    BaseVm.ExitWithError();
                                    return null;
                                }

                                // The dialog's answer becomes the task result: any answer other
                                // than OK returns null, and OK returns a new UserAccountVM whose
                                // previous tab is this one.
                                return Dispatch(
                                    () =>
                                        {
                                            var show =
                                                MessageDialog.ShowFormat(
                                                    "Verification Failed",
                                                    true,
                                                    MessageDialogStyle.OkCancel,
                                                    "Verification Failed for the service account credentials: {0}  The Alrora service will not be able to connect to the database. Do you wish to proceed?",
                                                    vex.GetExceptionChain());

                                            if (show != true)
                                            {
                                                return null;
                                            }

                                            // Go back
                                            var vm = new UserAccountVM(this);
                                            return vm;
                                        });
                            }
                            finally
                            {
                                // Runs on every exit from the try, including the returns in the
                                // catch, so the cursor override is removed after the check.
                                Dispatch<Cursor>(() => { Mouse.OverrideCursor = null; return null; });
                            }
                        }
                    }

                    // Example: after ResetDbAccount, IsAppServerInstall is false but
                    // m_IsDbAccountReset is true, so the entered account, password and integrated
                    // security flag still replace the global database account.
                    if (IsAppServerInstall || m_IsDbAccountReset)
                    {
                        InstallState.EnterpriseSettings.GlobalDatabaseUserAccount.Account =
                            Configuration.AlroraDatabaseAccount.Account;
                        InstallState.EnterpriseSettings.GlobalDatabaseUserAccount.Password =
                            Configuration.AlroraDatabaseAccount.Password;
                        InstallState.EnterpriseSettings.GlobalDatabaseUserAccount.UseIntegratedSecurity =
                            Configuration.AlroraDatabaseAccount.UseIntegratedSecurity;
                    }

                    Logger.Info("Setting the next tab to 'Alrora Database Connection'");
                    return new InstallTypeVM(this);
                });
        }

        #endregion



        /*******************************************************/
        #region Displayed Controls
        /*******************************************************/
        public override UserControl TabUI
        {
            get
            {
                // Created on first access and reused afterwards, with this view model passed in to
                // become its DataContext.
                return m_UserAccount ?? (m_UserAccount = new UserAccountUI(this));
            }
        }

        public ICommand GetUsersCommand
        {
            get
            {
                if (m_GetUsersCommand == null)
                {
                    // The command can execute only while no user query is in progress.
                    m_GetUsersCommand = new RelayCommand(p =>
                        {
                            GetUsers();
                        }, p =>
                            {
                                return m_IsQueryingUsers == false;
                            });
                }
                return m_GetUsersCommand;
            }
        }

        public ObservableCollection<String> UserAccounts
        {
            get
            {
                if (m_UserAccounts == null)
                {
                    m_UserAccounts = new ObservableCollection<string>();
                }
                return m_UserAccounts;
            }
        }

        /// <summary>
        /// Lists local accounts by asking WMI for Win32_UserAccount entries whose Domain equals the
        /// machine name, adding only each entry's Name. It sets Mouse.OverrideCursor directly, so
        /// it is meant to run on the UI thread.
        /// </summary>
        public void GetUsers()
        {
            try
            {
                Logger.Info("Querying for user accounts.");
                Mouse.OverrideCursor = Cursors.Wait;
                m_IsQueryingUsers = true;
                // The list is cleared before querying, so a failed query does not leave the
                // previous results; errors are logged, not rethrown.
                UserAccounts.Clear();

                var query = new SelectQuery("Win32_UserAccount", String.Format("Domain='{0}'", Environment.MachineName));
                var managementObjectSearcher = new ManagementObjectSearcher(query);
                foreach (ManagementObject userAccount in
                    managementObjectSearcher.Get())
                {
                    UserAccounts.Add(userAccount["Name"].ToString());
                }
            }
            catch (Exception e)
            {
                Logger.ErrorFormat(5230, "User account query failed: {0}", e);
            }
            finally
            {
                // The cursor and the busy flag are reset whether the query succeeded or failed.
                Mouse.OverrideCursor = null;
                m_IsQueryingUsers = false;
            }

        }

        public string ServiceAccount
        {
            get
            {
                return m_ServiceAccount;
            }
            set
            {
                // PropertyChanged is raised only on a real change, so assigning the same value
                // twice notifies once.
                if (m_ServiceAccount != value)
                {
                    m_ServiceAccount = value;
                    RaisePropertyChanged("ServiceAccount");
                }
            }
        }


        public bool IsAppServerInstall
        {
            get
            {
                return m_IsAppServerInstall;
            }
            set
            {
                if (m_IsAppServerInstall != value)
                {                 
                    m_IsAppServerInstall = value;
                    RaisePropertyChanged("IsAppServerInstall");
                }
            }
        }

        /// <summary>
        /// Treats the install as an additional application server when any registered server has a
        /// key different from this configuration's key. Example: servers with keys A and B and a
        /// configuration key A give true, because B differs. An empty server list gives false.
        /// Errors are logged and leave the current values unchanged.
        /// </summary>
        private void SetAccountState()
        {
            try
            {
                Mouse.OverrideCursor = Cursors.AppStarting;
                if (InstallState.ApplicationServers.Any(a => a.ApplicationServerKey != Configuration.ApplicationServerKey))
                {
                    IsAppServerInstall = true;
                    // Copies the global database account's user, password and integrated security
                    // flag into this configuration.
                    Configuration.AlroraDatabaseAccount.Account = InstallState.EnterpriseSettings.GlobalDatabaseUserAccount.User;
                    Configuration.AlroraDatabaseAccount.Password = InstallState.EnterpriseSettings.GlobalDatabaseUserAccount.Password;
                    
                    Configuration.AlroraDatabaseAccount.UseIntegratedSecurity = InstallState.EnterpriseSettings.GlobalDatabaseUserAccount.UseIntegratedSecurity;
                    if (InstallState.EnterpriseSettings.GlobalDatabaseUserAccount.UseIntegratedSecurity)
                    {
                        // With integrated security, the global account's full name is shown as the
                        // service account.
                        ServiceAccount = InstallState.EnterpriseSettings.GlobalDatabaseUserAccount.FullAccountName;
                    }
                }
                else
                {
                    IsAppServerInstall = false;
                }


            }
            catch (Exception e)
            {
                Logger.ErrorFormat(5463, "Unable to load install state: {0}", e);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        public ICommand ResetDbAccountCommand
        {
            get
            {
                // Created lazily and can always execute.
                return m_ResetDbAccountCommand ?? (m_ResetDbAccountCommand = new RelayCommand(ResetDbAccount, p => true));
            }
        }
        /// <summary>
        /// After the user confirms, clears IsAppServerInstall and marks the reset, so GetNextTab
        /// writes the entered credentials to the global settings. When the command parameter is a
        /// Button, it is collapsed so the reset cannot be repeated from it.
        /// </summary>
        private void ResetDbAccount(object p)
        {
            var dialog = new YesDialog()
            {
                Owner = Application.Current.MainWindow,
                MessageText = "Warning! All other application servers within this cluster will use the credentials entered here to connect to the Alrora databases. "
                                + "If you are using Integrated Security, make sure each Alrora service is running under the same account. "
                                +"Continue?",
                Title = "Account Warning"
            };
            var result = dialog.ShowDialog();
            // Any answer other than an explicit yes, including closing the dialog, leaves the
            // state unchanged.
            if (result != true)
            {
                return;
            }
            IsAppServerInstall = false;
            m_IsDbAccountReset = true;

            var button = p as System.Windows.Controls.Button;
            if (button != null)
            {
                button.Visibility = Visibility.Collapsed;
            }
        }

        public ICommand ResetServiceAccountCommand
        {
            get
            {
                return m_ResetServiceAccountCommand ?? (m_ResetServiceAccountCommand = new RelayCommand(ResetServiceAccount, p => true));
            }
        }
        /// <summary>
        /// After confirmation, blanks ServiceAccount and collapses the invoking button; unlike
        /// ResetDbAccount, it changes no install flag.
        /// </summary>
        private void ResetServiceAccount(object p)
        {
            var dialog = new YesDialog()
            {
                Owner = Application.Current.MainWindow,
                MessageText = "Warning! Other application servers will continue to run under their original installation account. "
                               + "If you are using Integrated Security to connect to the Alrora Databases, ensure that each application server account has the required permissions. "
                                + "Continue?",
                Title = "Reset Account?"
            };
            var result = dialog.ShowDialog();
            if (result != true)
            {
                return;
            }
            ServiceAccount = string.Empty;

            var button = p as System.Windows.Controls.Button;
            if (button != null)
            {
                button.Visibility = Visibility.Collapsed;
            }
        }
        #endregion
    }
}
