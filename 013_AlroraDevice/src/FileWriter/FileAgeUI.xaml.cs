/*
 * Code-behind for the WPF user control that FileAgeCondition creates lazily and returns as its
 * table cell control.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alrora.Device.FileWriter
{
    /// <summary>
    /// Interaction logic for FileAgeUI.xaml
    /// </summary>
    public partial class FileAgeUI : System.Windows.Controls.UserControl
    {
        public FileAgeUI()
        {
            this.InitializeComponent();
        }
    }
}
