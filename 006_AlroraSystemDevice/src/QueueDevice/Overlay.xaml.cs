using System.Windows;
using System.Windows.Controls;

namespace Alrora.SystemDevice.QueueDevice
{
    /// <summary>
    /// Логика взаимодействия для Overlay.xaml
    /// </summary>
    public partial class Overlay : UserControl
    {
        /// <summary>
        /// Code-behind has no state or logic; the layout comes entirely from XAML.
        /// </summary>
        public Overlay()
        {
            // Required so the XAML-defined visual tree is built for this instance.
            InitializeComponent();
        }
    }
}
