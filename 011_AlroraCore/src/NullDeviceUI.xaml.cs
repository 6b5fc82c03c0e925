/*
 * Hosts the null device's settings view, using the passed configuration object as the data context
 * for its bindings.
 */
using System.Windows.Controls;

namespace Alrora.Core
{
    /// <summary>
    /// Interaction logic for NullDeviceUI.xaml
    /// </summary>
    public partial class NullDeviceUI : UserControl
    {
        public NullDeviceUI(NullDeviceConfig config)
        {
            InitializeComponent();

            DataContext = config;
        }
    }
}
