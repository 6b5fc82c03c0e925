using System.Windows.Controls;
using System.Windows.Input;

namespace Alrora.SystemDevice.HL7BranchDevice
{
    /// <summary>
    /// Interaction logic for Overlay.xaml
    /// </summary>
    public partial class Overlay : UserControl
    {
        public Overlay()
        {
            InitializeComponent();
            ctx.PlacementTarget = this;
        }

        private void border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if ((ContextMenu != null) && !ContextMenu.IsOpen)
                ContextMenu.IsOpen = true;
        }
    }
}
