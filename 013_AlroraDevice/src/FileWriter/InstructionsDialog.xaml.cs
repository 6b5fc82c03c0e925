/*
 * A window that opens clicked hyperlinks through the operating system shell and closes itself when
 * the application's main window starts closing.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;
using Alrora.Core;

namespace Alrora.Device.FileWriter
{
    /// <summary>
    /// Interaction logic for InstructionsDialog.xaml
    /// </summary>
    public partial class InstructionsDialog : Window
    {
        public InstructionsDialog()
        {
            this.InitializeComponent();
            // Requires Application.Current.MainWindow to be set before this dialog is constructed.
            Application.Current.MainWindow.Closing += this.MainWindow_OnClosing;
            WPFHelpers.CapWindowAutoSizeHeight(this);
        }

        private void RequestNavigateHandler(object sender, RequestNavigateEventArgs e)
        {
            // Hands the absolute URI to the shell; marking the event handled stops the window's
            // own navigation.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private void MainWindow_OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.Close();
        }
    }
}
