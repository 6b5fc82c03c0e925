/*
 * Code-behind for the WPF user control that MessageCountCondition creates lazily and returns as
 * its table cell control.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alrora.Device.FileWriter
{
    /// <summary>
    /// Interaction logic for MessageCountUI.xaml
    /// </summary>
    public partial class MessageCountUI : System.Windows.Controls.UserControl
    {
        public MessageCountUI()
        {
            this.InitializeComponent();
        }
    }
}
