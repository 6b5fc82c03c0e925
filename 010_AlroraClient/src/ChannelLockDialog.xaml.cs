/*
 * Window bound to a ChannelVm that closes from its button or on Escape.
 */
using System.Windows;
using System.Windows.Input;

namespace Alrora.Client
{
    /// <summary>
    /// Interaction logic for ChannelLockDialog.xaml
    /// </summary>
    public partial class ChannelLockDialog
    {
        public ChannelLockDialog(ChannelVm vm)
        {
            InitializeComponent();

            DataContext = vm;
            // Any failure while making the main window the owner is swallowed, and the window
            // keeps its default placement.
            try
            {
                Owner = Application.Current.MainWindow;
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            catch
            {
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ChannelLockDialog_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Marked handled so the Escape key goes no further.
                e.Handled = true;
                Close();
            }
        }
    }
}
