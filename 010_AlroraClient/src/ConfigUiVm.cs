/*
 * Backs the configuration screen of the server selected in MainWindowVm. Commands save the system
 * channel when it is dirty, send an email from the stored email settings, and load a certificate
 * file into the change-history file writer settings. Each command reads
 * MainWindowVm.SelectedServer at the moment it runs rather than keeping a copy. GroupFilter
 * refreshes the selected server's change-tracking groups view, and ChangeHistoryUi is built once
 * on first read.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alrora.Core;
using Alrora.Device;
using Alrora.Share;
using Alrora.Share.Entity;
using Microsoft.Win32;
using SystemSettings = Alrora.SystemDevice.SystemSettings;

namespace Alrora.Client
{
    public class ConfigUiVm : ViewModelBase
    {
        readonly MainWindowVm m_MainWindowVm;

        public ConfigUiVm(MainWindowVm mainWindowVm)
        {
            m_MainWindowVm = mainWindowVm;
        }

        public MainWindowVm MainWindowVm
        {
            get { return m_MainWindowVm; }
        }

        /// <summary>
        /// Guards SendEmail against overlapping sends and disables SendEmailCommand while a send
        /// runs; ShowAlertSettingsProgressBar is separate and only drives the view.
        /// </summary>
        private bool m_IsEmailSendInProgress;
        private bool m_ShowAlertSettingsProgressBar;
        public bool ShowAlertSettingsProgressBar
        {
            get { return m_ShowAlertSettingsProgressBar; }
            set
            {
                if (m_ShowAlertSettingsProgressBar != value)
                {
                    m_ShowAlertSettingsProgressBar = value;
                    RaisePropertyChanged("ShowAlertSettingsProgressBar");
                }
            }
        }

        #region SaveServerCommand

        private RelayCommand m_SaveSystemChannelCommand;

        public ICommand SaveSystemChannelCommand
        {
            get
            {
                // Enabled only when a server is selected and its system channel has unsaved
                // changes; the save is started without waiting for it to finish.
                return m_SaveSystemChannelCommand ??
                       (m_SaveSystemChannelCommand = new RelayCommand(
                                                         p => MainWindowVm.SelectedServer.SystemChannel.SaveChannelAsync(false),
                                                         p => MainWindowVm.SelectedServer != null && MainWindowVm.SelectedServer.SystemChannel != null && MainWindowVm.SelectedServer.SystemChannel.IsDirty));
            }
        }

        private RelayCommand m_SendEmailCommand;

        public ICommand SendEmailCommand
        {
            get { return m_SendEmailCommand ?? (m_SendEmailCommand = new RelayCommand(p => SendEmail(), p => CanSendEmail())); }
        }

        /// <summary>
        /// Returns false until the selected server's system configuration is loaded, and while a
        /// send is running. It also requires the SMTP server, administrator addresses, sender
        /// address and user name to be non-blank, but does not check the password or port.
        /// </summary>
        private bool CanSendEmail()
        {
            if (MainWindowVm == null || MainWindowVm.SelectedServer == null || MainWindowVm.SelectedServer.SystemChannel == null || MainWindowVm.SelectedServer.SystemChannel.SystemSettingsDevice.DeviceEntity.DeviceConfiguration == null)
            {
                return false;
            }

            // The cast assumes the system settings device carries a SystemDeviceConfiguration; any
            // other type throws here.
            var systemConfig = (SystemSettings.SystemDeviceConfiguration)MainWindowVm.SelectedServer.SystemChannel.SystemSettingsDevice.DeviceEntity.DeviceConfiguration;

            return !m_IsEmailSendInProgress && !string.IsNullOrWhiteSpace(systemConfig.EmailConfig.SMTPServer) && !string.IsNullOrWhiteSpace(systemConfig.EmailConfig.AdministratorEmails) && !string.IsNullOrWhiteSpace(systemConfig.EmailConfig.FromAddress) && !string.IsNullOrWhiteSpace(systemConfig.EmailConfig.Username);
        }

        /// <summary>
        /// The in-progress flag is set before the first await and cleared in finally, so a second
        /// click during a send returns at once and a failed send still re-enables the command.
        /// </summary>
        public async System.Threading.Tasks.Task SendEmail()
        {
            if (m_IsEmailSendInProgress)
            {
                return;
            }

            m_IsEmailSendInProgress = true;
            ShowAlertSettingsProgressBar = true;

            try
            {
                var systemConfig = (SystemSettings.SystemDeviceConfiguration)MainWindowVm.SelectedServer.SystemChannel.SystemSettingsDevice.DeviceEntity.DeviceConfiguration;

                await MainWindowVm.SelectedServer.SystemChannel.SendEmailAsync(systemConfig.EmailConfig.FromAddress, systemConfig.EmailConfig.AdministratorEmails, systemConfig.EmailConfig.Username, systemConfig.EmailConfig.Password, systemConfig.EmailConfig.SMTPServer, systemConfig.EmailConfig.Port, systemConfig.EmailConfig.EnableSsl);

                // The progress bar is hidden before the message is shown, on both the success and
                // the failure path, so it is not left showing alongside the dialog.
                ShowAlertSettingsProgressBar = false;
                MessageDialog.Show("Email Successfully Sent.", "Success", false, MessageDialogStyle.Ok);
            }
            catch (Exception ex)
            {
                ShowAlertSettingsProgressBar = false;
                DisplayErrorDialog(ex);
            }
            finally
            {
                m_IsEmailSendInProgress = false;
            }
        }

        #endregion SaveServerCommand

        #region ChangeHistoryUi

        private ChangeHistoryUi m_ChangeHistoryUi;

        public ChangeHistoryUi ChangeHistoryUi
        {
            // Passes null for the last two ChangeHistoryUiVm arguments; the view and its view
            // model are created once and reused on later reads.
            get { return m_ChangeHistoryUi ?? (m_ChangeHistoryUi = new ChangeHistoryUi(){DataContext = new ChangeHistoryUiVm(MainWindowVm, null, null)}); }
        }

        #endregion ChangeHistoryUi

        #region Group filtering

        private string m_GroupFilter;

        public string GroupFilter
        {
            get { return m_GroupFilter; }
            set
            {
                if (m_GroupFilter != value)
                {
                    m_GroupFilter = value;
                    RaisePropertyChanged("GroupFilter");

                    // With no server selected, the new value is stored and raised, but no view is
                    // refreshed.
                    if (MainWindowVm.SelectedServer != null)
                    {
                        MainWindowVm.SelectedServer.GroupsForChangeTrackingView.Refresh();
                    }
                }
            }
        }

        #endregion

        #region LoadCertificateCommand 

        private RelayCommand m_LoadCertificateCommand;

        public ICommand LoadCertificateCommand
        {
            get
            {
                // Always enabled; LoadCertificate itself handles a cancelled dialog and any
                // errors.
                return m_LoadCertificateCommand ??
                       (m_LoadCertificateCommand = new RelayCommand(
                                                       p => LoadCertificate(),
                                                       p => true));
            }
        }

        private void LoadCertificate()
        {
            try
            {
                var ofd = new OpenFileDialog()
                    {
                       Filter = "Certificate|*.cer;*.crt;*.der",
                       Multiselect = false,
                       Title = "Choose the certificate file to use"
                    };

                // ShowDialog returns a nullable bool, so comparing with true treats both cancel
                // and null as no selection.
                if (ofd.ShowDialog() != true)
                {
                    return;
                }

                // The cast assumes the change-history device has a ChangeHistoryConfiguration; a
                // missing selected server or a different type ends in the catch below and shows an
                // error dialog.
                var fileWriterConfig = ((Alrora.SystemDevice.ChangeHistory.ChangeHistoryConfiguration)MainWindowVm.SelectedServer.SystemChannel.ChangeHistoryDevice.DeviceEntity.DeviceConfiguration).FileWriterConfig;

                var certificate = System.Security.Cryptography.X509Certificates.X509Certificate.CreateFromCertFile(ofd.FileName);

                // Stores the subject as the certificate's name and the exported certificate bytes
                // in the writer settings; the file path itself is not kept.
                fileWriterConfig.CertificateName = certificate.Subject;
                fileWriterConfig.CertificateBytes = certificate.Export(System.Security.Cryptography.X509Certificates.X509ContentType.Cert, "<certificate-export-password>");
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
        }

        #endregion LoadCertificateCommand
    }
}
