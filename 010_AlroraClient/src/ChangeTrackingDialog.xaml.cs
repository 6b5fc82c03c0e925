/*
 * A dialog that asks for a note, titled with the channel name when one is given. Save and Ctrl+S
 * set DialogResult to true, while Cancel only closes the window.
 */
using System.Windows;
using System.Windows.Input;

namespace Alrora.Client
{
    /// <summary>
    /// Interaction logic for ChangeTrackingDialog.xaml
    /// </summary>
    public partial class ChangeTrackingDialog : Window
    {
        public ChangeTrackingDialog()
        {
            InitializeComponent();
            // The window is its own binding source, so bindings can reach Note.
            DataContext = this;

            // Application.Current is null when no WPF Application is running, so the owner is set
            // only when there is one.
            if (Application.Current != null)
            {
                Owner = Application.Current.MainWindow;
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
        }

        public ChangeTrackingDialog(string channelName)
            : this()
        {
            Title = channelName;
        }

        public string Note { get; set; }

        private void Cancel(object sender, RoutedEventArgs e)
        {
            Close();
        }

        void Save(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Either Ctrl key together with S saves. Handled stops the key from being routed any
            // further.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (e.Key == Key.S)
                {
                    Save(null, null);
                    e.Handled = true;
                }
            }
        }
    }
}
