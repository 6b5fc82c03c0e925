using System.Windows;
using System.Windows.Controls;

namespace Alrora.SystemDevice.Documentation
{
    /// <summary>
    /// Interaction logic for WaitDialog.xaml
    /// </summary>
    public partial class WaitDialog : Window
    {
        /// <summary>
        /// Layout comes from the markup file; this class adds no behavior.
        /// </summary>
        public WaitDialog()
        {
            // Must run first so named markup elements exist before use.
            InitializeComponent();
        }
    }
}
