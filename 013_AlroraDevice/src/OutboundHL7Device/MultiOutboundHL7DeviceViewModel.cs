/*
 * Exposes the configuration to the editor along with a command that generates a self-signed SSL
 * certificate and stores it in that configuration.
 */
using System;
using System.Windows.Input;
using Alrora.Core;

namespace Alrora.Device.OutboundHL7Device
{
    public class MultiOutboundHL7DeviceViewModel : ViewModelBase
    {
        private MultiOutboundHL7DeviceConfiguration _config;
        public MultiOutboundHL7DeviceConfiguration Config { get { return _config; } }
        public MultiOutboundHL7DeviceViewModel(MultiOutboundHL7DeviceConfiguration config)
        {
            this._config = config;
        }

        private RelayCommand _generateSslCertificateCommand;
        public ICommand GenerateSslCertificateCommand
        {
            get
            {
                if (_generateSslCertificateCommand == null)
                {
                    // Created on first read; the predicate always returns true, so the command can
                    // always execute.
                    _generateSslCertificateCommand = new RelayCommand(o => GenerateCertificate(), o => true);
                }
                return _generateSslCertificateCommand;
            }
        }

        private void GenerateCertificate()
        {
            try
            {
                // The validity period runs from seven days before today's local midnight to ten
                // years after it, and the result comes back as PFX bytes. Assigning them clears
                // the cached certificate and refreshes the hex string view.
                var md = Certificate.CreateSelfSignCertificatePfx("CN=Alrora", DateTime.Now.Date.AddDays(-7), DateTime.Now.Date.AddYears(10));
                Config.SslCertificateBytes = md;
            }
            catch (Exception ex)
            {
                // Failures are shown in a dialog, and the existing certificate bytes stay
                // unchanged.
                MessageDialog.Show(string.Format("Certificate generation failed: {0}", ex.Message), "Operation Failed", true, MessageDialogStyle.Ok);
            }
        }
    }
}
