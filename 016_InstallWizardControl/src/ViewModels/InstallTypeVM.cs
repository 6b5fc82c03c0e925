/*
 * Builds the wizard's installation summary tab. At construction it gathers the current and target
 * versions of the configuration database and of each queue database. It then matches this machine
 * against the recorded application servers and sets the upgrade and downgrade warning flags that
 * the view binds to. Target versions come from version XML files beside the executing assembly,
 * and current ones come from the shared install state. When the user moves on, any raised warning
 * must be confirmed on the UI thread before the configuration options tab is created.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;
using Alrora.Core;
using Alrora.DataLayer;
using Alrora.License;
using Alrora.Share.Entity;
using InstallWizardControl.Tabs;

namespace InstallWizardControl.ViewModels
{
    /// <summary>
    /// Every tab built from this one shares its InstallVM, so the application server key written to
    /// Configuration here is the one later tabs read.
    /// </summary>
    public class InstallTypeVM : TabVmBase
    {
        /// <summary>
        /// One row per database the install touches: the configuration database first, then the
        /// default queue database or each selected queue database.
        /// </summary>
        private ObservableCollection<DatabaseUpgradeSummary> m_DbUpgradeSummary;
        private bool m_DisplayUpgradeWarning;
        private bool m_DisplayDowngradeWarning;
        private ObservableCollection<ApplicationServer> m_ApplicationServers;
        private bool m_IsApplicationServerInstall;

        public InstallTypeVM(TabVmBase baseVm)
            : base(baseVm)
        {
            // Detection runs once, during construction, so the lists and flags are filled before
            // TabUI creates the view that binds to them.
            LoadDatabaseInfo();
        }

        /// <summary>
        /// Created on first access, so the clears and adds in LoadDatabaseInfo never meet a null
        /// list.
        /// </summary>
        public ObservableCollection<DatabaseUpgradeSummary> DbUpgradeSummary { get { return m_DbUpgradeSummary ?? (m_DbUpgradeSummary = new ObservableCollection<DatabaseUpgradeSummary>()); } }

        public bool DisplayUpgradeWarning
        {
            get { return m_DisplayUpgradeWarning; }
            set
            {
                if (m_DisplayUpgradeWarning != value)
                {
                    m_DisplayUpgradeWarning = value;
                    RaisePropertyChanged("DisplayUpgradeWarning");
                }
            }
        }

        public bool DisplayDowngradeWarning
        {
            get { return m_DisplayDowngradeWarning; }
            set
            {
                if (m_DisplayDowngradeWarning != value)
                {
                    m_DisplayDowngradeWarning = value;
                    RaisePropertyChanged("DisplayDowngradeWarning");
                }
            }
        }

        public ObservableCollection<ApplicationServer> ApplicationServers { get { return m_ApplicationServers ?? (m_ApplicationServers = new ObservableCollection<ApplicationServer>()); } }

        /// <summary>
        /// True when the install state already holds a server whose key differs from this
        /// machine's; only then can a version difference raise the upgrade warning.
        /// </summary>
        public bool IsApplicationServerInstall
        {
            get { return m_IsApplicationServerInstall; }
            set
            {
                if (m_IsApplicationServerInstall != value)
                {
                    m_IsApplicationServerInstall = value;
                    RaisePropertyChanged("IsApplicationServerInstall");
                }
            }
        }

        private void LoadDatabaseInfo()
        {
            // The summary list and all three flags are reset first, so the early returns below
            // leave cleared values rather than stale ones.
            DbUpgradeSummary.Clear();
            DisplayUpgradeWarning = false;
            DisplayDowngradeWarning = false;
            IsApplicationServerInstall = false;
            try
            {
                // The wait cursor is set through Dispatch; the finally block clears it on every
                // path out, including the early returns.
                Dispatch(() =>
                         {
                             Mouse.OverrideCursor = Cursors.Wait;
                             return Cursors.Wait;
                         });

                // The running assembly's version labels the placeholder row added for this
                // machine.
                string desiredVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                string configurationTargetVersion = GetConfigurationTargetVersion();
                string queueTargetVersion = GetQueueTargetVersion();

                // If no install found, add defeault non-existent configuration and queue databases.
                if (!InstallState.HasVersion14Install)
                {
                    AddConfigurationDatabase("Not Installed", configurationTargetVersion);
                    AddDefaultQueueDatabase(null, queueTargetVersion);
                    return;
                }

                // Add Configuration DB (There is only one).
                AddConfigurationDatabase(InstallState.EnterpriseDatabaseVersion, configurationTargetVersion);

                // If no queue databases are selected, ensure we add at least the default (agressive heal).
                if (InstallState.QueueDatabases.Count == 0)
                {
                    AddDefaultQueueDatabase(null, queueTargetVersion);
                }
                // Otherwise, add selected queue databases.
                else
                {
                    foreach (var queueDatabase in InstallState.QueueDatabases)
                    {
                        AddDefaultQueueDatabase(queueDatabase, queueTargetVersion);
                    }
                }

                // Get machine name that install is running on.
                string machineName = UnsafeNativeMethods.GetComputerName(UnsafeNativeMethods.ComputerNameFormat.DnsHostnameAlias);

                // See if there is a machine with the same name or same key.
                var existingByKey = InstallState.ApplicationServers.FirstOrDefault(a => a.ApplicationServerKey == Configuration.ApplicationServerKey);
                // Names are matched case-insensitively and keys exactly; the found and not-found
                // combinations pick the branch below, and when both are found the configured key
                // is kept unchanged.
                var existingByName = InstallState.ApplicationServers.FirstOrDefault(a => string.Compare(a.MachineName, machineName, StringComparison.OrdinalIgnoreCase) == 0);
                bool wasNew = false;
                // If there is a machine by name, but not by key, then we need to confirm with the user that they're intending to become that machine.
                if (existingByKey == null && existingByName != null)
                {
                    // Silent mode cannot ask the user, so it logs and exits; the return still runs
                    // the finally block.
                    if (BaseVm.IsSilentInstall)
                    {
                        BaseVm.InstallLogger.ErrorFormat(5461, "An application server with machine name '{0}' alread exists. Use the non-silent install to choose the proper install action", existingByName.MachineName);
                        BaseVm.ExitWithError();
                        return;
                    }

                    // NOTE: Be sure to return a value (causes compiler ambiguity).
                    Dispatch(() => MessageDialog.ShowFormat(string.Format("Application Server '{0}' Already Defined", machineName), false, MessageDialogStyle.Ok, string.Format(@"There is already an application server with MachineName = '{0}' defined.

Continuing will result in the application server being installed assuming ownership of the existing one.", existingByName.MachineName)));

                    // Adopting the existing record's key makes this machine take that record over
                    // instead of adding a second server with the same name.
                    Configuration.ApplicationServerKey = existingByName.ApplicationServerKey;
                }
                else if (existingByKey != null && existingByName == null)
                {
                    // The key is known but is recorded under another name, so the user decides
                    // whether this machine is a rename or a copy.
                    if (BaseVm.IsSilentInstall)
                    {
                        BaseVm.InstallLogger.ErrorFormat(5462, "An application server key conflict has occurred. This machine may have been renamed or this may be a VM clone. Use the non-silent install to set the proper action.");
                        BaseVm.ExitWithError();
                        return;
                    }

                    // Any result other than true (the NO answer) treats the machine as a clone and
                    // gives it a fresh key; true renames the existing record and saves it through
                    // ChannelMethods.
                    if (Dispatch(() => MessageDialog.ShowFormat("Key Conflict", false, MessageDialogStyle.YesNo, @"YES = This machine has been renamed from '{0}' to '{1}'
NO = This is an image of an existing machine (VM Clone)", existingByKey.MachineName, machineName) != true))
                    {
                        Configuration.ApplicationServerKey = Guid.NewGuid();
                        wasNew = true;
                    }
                    else
                    {
                        existingByKey.MachineName = machineName;
                        ChannelMethods.Instance.UpdateApplicationServer(existingByKey);
                    }
                }
                else if (existingByKey == null && existingByName == null)
                {
                    // Neither the key nor the name is known, so this machine is new and gets its
                    // own key.
                    Configuration.ApplicationServerKey = Guid.NewGuid();
                    wasNew = true;
                }


                // Check existing servers in install list to see if we'll be upgrading any (other than self) (excluding this server).
                IsApplicationServerInstall = InstallState.ApplicationServers.Count(a => a.ApplicationServerKey != Configuration.ApplicationServerKey) > 0;

                // Ensure there is always at least one application server to work with (a settings screen is displayed if there are none).
                if (wasNew || InstallState.ApplicationServers.Count == 0)
                {
                    // The placeholder goes into this view model's ApplicationServers, not into
                    // InstallState, so it does not count toward IsApplicationServerInstall and is
                    // listed before the recorded servers.
                    AddApplicationServer(new ApplicationServer { MachineName = string.Format("{0} (Installing)", machineName), AlroraVersion = desiredVersion });
                }

                // Append machines to display list.
                foreach (var appServer in InstallState.ApplicationServers)
                {
                    AddApplicationServer(appServer);
                }

                // Example: servers A with key k1 and B with key k2 are recorded, and this machine
                // resolves to k1; B differs, so the flag is true and any row whose current and
                // target versions differ raises the upgrade warning.
                if (IsApplicationServerInstall)
                {
                    // Add upgrade warning if any database version differs from the install package version.
                    if (DbUpgradeSummary.Any(u => u.CurrentVer != u.TargetVer))
                    {
                        // Show warning.
                        DisplayUpgradeWarning = true;
                    }
                }

                // Add downgrade warning if any database versions exceed install package version.
                if (DbUpgradeSummary.Any(u => u.CurrentVer > u.TargetVer))
                {
                    // Show warning.
                    DisplayDowngradeWarning = true;
                }
                return;
            }
            catch (Exception ex)
            {
                // Show warning (in silent mode, this already shows an error.
                if (BaseVm.IsSilentInstall)
                {
                    // Silent mode exits on any detection failure; interactive mode shows the
                    // exception and lets the wizard continue with whatever rows were added before
                    // the failure.
                    BaseVm.ExitWithError();
                }
                else
                {
                    Dispatch(() => MessageDialog.ShowFormat("State Detection Error", true, MessageDialogStyle.Ok,
"State detection failed. Manually confirm that any database upgrades performed by this install will not cause other instances of Alrora to fail.\n\n{0}", ex));
                }
            }
            finally
            {
                // The explicit Cursor type argument is needed because the lambda returns only
                // null, from which no type can be inferred.
                Dispatch<Cursor>(() =>
                         {
                             Mouse.OverrideCursor = null;
                             return null;
                         });
            }
        }

        private void AddApplicationServer(ApplicationServer appServer)
        {
            ApplicationServers.Add(appServer);
        }

        private void AddConfigurationDatabase(string currentVersion, string targetConfigurationVersion)
        {
            // The row is named after the catalog of the database account held in Configuration.
            DbUpgradeSummary.Add(new DatabaseUpgradeSummary { CurrentVersion = currentVersion, TargetVersion = targetConfigurationVersion, DatabaseName = Configuration.AlroraDatabaseAccount.InitialCatalog });
        }

        private void AddDefaultQueueDatabase(QueueDatabaseInfo queueDatabase, string targetQueueVersion)
        {
            // A null queue database stands for the default queue, named from the configuration
            // catalog without its prefix, for example catalog "X" gives "ELDETOR_X_Default".
            DbUpgradeSummary.Add(new DatabaseUpgradeSummary { CurrentVersion = (queueDatabase == null) ? "Not Installed" : queueDatabase.Version, TargetVersion = targetQueueVersion, DatabaseName = (queueDatabase == null) ? string.Format("ELDETOR_{0}_Default", Configuration.AlroraDatabaseAccount.InitialCatalogWithoutPrefix) : queueDatabase.Catalog });
        }

        private string GetConfigurationTargetVersion()
        {
            // Stays "?" when the file has no buildInfo root with a version child, and becomes
            // "Error" when loading throws; DatabaseUpgradeSummary reads both as 0.0.0.0.
            string retVal = "?";

            try
            {
                // Get version assigned to build.
                var result = XDocument.Load(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), @"Alrora\Alrora.Database.Version.xml"))
                                     .Elements("buildInfo")
                                     .Elements("version")
                                     .FirstOrDefault();
                if (result != null)
                {
                    retVal = result.Value;
                }
            }
            catch (Exception)
            {
                retVal = "Error";
            }

            return retVal;
        }

        private string GetQueueTargetVersion()
        {
            // Same lookup as GetConfigurationTargetVersion but in the queue subfolder, with the
            // same "?" and "Error" fallbacks.
            string retVal = "?";

            try
            {
                // Get version assigned to build.
                var result = XDocument.Load(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), @"Alrora.Queue\Alrora.Database.Version.xml"))
                                     .Elements("buildInfo")
                                     .Elements("version")
                                     .FirstOrDefault();
                if (result != null)
                {
                    retVal = result.Value;
                }
            }
            catch (Exception)
            {
                retVal = "Error";
            }

            return retVal;
        }

        /// <summary>
        /// Unlike the base, which needs a previous tab, going back is always allowed here.
        /// </summary>
        public override bool CanMoveNext { get { return true; } }
        public override bool CanMovePrev { get { return true; } }
        public override string Title { get { return "Installation Summary"; } }
        public override Visibility NextButtonVisibility { get { return Visibility.Visible; } }
        public override Visibility PrevButtonVisibility { get { return Visibility.Visible; } }

        public override System.Threading.Tasks.Task<TabVmBase> GetNextTab()
        {
            return System.Threading.Tasks.Task.Run(() =>
            {
                // This runs on a pool thread, so the dialog is shown through Dispatch; the check
                // below relies on the dispatched call having finished before proceedClicked is
                // read.
                if (DisplayDowngradeWarning || DisplayUpgradeWarning)
                {
                    bool proceedClicked = false;
                    Dispatch(() =>
                    {
                        var warnDlg = new YesDialog { MessageText = "Warnings exist, continue with configuration?", Owner = Application.Current.MainWindow, Title = "Warning" };
                        proceedClicked = warnDlg.ShowDialog() == true;
                    });

                    if (!proceedClicked)
                    {
                        // Declining the warning yields null rather than a next tab.
                        return null;
                    }
                }

                // The new tab takes this one as its previous tab and inherits its InstallVM.
                return (TabVmBase)new AlroraConfigOptionsVM(this);
            });
        }

        private InstallTypeUI m_InstallType;

        /// <summary>
        /// The view is created once, on first access, and bound to this instance.
        /// </summary>
        public override UserControl TabUI { get { return m_InstallType ?? (m_InstallType = new InstallTypeUI(this)); } }
    }

    /// <summary>
    /// Keeps version strings as shown to the user and parses them on each access to CurrentVer or
    /// TargetVer for comparisons.
    /// </summary>
    public class DatabaseUpgradeSummary
    {
        public string DatabaseName { get; set; }
        public string CurrentVersion { get; set; }
        public string TargetVersion { get; set; }
        public string ErrorText { get; set; }

        public Version CurrentVer { get { return GetVersion(CurrentVersion); } }
        public Version TargetVer { get { return GetVersion(TargetVersion); } }

        /// <summary>
        /// Text from the first dash on is dropped, so "14.2.1-beta" gives 14.2.1; null, empty or
        /// unparsable text such as "Not Installed", "?" or "Error" gives 0.0.0.0. Missing
        /// components compare lower than zero, so 14.2 is less than 14.2.0 and the two count as
        /// different.
        /// </summary>
        private Version GetVersion(string versionString)
        {
            Version retVal;
            if (!string.IsNullOrEmpty(versionString))
            {
                // Trim off any "-something".
                int dashIndex = versionString.IndexOf('-');
                if (dashIndex >= 0)
                {
                    versionString = versionString.Substring(0, dashIndex);
                }

                if (Version.TryParse(versionString, out retVal))
                {
                    return retVal;
                }
            }

            return new Version(0, 0, 0, 0);
        }
    }
}
