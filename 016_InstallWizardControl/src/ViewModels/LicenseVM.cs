/*
 * License tab: it checks the licensee and license key in the shared configuration against a
 * hardware key computed for this machine. A verified result is registered as the single
 * ILicenseInfoProvider. Validation runs once from the constructor and again whenever Licensee or
 * LicenseKey change on Configuration. A "LicenseInfo" notification is relayed as LicenseIsValid
 * and ShowLicenseKey notifications, and these values gate CanMoveNext and the trial-request
 * command. On first run the constructor also assigns an application server key and records the
 * machine name.
 */
using Alrora.Core;
using Alrora.License;
using Alrora.Share;
using Alrora.Share.Logger;
using InstallWizardControl.Tabs;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace InstallWizardControl.ViewModels
{
    public class LicenseVM : TabVmBase
    {
        private static readonly ILogger Logger = LogManager.GetLogger("LicenseVM");

        private Guid m_HardwareGuid = Guid.Empty;

        /// <summary>
        /// Shown when verification throws; if hardware key generation fails, it is replaced by that
        /// exception chain.
        /// </summary>
        private string m_ErrorMessage = "The Licensee or License Key Is Invalid.Please contact Peldalix Solutions.";

        private bool m_ShowErrorMessage = false;
        private LicenseUI m_InstallTasksUI;
        private RelayCommand m_RequestLicenseCommand;
        private RelayCommand m_ResetLicenseCommand;
        private RelayCommand m_ResetApplicationServerKeyCommand;

        public LicenseVM(TabVmBase prevTab, InstallVM baseVm)
            : base(prevTab, baseVm)
        {
            // The handler is subscribed before it is called by hand, so both the values already
            // loaded and later edits are validated.
            Configuration.PropertyChanged += Configuration_PropertyChanged;
            // Passing "LicenseKey" makes the handler run the full validation on the current
            // configuration.
            Configuration_PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("LicenseKey"));
            //Asssign an application server key if this is the first execution
            if(BaseVm.Configuration.ApplicationServerKey == Guid.Empty)
            {
                BaseVm.Configuration.ApplicationServerKey = Guid.NewGuid();
                BaseVm.Configuration.MachineNameAtTimeOfInstall = UnsafeNativeMethods.GetComputerName(UnsafeNativeMethods.ComputerNameFormat.ComputerNameLocalMachine);
            }
            // Binds to LicenseIsValid and ShowLicenseKey depend on LicenseInfo, so they are
            // refreshed whenever a "LicenseInfo" change is raised.
            PropertyChanged += (o, e) =>
                {
                    if (e.PropertyName == "LicenseInfo")
                    {
                        RaisePropertyChanged("LicenseIsValid");
                        RaisePropertyChanged("ShowLicenseKey");
                    }
                };
        }

        void Configuration_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Licensee" || e.PropertyName == "LicenseKey")
            {
                // Reset license info
                LicenseInfo = null;
                ShowErrorMessage = false;
                // Check whether license and license key are set
                if (!string.IsNullOrWhiteSpace(Configuration.Licensee) && !string.IsNullOrWhiteSpace(Configuration.LicenseKey))
                {
                    // Try to verify License
                    try
                    {
                        // This may trigger the lazy hardware key computation in HardwareGuid.
                        LicenseInfo = LicenseValidator.VerifyLicense(HardwareGuid, Configuration.Licensee, Configuration.LicenseKey);
                        // Registration follows a successful verification, even for an expired
                        // license; expiry is then surfaced only as the error flag.
                        Initializer.RegisterSingle<ILicenseInfoProvider>(new LicenseProvider(LicenseInfo));
                        ShowErrorMessage = LicenseInfo.HasExpired;
                    }
                    // If exception occurred show error message
                    catch (Exception ex)
                    {
                        Logger.ErrorFormat(5229, "Error validating license", ex);
                        // The existing ErrorMessage text is kept; only the flag changes.
                        ShowErrorMessage = true;
                    }
                }
            }
        }

        public override bool CanMoveNext
        {
            get
            {
                // Both conditions are needed: a present, unexpired license and a non-empty trimmed
                // site name.
                return LicenseIsValid && !string.IsNullOrEmpty(BaseVm.Configuration.TrimmedSiteName);
            }
        }

        public override string Title
        {
            get { return "License Information"; }
        }

        private Guid HardwareGuid
        {
            get
            {
                // Guid.Empty means the key was never computed or its computation failed, so a
                // failure is retried on the next access.
                if (m_HardwareGuid == Guid.Empty)
                {
                    try
                    {
                        // Make sure FIPS is disabled to compute hardware key
                        Encryption.CheckFipsComplianceEnabled(true);
                        m_HardwareGuid = LicenseValidator.GenerateHardwareKey();
                    }
                    catch (Exception ex)
                    {
                        // This replaces the default message with the full exception chain so the
                        // user sees why the key could not be made.
                        ErrorMessage = ex.GetExceptionChain();
                        ShowErrorMessage = true;
                    }
                }
                return m_HardwareGuid;
            }
        }

        public string HardwareId
        {
            get
            {
                // Formats the Guid in its default hyphenated form in upper case, so a hardware key
                // of "ab12…" is shown as "AB12…".
                return HardwareGuid.ToString().ToUpperInvariant();
            }
        }

        public bool ShowLicenseKey
        {
            get
            {
                // The key entry is offered only when a hardware key exists and no valid license is
                // loaded.
                return HardwareGuid != Guid.Empty && !LicenseIsValid;
            }
        }

        public bool LicenseIsValid
        {
            get
            {
                // False when there is no license or it has expired.
                return !(LicenseInfo == null || LicenseInfo.HasExpired);
            }
        }

        public string ErrorMessage
        {
            get { return m_ErrorMessage; }
            set
            {
                if (m_ErrorMessage != value)
                {
                    m_ErrorMessage = value;
                    RaisePropertyChanged("ErrorMessage");
                }
            }
        }

        public bool ShowErrorMessage
        {
            get { return m_ShowErrorMessage; }
            set
            {
                if (m_ShowErrorMessage != value)
                {
                    m_ShowErrorMessage = value;
                    RaisePropertyChanged("ShowErrorMessage");
                }
            }
        }

        /// <summary>
        /// Moves to the next tab
        /// </summary>
        public override Task<TabVmBase> GetNextTab()
        {
            return Task.Run<TabVmBase>(() => new AlroraDatabaseConnectionVM(this));
        }

        /// <summary>
        /// Gets the UI for the current tab
        /// </summary>
        public override UserControl TabUI
        {
            get { return m_InstallTasksUI ?? (m_InstallTasksUI = new LicenseUI(this)); }
        }

        public ICommand RequestLicenseCommand
        {
            // The command can be executed only while no valid license is loaded.
            get { return m_RequestLicenseCommand ?? (m_RequestLicenseCommand = new RelayCommand(p => RequestTrialLicense(), p => !LicenseIsValid)); }
        }

        private void RequestTrialLicense()
        {
            // The window opens modally over the main window and receives the shared configuration.
            var requestTrialWindow = new RequestTrialWindow(Configuration) as Window;
            requestTrialWindow.Owner = Application.Current.MainWindow;
            requestTrialWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            requestTrialWindow.ShowDialog();
        }

        public ICommand ResetLicenseCommand
        {
            get
            {
                if (m_ResetLicenseCommand == null)
                {
                    m_ResetLicenseCommand = new RelayCommand(p => ResetLicense(), p => true);
                }
                return m_ResetLicenseCommand;
            }
        }

        public ICommand ResetApplicationServerKeyCommand
        {
            get
            {
                if (m_ResetApplicationServerKeyCommand == null)
                {
                    m_ResetApplicationServerKeyCommand = new RelayCommand(
                        p => ResetApplicationServerKey(),
                        p => true);
                }
                return m_ResetApplicationServerKeyCommand;
            }
        }

        private void ResetApplicationServerKey()
        {
            // The || short-circuits, so a silent install resets without showing the confirmation
            // box.
            if ((BaseVm.IsSilentInstall
                || MessageBox.Show("This is an advanced operation. It will reset the the key used to identify this node in the database. Are you sure you want to proceed?",
                                  "Warning",
                                  MessageBoxButton.YesNo,
                                  MessageBoxImage.Exclamation) == MessageBoxResult.Yes))
            {
                Configuration.ApplicationServerKey = System.Guid.NewGuid();
                // The new key is written out straight away rather than waiting for later wizard
                // steps.
                InstallConfigurationFactory.SaveConfiguration(Configuration);
            }
        }

        private void ResetLicense()
        {
            // With an empty key, the handler's whitespace check skips verification. LicenseInfo is
            // also cleared here directly, so LicenseIsValid drops to false either way.
            Configuration.LicenseKey = "";
            LicenseInfo = null;
        }
    }
}
