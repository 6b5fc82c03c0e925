/*
 * Dialog that requests a trial license for the configured licensee, hardware ID and company. The
 * window is its own DataContext, and EmailsMatch is re-announced whenever either email value
 * changes. On success it confirms by message box and closes with DialogResult true. On any failure
 * it offers a mailto fallback and closes without setting DialogResult.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using Alrora.Core;
using Alrora.Share;

namespace InstallWizardControl
{
    /// <summary>
    /// Interaction logic for RequestTrialWindow.xaml
    /// </summary>
    public partial class RequestTrialWindow
    {
        private readonly InstallConfiguration m_Configuration;
        private string m_SecondEmailAddress;
        private RelayCommand m_RequestLicenseCommand;

        public RequestTrialWindow(InstallConfiguration configuration)
        {
            InitializeComponent();

            m_Configuration = configuration;
            DataContext = this;

            // Licensee lives on the configuration, so its changes are relayed here to refresh the
            // EmailsMatch binding.
            m_Configuration.PropertyChanged += (o, e) =>
            {
                if (e.PropertyName == "Licensee")
                    RaisePropertyChanged("EmailsMatch");
            };
        }

        public InstallConfiguration Configuration
        {
            get { return m_Configuration; }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        public string SecondEmailAddress
        {
            get
            {
                return m_SecondEmailAddress;
            }
            set
            {
                if (m_SecondEmailAddress != value)
                {
                    m_SecondEmailAddress = value;
                    RaisePropertyChanged("SecondEmailAddress");
                    RaisePropertyChanged("EmailsMatch");
                }
            }
        }

        public ICommand RequestLicenseCommand
        {
            // Requires a licensee, a non-blank company and an exact, case-sensitive match of the
            // two emails. EmailsMatch compares without case, so "A@x" against "a@x" shows a match
            // while the command stays disabled.
            get { return m_RequestLicenseCommand ?? (m_RequestLicenseCommand = new RelayCommand(p => RequestLicense(), p => !String.IsNullOrEmpty(Configuration.Licensee) && !String.IsNullOrWhiteSpace(Configuration.Company) && SecondEmailAddress == Configuration.Licensee)); }
        }

        /// <summary>
        /// Feeds the UI's match indicator only; it needs both values present and compares them
        /// ignoring case.
        /// </summary>
        public bool EmailsMatch
        {
            get
            {
                return !String.IsNullOrEmpty(SecondEmailAddress)
                    && !String.IsNullOrWhiteSpace(Configuration.Licensee) 
                    && SecondEmailAddress.ToLowerInvariant() == Configuration.Licensee.ToLowerInvariant();
            }
        }

        /// <summary>
        /// A null connection and a response carrying an Error are both turned into exceptions, so
        /// every failure path reaches the email fallback. The cursor is reset before the failure
        /// prompt so the wait cursor does not cover it, and again in finally for all paths.
        /// </summary>
        private void RequestLicense()
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                var licenseManager = Alrora.License.ClientProxy.GetConnection();
                if (licenseManager == null)
                {
                    throw new Exception("Unable to establish connection with the licensing server.");
                }

                // Always asks for a trial of the Free feature set, granted at local current time.
                var licenseRequest = new Alrora.License.LicenseRequest
                {
                    Licensee = Configuration.Licensee,
                    HardwareId = Configuration.HardwareId,
                    LicenseType = Alrora.License.LicenseType.Trial,
                    GrantDate = DateTime.Now,
                    Features = Alrora.License.FeatureType.Free,
                    Company = Configuration.Company
                };

                var license = licenseManager.RequestTrialLicense(licenseRequest);
                if (license.Error != null)
                {
                    throw new Exception(license.Error);
                }

                MessageBox.Show("An email has been sent containing the license information.", "Email Sent", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                DialogResult = true;
                Close();
            }
            catch (Exception ex)
            {
                Mouse.OverrideCursor = null;

                var dialogResult = MessageBox.Show(String.Format("Failed to retrieve a trial license key ({0}). Would you like to request a license key via email?", ex.GetExceptionChain()), "Request License", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                if (dialogResult == MessageBoxResult.Yes)
                {
                    const string mailTo = "support@vendor.example";
                    // "%0d%0a" is a URL-encoded CR LF, inserted through {2} as line breaks in the
                    // mail body; the hardware ID is upper-cased.
                    var link = String.Format("mailto:{0}?subject={1}&body={2}", mailTo, "Alrora Trial License Request", String.Format("Please send me a trial license for the following:{2}{2}Hardware ID: {0}{2}Licensee: {1}", Configuration.HardwareId.ToString().ToUpperInvariant(), Configuration.Licensee, "%0d%0a"));
                    try
                    {
                        // Opens the default mail client; a failure only shows its message.
                        Process.Start(link);
                    }
                    catch (Exception ex2)
                    {
                        MessageBox.Show(ex2.Message);
                    }
                }

                // The window closes whether or not the user chose the email fallback.
                Close();
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }
    }
}
