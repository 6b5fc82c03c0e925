/*
 * Code-behind for the configuration view: it encrypts password-box input into the selected
 * server's system-channel device configurations. It also records system-settings tab changes in
 * the navigation history so they can be replayed, and opens an instructions dialog. The password
 * handlers take the ConfigUiVm from DataContext and do nothing without a server and system
 * channel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alrora.Core;
using Alrora.Device.FileWriter;
using Alrora.SystemDevice.ChangeHistory;
using Alrora.SystemDevice.SystemSettings;

namespace Alrora.Client
{
    public partial class ConfigUi
    {
        /// <summary>
        /// True while a navigation entry replays a tab change, so that change is not recorded
        /// again.
        /// </summary>
        private bool m_IsNavChangingTab;

        public ConfigUi()
        {
            InitializeComponent();

            // Passwords are read from SecurePassword in these handlers; three boxes share one
            // handler, which tells them apart by sender.
            EmailPasswordBox.PasswordBox.PasswordChanged += EmailPasswordBox_PasswordChanged;
            FtpPassword.PasswordBox.PasswordChanged += ChannelBackup_PasswordChanged;
            FilePassword.PasswordBox.PasswordChanged += ChannelBackup_PasswordChanged;
            EncryptionPassword.PasswordBox.PasswordChanged += ChannelBackup_PasswordChanged;
        }

        /// <summary>
        /// Each change encrypts the whole password with the server's EncryptionProvider and stores
        /// it on the email settings. The SecureString is disposed in finally even if encryption
        /// throws.
        /// </summary>
        private void EmailPasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            var passwordBox = sender as PasswordBox;
            if (passwordBox == null)
                return;

            var vm = DataContext as ConfigUiVm;
            if (vm == null || vm.MainWindowVm.SelectedServer == null 
                || vm.MainWindowVm.SelectedServer.SystemChannel == null)
                return;

            try
            {
                var server = vm.MainWindowVm.SelectedServer;
                ((SystemDeviceConfiguration) server.SystemChannel.SystemSettingsDevice.DeviceEntity.DeviceConfiguration)
                    .EmailConfig.Password = server.EncryptionProvider.EncryptSecureString(passwordBox.SecurePassword);
            }
            finally
            {
                passwordBox.SecurePassword.Dispose();
            }
        }

        private void ChannelBackup_PasswordChanged(object sender, RoutedEventArgs e)
        {
            var passwordBox = sender as PasswordBox;
            if (passwordBox == null)
                return;

            var vm = DataContext as ConfigUiVm;
            if (vm == null || vm.MainWindowVm.SelectedServer == null
                || vm.MainWindowVm.SelectedServer.SystemChannel == null)
                return;

            var server = vm.MainWindowVm.SelectedServer;
            // FTP and file passwords go to the file-writer settings; any other sender writes the
            // encryption password.
            if (Equals(sender, FtpPassword.PasswordBox))
            {
                ((ChangeHistoryConfiguration)server.SystemChannel.ChangeHistoryDevice.DeviceEntity.DeviceConfiguration)
                    .FileWriterConfig.FtpPassword = server.EncryptionProvider.EncryptSecureString(FtpPassword.PasswordBox.SecurePassword);
            }
            else if (Equals(sender, FilePassword.PasswordBox))
            {
                ((ChangeHistoryConfiguration) server.SystemChannel.ChangeHistoryDevice.DeviceEntity.DeviceConfiguration)
                    .FileWriterConfig.Password = server.EncryptionProvider.EncryptSecureString(FilePassword.PasswordBox.SecurePassword);
            }
            else
            {
                ((ChangeHistoryConfiguration)server.SystemChannel.ChangeHistoryDevice.DeviceEntity.DeviceConfiguration)
                    .EncryptionPassword = server.EncryptionProvider.EncryptSecureString(EncryptionPassword.PasswordBox.SecurePassword);
            }

            passwordBox.SecurePassword.Dispose();
        }

        /// <summary>
        /// Each user-driven tab change adds a one-based navigation entry, so index 2 becomes System
        /// Configuration Tab 3. Replaying it switches the main window to the left-bar configuration
        /// view and restores the captured index.
        /// </summary>
        private void SystemSettingsTabs_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SystemSettingsTabs.SelectedIndex < 0)
                return;

            var vm = DataContext as ConfigUiVm;
            if (vm == null)
                return;

            if (m_IsNavChangingTab)
                return;

            int index = SystemSettingsTabs.SelectedIndex;

            vm.MainWindowVm.NavigationCollection.AddView(string.Format("System Configuration Tab {0}", index + 1), null,
                () =>
                    {
                        // Set around the replay so the SelectionChanged it raises returns early
                        // instead of adding another entry.
                        m_IsNavChangingTab = true;
                        vm.MainWindowVm.PrimarySelection = PrimarySelection.LeftBar;
                        vm.MainWindowVm.SystemSelection = SystemSelection.Configuration;
                        SystemSettingsTabs.SelectedIndex = index;

                        m_IsNavChangingTab = false;
                    });
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Opened modeless with Show, so the configuration view stays usable.
            var uiVm = new InstructionsDialog();
            uiVm.Show();
        }
    }
}
