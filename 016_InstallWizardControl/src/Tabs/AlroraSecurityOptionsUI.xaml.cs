/*
 * Binds the security options view to its view model and lets the user pick an existing private key
 * file through an open-file dialog. The chosen path is written to the shared base view model's
 * KeyFile, and AlroraSecurityOptionsVM reads it back there when it checks the key before moving
 * on.
 */
using System;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using Alrora.Core;
using InstallWizardControl.ViewModels;
using Microsoft.Win32;

namespace InstallWizardControl.Tabs {
    /// <summary>
    ///     Interaction logic for AlroraSecurityOptionsUI.xaml
    /// </summary>
    public partial class AlroraSecurityOptionsUI : UserControl {
        /// <summary>
        /// Held separately from DataContext so the click handler can write to BaseVm without a
        /// cast.
        /// </summary>
        readonly AlroraSecurityOptionsVM m_Vm;

        public AlroraSecurityOptionsUI (AlroraSecurityOptionsVM vm) {
            InitializeComponent ();
            m_Vm = vm;
            DataContext = vm;
        }

        void Button_Click (object sender, RoutedEventArgs e) {
            try {
                var dlg = new OpenFileDialog {
                    FileName = "private.key",
                    Filter = "Key File (*.key)|*.key",
                    Title = "Select an existing private key file",
                    CheckFileExists = true,
                };
                // Launch OpenFileDialog by calling ShowDialog method
                var result = dlg.ShowDialog ();
                // ShowDialog returns a nullable bool, and only an explicit true updates the path,
                // so cancelling keeps the previous KeyFile.
                if (result == true) {
                    m_Vm.BaseVm.KeyFile = dlg.FileName;
                }
            }
            catch (Exception ex) {
                // A failure while showing the dialog is reported in a message box instead of
                // escaping the event handler.
                MessageBox.Show (string.Format ("Unknown error during private key file import: {0}", ex.GetExceptionChain ()), "Unknown Error",
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }
    }
}
