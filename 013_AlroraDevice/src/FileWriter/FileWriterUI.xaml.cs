/*
 * Hosts the file writer settings form and keeps its three password boxes in step with the
 * configuration. Building it with a configuration creates a FileWriterViewModel and sets it as
 * DataContext, which triggers OnDataContextChanged to subscribe every password box to
 * OnPasswordChanged. Each edit is encrypted through the view model's encryption provider and
 * stored in the matching configuration field.
 */
namespace Alrora.Device.FileWriter
{
    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using Alrora.Core;

    /// <summary>
    /// Interaction logic for FileWriterUI.xaml
    /// </summary>
    public partial class FileWriterUI : UserControl, IEmbeddedHelpFile
    {
        /// <summary>
        /// Set by the second constructor or the ViewModel setter; password handling does nothing
        /// while it is null.
        /// </summary>
        private FileWriterViewModel viewModel;

        public FileWriterUI()
        {
            InitializeComponent();
            // Subscribed before any DataContext is assigned, so the assignment in the other
            // constructor already reaches OnDataContextChanged.
            this.DataContextChanged += this.OnDataContextChanged;
        }

        public FileWriterUI(FileWriterConfiguration config, IDeviceUIParams deviceUIParams)
            : this()
        {
            // The field is assigned before DataContext, so when DataContextChanged fires the
            // handler sees a view model and hooks the password boxes.
            this.DataContext = viewModel = new FileWriterViewModel(config, deviceUIParams);
        }

        public FileWriterViewModel ViewModel
        {
            get { return this.viewModel; }
            set { this.viewModel = value; }
        }

        private void sourcemenubutton_OnClick(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button == null)
            {
                return;
            }
            // Anchoring the menu to the button places it beside the button when a plain click
            // opens it.
            button.ContextMenu.PlacementTarget = button;
            button.ContextMenu.IsOpen         = true;
        }

        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            FileWriterViewModel viewModel = this.viewModel;

            if (viewModel == null)
            {
                return;
            }

            // Sender identity picks the target field; a sender matching neither the FTP nor the
            // file box falls through to the encryption password.
            if (Equals(sender, FtpPassword.PasswordBox))
            {
                this.viewModel.Config.FtpPassword = this.viewModel.DeviceUIParams.EncryptionProvider.EncryptSecureString(FtpPassword.PasswordBox.SecurePassword);

                return;
            }

            if (Equals(sender, FilePassword.PasswordBox))
            {
                this.viewModel.Config.Password = this.viewModel.DeviceUIParams.EncryptionProvider.EncryptSecureString(FilePassword.PasswordBox.SecurePassword);

                return;
            }

            this.viewModel.Config.EncryptionPassword = this.viewModel.DeviceUIParams.EncryptionProvider.EncryptSecureString(EncryptionPassword.PasswordBox.SecurePassword);
        }

        private void Instructions_Click(object sender, MouseButtonEventArgs e)
        {
            var dialog = new InstructionsDialog();
            dialog.Show();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // With the parameterless constructor, ViewModel must be set before the DataContext
            // changes or no password box gets wired.
            if (viewModel != null)
            {
                // http://wpftutorial.net/PasswordBox.html
                FtpPassword.PasswordBox.PasswordChanged    += this.OnPasswordChanged;
                FilePassword.PasswordBox.PasswordChanged += this.OnPasswordChanged;
                EncryptionPassword.PasswordBox.PasswordChanged += this.OnPasswordChanged;
            }
        }

        public TabControl Tabs
        {
            get
            {
                return TabsControl;
            }
        }

        public TabItem ArchiveActionTab
        {
            get
            {
                return ArchiveActionTabControl;
            }
        }

        #region IEmbeddedHelpFile Implementation

        /// <summary>
        /// Null means no embedded help stream; help is given through FileName instead.
        /// </summary>
        public virtual Stream GetHelpFile()
        {
            return null;
        }

        public virtual string FileName
        {
            get { return "http://help.vendor.example/devices/filewriter/"; }
        }

        public string Keyword
        {
            get { return String.Empty; }
        }

        public string CachePath { get; set; }

        #endregion

    }
}
