using System.IO;
using System.Windows;
using System.Windows.Controls;
using Alrora.Core;

namespace Alrora.Device.EmailDevice
{
    /// <summary>
    /// Interaction logic for EmailDeviceUI.xaml
    /// </summary>
    public partial class EmailDeviceUI : UserControl, IEmbeddedHelpFile
    {
        private readonly EmailDeviceViewModel _viewModel;
        private readonly IDeviceUIParams _uiParams;

        /// <summary>
        /// The password box is not data bound; it is copied into the configuration by hand when it
        /// changes.
        /// </summary>
        public EmailDeviceUI(EmailDeviceConfiguration config, IDeviceUIParams deviceUIParams)
        {
            InitializeComponent();
            _uiParams = deviceUIParams;
            DataContext = _viewModel = new EmailDeviceViewModel(config, deviceUIParams);
            PasswordBoxEx.PasswordBox.PasswordChanged += (s, e) =>
            {
                // we must see if the control as been setup or if we are just creating a new device & so viewmodel is replaced
                if (_viewModel != null)
                {
                    // Only the encrypted text is stored, made from the SecureString, so the plain
                    // password never sits in a string in the configuration.
                    _viewModel.Config.EmailConfig.Password = _uiParams.EncryptionProvider.EncryptSecureString(PasswordBoxEx.PasswordBox.SecurePassword);
                }
            };
        }

        public virtual Stream GetHelpFile()
        {
            return null;
        }

        public virtual string FileName
        {
            get { return "http://help.peldalix.com/devices/email/"; }
        }

        #region Implementation of IEmbeddedHelpFile

        public string Keyword { get { return string.Empty; } }

        public string CachePath { get; set; }

        #endregion
    }
}
