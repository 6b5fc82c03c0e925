/*
 * Edits a device name bound to DeviceName. Once loaded, the text box is focused with its text
 * selected; Save sets DialogResult true and Cancel closes without setting it.
 */
using System.Windows;

namespace Alrora.Client
{
    /// <summary>
    /// Interaction logic for SetDeviceNameDialog.xaml
    /// </summary>
    public partial class SetDeviceNameDialog
    {
        public SetDeviceNameDialog()
        {
            InitializeComponent();
            DataContext = this;
            // BeginInvoke defers focusing and selecting until after the Loaded handling completes.
            Loaded += (o, e) => { Dispatcher.BeginInvoke(new System.Action(() =>
            {
                deviceName.Focus();
                deviceName.SelectAll();
            })); };
        }

        public string DeviceName { get; set; }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
