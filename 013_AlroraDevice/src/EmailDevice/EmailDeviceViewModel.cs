/*
 * Exposes an email configuration to a view and sends a message through the owner channel of the
 * device UI parameters. The send command is enabled only when administrator addresses, sender,
 * password and SMTP server are non-blank and no send is in progress. Executing it calls SendEmail,
 * which sets IsSending while the send is awaited and then shows a success or error dialog.
 */
using System;
using System.Threading.Tasks;
using Alrora.Core;
using System.Windows.Input;
namespace Alrora.Device.EmailDevice
{
    public class EmailDeviceViewModel : ViewModelBase
    {
        #region private fields

        private readonly EmailDeviceConfiguration _config;

        private readonly IDeviceUIParams _deviceUIParams;

        #endregion

        public EmailDeviceViewModel(EmailDeviceConfiguration config, IDeviceUIParams deviceUIParams)
        {
            _config = config;
            _deviceUIParams = deviceUIParams;

        }

        public EmailDeviceConfiguration Config
        {
            get { return _config; }
        }

        #region Commands

        private RelayCommand _sendEmailCommand;

        public ICommand SendEmailCommand
        {
            // Created lazily on first access and cached, so every binding gets the same command
            // instance.
            get { return _sendEmailCommand ?? (_sendEmailCommand = new RelayCommand(SendEmailExecuted, SendEmailCanExecute)); }
        }

        private void SendEmailExecuted(object obj)
        {
            SendEmail();
        }
        private bool SendEmailCanExecute(object obj)
        {
            return CanSendEmail();
        }



        #endregion



        private bool CanSendEmail()
        {
            // Username is not checked here even though it is passed to the send call;
            // whitespace-only values count as missing.
            if (!string.IsNullOrWhiteSpace(Config.EmailConfig.AdministratorEmails)
                && !string.IsNullOrWhiteSpace(Config.EmailConfig.FromAddress)
                && !string.IsNullOrWhiteSpace(Config.EmailConfig.Password)
                && !string.IsNullOrWhiteSpace(Config.EmailConfig.SMTPServer))
            {

                // Keeps a second send from starting while one is still being awaited.
                return !IsSending;
            }
            return false;

        }

        private bool _isSending;
        public bool IsSending
        {
            get { return _isSending; }
            set
            {
                // Skipping equal values avoids raising PropertyChanged when nothing changed.
                if (_isSending == value) return;
                _isSending = value;
                RaisePropertyChanged("IsSending");
            }
        }

        public async Task SendEmail()
        {
            IsSending = true;
            try
            {
                if (_deviceUIParams != null)
                {
                    await _deviceUIParams.OwnerChannel.SendEmailAsync(
                    _config.EmailConfig.FromAddress, _config.EmailConfig.AdministratorEmails, _config.EmailConfig.Username, _config.EmailConfig.Password,
                    _config.EmailConfig.SMTPServer, _config.EmailConfig.Port, _config.EmailConfig.EnableSsl);
                    // Cleared before the dialog is shown, so the sending state ends as soon as the
                    // send completes.
                    IsSending = false;
                    MessageDialog.Show("Email Sent.", "Success", false, MessageDialogStyle.Ok, true);
                }
            }
            catch (Exception exception)
            {
                // Any exception from the send resets the flag, so the command can be used again.
                IsSending = false;
                DisplayErrorDialog(exception);
            }
        }
    }
}
